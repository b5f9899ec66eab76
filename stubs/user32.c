/* Stand-in for Windows' user32.dll SystemParametersInfo: the sticky-keys settings kept in memory.
   Built by Stubs.csproj with the machine's C compiler as "user32.dll" beside the program, so that
   PlayerController's DllImport("user32.dll") finds it on Linux. A get returns what the last set stored. */
#include <string.h>

#define SPI_GETSTICKYKEYS 0x003A
#define SPI_SETSTICKYKEYS 0x003B

typedef struct { unsigned int cbSize; unsigned int dwFlags; } STICKYKEYS;

static STICKYKEYS stored = { sizeof(STICKYKEYS), 0 };

int SystemParametersInfo(unsigned int action, unsigned int param, void *pvParam, unsigned int winIni)
{
    (void)param;
    (void)winIni;
    if (pvParam == NULL) return 0;
    if (action == SPI_GETSTICKYKEYS)
    {
        memcpy(pvParam, &stored, sizeof(STICKYKEYS));
        return 1;
    }
    if (action == SPI_SETSTICKYKEYS)
    {
        memcpy(&stored, pvParam, sizeof(STICKYKEYS));
        return 1;
    }
    return 0;
}
