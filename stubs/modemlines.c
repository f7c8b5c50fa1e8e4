/* Stand-in for the Velsavo dongle's USB-serial chip. The stand-in dongle
   (dongle.py) is a pseudo-terminal, which refuses the modem-line ioctls
   that Mono's SerialPort and avrdude use to set DTR/RTS. Loaded with
   LD_PRELOAD, this hands every ioctl to the real one and, where a modem-line
   call fails with ENOTTY, reports success with no lines set. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real)
    {
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }
    int result = real(fd, request, arg);
    if (result < 0 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
        {
            *(int *)arg = 0;
        }
        return 0;
    }
    return result;
}
