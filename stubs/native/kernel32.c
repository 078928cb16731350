/* Stand-in for the Windows loader (kernel32.dll): LoadLibrary, GetProcAddress and FreeLibrary
 * over dlopen, dlsym and dlclose, so Win32SysUtils runs unchanged under Mono. App.config maps
 * kernel32.dll to this libkernel32.so. */
#include <dlfcn.h>
#include <errno.h>

#define ERROR_MOD_NOT_FOUND 126

void *LoadLibrary(const char *path)
{
	void *lib = dlopen(path, RTLD_NOW | RTLD_LOCAL);
	if (!lib)
		errno = ERROR_MOD_NOT_FOUND;
	return lib;
}

void *GetProcAddress(void *lib, const char *name)
{
	return dlsym(lib, name);
}

int FreeLibrary(void *lib)
{
	return dlclose(lib) == 0;
}
