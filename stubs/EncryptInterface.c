/*
 * Stand-in for the host program's EncryptInterface.dll / EncryptInterface64.dll on Linux.
 * SetSharedMem writes the string it is given into the POSIX shared memory object
 * "/EncryptInterface" (/dev/shm/EncryptInterface), replacing what was there.
 * Built by stubs/stubs.targets under both names beside EncryptLib.dll.
 */
#include <fcntl.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

int SetSharedMem(const char *value)
{
    int fd = shm_open("/EncryptInterface", O_CREAT | O_RDWR | O_TRUNC, 0666);
    if (fd < 0)
    {
        return 0;
    }
    size_t length = strlen(value);
    int written = write(fd, value, length) == (ssize_t)length;
    close(fd);
    return written;
}
