/* Stand-in for TMAPI's ps3tmapi.dll: the exports that PS3.TMAPI binds, over the simulated console
 * of console.h. Success is 0, failure negative. There is one target, number 0: a call naming
 * another fails. */
#include "console.h"

#define SN_S_OK 0
#define SN_E_ERROR -1
#define RESULT(ok) ((ok) ? SN_S_OK : SN_E_ERROR)
#define TARGET 0

static int CommsInitialized;

int SNPS3InitTargetComms(void)
{
	CommsInitialized = 1;
	return SN_S_OK;
}

int SNPS3Connect(int target, const char *application)
{
	if (target != TARGET) return SN_E_ERROR;
	if (CommsInitialized) Connected = 1;
	return RESULT(Connected);
}

int SNPS3Disconnect(int target)
{
	return RESULT(target == TARGET && Disconnect());
}

int SNPS3ProcessList(int target, uint32_t *count, uint32_t *pids)
{
	return RESULT(target == TARGET && ListProcesses(count, pids));
}

int SNPS3ProcessAttach(int target, uint32_t unit, uint32_t pid)
{
	return RESULT(target == TARGET && Reaches(pid));
}

int SNPS3ProcessContinue(int target, uint32_t pid)
{
	return RESULT(target == TARGET && Reaches(pid));
}

int SNPS3ProcessSetMemory(int target, uint32_t unit, uint32_t pid, uint64_t thread, uint64_t address, int count, uint8_t *buffer)
{
	return RESULT(target == TARGET && count >= 0 && AccessMemory(pid, address, (uint64_t)count, buffer, 1));
}

int SNPS3ProcessGetMemory(int target, uint32_t unit, uint32_t pid, uint64_t thread, uint64_t address, int count, uint8_t *buffer)
{
	return RESULT(target == TARGET && count >= 0 && AccessMemory(pid, address, (uint64_t)count, buffer, 0));
}
