/*
 * Stand-in for the Windows logon API (advapi32.dll LogonUserW, kernel32.dll CloseHandle), which
 * Linux lacks. It is built into libadvapi32.so and libkernel32.so, the names Mono looks for beside
 * the calling assembly when it loads advapi32.dll and kernel32.dll.
 *
 * Only a NewCredentials logon (9) is accepted: on Windows it keeps the caller's local identity, so
 * the token handed back is the calling process's own user, which under Mono on Linux is a uid.
 * Any other logon type fails as LogonUser does: FALSE, with the Win32 error in errno, where Mono's
 * Marshal.GetLastWin32Error reads it.
 */
#include <errno.h>
#include <stdint.h>
#include <unistd.h>

#define LOGON32_LOGON_NEW_CREDENTIALS 9
#define ERROR_LOGON_TYPE_NOT_GRANTED 1385

int LogonUserW(const uint16_t *username, const uint16_t *domain, const uint16_t *password,
               int logonType, int logonProvider, intptr_t *token)
{
    if (logonType != LOGON32_LOGON_NEW_CREDENTIALS) {
        errno = ERROR_LOGON_TYPE_NOT_GRANTED;
        return 0;
    }

    *token = (intptr_t)geteuid();
    return 1;
}

int CloseHandle(intptr_t handle)
{
    return 1;
}
