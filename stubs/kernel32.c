/*
 * Stand-in for Windows' kernel32 on Linux: LoadLibrary, GetProcAddress and FreeLibrary,
 * the three loader calls that CustomDLLInvoke imports, done with dlopen, dlsym and dlclose.
 * Built by stubs/stubs.targets as libkernel32.so beside EncryptLib.dll, where Mono finds it.
 */
#include <dlfcn.h>
#include <stddef.h>

void *LoadLibrary(const char *path)
{
    return dlopen(path, RTLD_NOW);
}

void *GetProcAddress(void *lib, const char *funcName)
{
    return lib == NULL ? NULL : dlsym(lib, funcName);
}

int FreeLibrary(void *lib)
{
    return lib != NULL && dlclose(lib) == 0;
}
