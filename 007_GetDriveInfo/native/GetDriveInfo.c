/* libGetDriveInfo.so: sizes of the file system that holds a path, for GetDriveInfo.exe. */
#include <errno.h>
#include <sys/statvfs.h>

int GetDriveInfo(const char *path, unsigned long long *total, unsigned long long *availableFree, unsigned long long *free)
{
    struct statvfs fs;

    if (statvfs(path, &fs) != 0)
        return errno;

    *total = (unsigned long long)fs.f_blocks * fs.f_frsize;
    *availableFree = (unsigned long long)fs.f_bavail * fs.f_frsize;
    *free = (unsigned long long)fs.f_bfree * fs.f_frsize;
    return 0;
}
