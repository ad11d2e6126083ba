/* Stand-in for CCAPI's CCAPI.dll: the exports that PS3.CCAPI binds, over the simulated console of
 * console.h. Success is 0, failure non-zero. Any address reaches the one console. */
#include "console.h"

#define CCAPI_OK 0
#define CCAPI_ERROR -1
#define RESULT(ok) ((ok) ? CCAPI_OK : CCAPI_ERROR)

/* The names of console.h's ProcessIDs, in their order */
static const char *ProcessNames[] = { "/dev_flash/vsh/module/vsh.self", "/dev_hdd0/game/GAME00000/USRDIR/EBOOT.BIN" };

int CCAPIConnectConsole(const char *ipaddress)
{
	if (ipaddress == NULL || !*ipaddress) return CCAPI_ERROR;
	Connected = 1;
	return CCAPI_OK;
}

int CCAPIDisconnectConsole(void)
{
	return RESULT(Disconnect());
}

int CCAPIGetProcessList(uint32_t *count, uint32_t *pids)
{
	return RESULT(ListProcesses(count, pids));
}

int CCAPIGetProcessName(uint32_t pid, char *name)
{
	int i = FindProcess(pid);

	if (!Connected || i < 0 || name == NULL) return CCAPI_ERROR;
	strcpy(name, ProcessNames[i]);
	return CCAPI_OK;
}

int CCAPISetMemory(uint32_t pid, uint64_t address, uint32_t size, uint8_t *buffer)
{
	return RESULT(AccessMemory(pid, address, size, buffer, 1));
}

int CCAPIGetMemory(uint32_t pid, uint64_t address, uint32_t size, uint8_t *buffer)
{
	return RESULT(AccessMemory(pid, address, size, buffer, 0));
}
