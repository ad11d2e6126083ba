/* Stand-in for a PS3 console, shared by the ps3tmapi.dll and CCAPI.dll stand-ins: a process list
 * (a system process from dev_flash, then a game) and game memory that keeps what is written.
 * Each call tells success (1) or failure (0); each library turns that into its own codes. */
#include <stdint.h>
#include <string.h>

#define MEMORY_BASE 0x10000ULL
#define MEMORY_SIZE 0x1000000ULL

/* The system process from dev_flash, then the game: CCAPI.c holds their names */
static const uint32_t ProcessIDs[] = { 0x01000300, 0x01010200 };
#define PROCESS_COUNT (sizeof(ProcessIDs) / sizeof(ProcessIDs[0]))

static uint8_t Memory[MEMORY_SIZE];
static int Connected;

/* The index of a listed process, or -1 */
static int FindProcess(uint32_t pid)
{
	for (int i = 0; i < (int)PROCESS_COUNT; i++)
		if (ProcessIDs[i] == pid) return i;
	return -1;
}

/* Whether the console is connected and lists pid */
static int Reaches(uint32_t pid)
{
	return Connected && FindProcess(pid) >= 0;
}

/* Fails when not connected */
static int Disconnect(void)
{
	int ok = Connected;

	Connected = 0;
	return ok;
}

/* With no pids, only the count; else up to *count ids, and the count written */
static int ListProcesses(uint32_t *count, uint32_t *pids)
{
	uint32_t n = PROCESS_COUNT;

	if (!Connected || count == NULL) return 0;
	if (pids != NULL)
	{
		if (*count < n) n = *count;
		memcpy(pids, ProcessIDs, n * sizeof(uint32_t));
	}
	*count = n;
	return 1;
}

/* Copies between buffer and the game's memory; every byte must lie inside it */
static int AccessMemory(uint32_t pid, uint64_t address, uint64_t size, uint8_t *buffer, int write)
{
	if (!Reaches(pid) || buffer == NULL) return 0;
	if (address < MEMORY_BASE || size > MEMORY_SIZE || address - MEMORY_BASE > MEMORY_SIZE - size) return 0;

	if (write) memcpy(Memory + (address - MEMORY_BASE), buffer, size);
	else memcpy(buffer, Memory + (address - MEMORY_BASE), size);
	return 1;
}
