/* Stand-in for the kernel32.dll functions that 003 (Lsinit32.cs) calls: LoadLibrary, GetProcAddress
   and FreeLibrary, done with dlopen/dlsym/dlclose. A Windows path with backslashes is loaded with
   slashes. Built with advapi32.c into libwin32stub.so; VcLicenseServerAccess.dll.config maps
   kernel32.dll to it. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>

/* UTF-16 (how Mono passes CharSet.Unicode strings) to a new UTF-8 string; NULL stays NULL. */
__attribute__((visibility("hidden"))) char *utf8_from_utf16(const uint16_t *s)
{
    if (!s) return NULL;
    size_t n = 0;
    while (s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F); *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

void *LoadLibrary(const uint16_t *fileName)
{
    char *path = utf8_from_utf16(fileName);
    if (!path) return NULL;
    for (char *p = path; *p; p++)
        if (*p == '\\') *p = '/';
    void *module = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    free(path);
    return module;
}

void *GetProcAddress(void *module, const char *procName)
{
    return module ? dlsym(module, procName) : NULL;
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}
