/* Stand-in for kernel32's LoadLibrary and GetProcAddress, for Mono on machines without Windows.
 * Program.dll.config maps kernel32.dll here. Windows paths become POSIX ones, then dlopen/dlsym. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

void *LoadLibrary(const char *path)
{
	char *copy = strdup(path);
	void *handle;

	for (char *c = copy; *c; c++)
		if (*c == '\\') *c = '/';

	handle = dlopen(copy, RTLD_NOW | RTLD_LOCAL);
	free(copy);
	return handle;
}

void *GetProcAddress(void *handle, const char *name)
{
	return dlsym(handle, name);
}
