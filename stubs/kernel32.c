/*
 * Stand-in for Windows' kernel32.dll under Mono: only _lopen and CloseHandle, which
 * Writer_log and StringEncrypt call. Built into libkernel32.so beside Common.dll, and mapped
 * there by Common.dll.config.
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* OF_READ 0, OF_WRITE 1, OF_READWRITE 2; the share flags have no meaning here. */
intptr_t _lopen(const char *path, int mode)
{
    char *p = strdup(path);
    int flags = (mode & 3) == 2 ? O_RDWR : (mode & 3) == 1 ? O_WRONLY : O_RDONLY;
    int fd;

    if (p == NULL)
        return -1;
    for (char *c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    fd = open(p, flags);
    free(p);
    return fd;
}

int CloseHandle(intptr_t handle)
{
    return close((int)handle) == 0;
}
