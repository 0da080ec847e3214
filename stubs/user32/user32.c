/*
 * Stand-in for user32 under Mono on Linux, which has no such library. The build compiles it into
 * libuser32.so beside the exe, where Mono finds it for DllImport("user32.dll").
 * Only the calls that the program declares are here. Window messages do not cross processes:
 * PostMessage and SwitchToThisWindow do nothing.
 */
#include <stdint.h>

/* A stable number in 0xC000-0xFFFF for each name (FNV-1a hash of the name). */
unsigned int RegisterWindowMessageW(const uint16_t *name)
{
    uint32_t hash = 2166136261u;
    for (; name && *name; name++)
        hash = (hash ^ *name) * 16777619u;
    return 0xC000 + hash % 0x4000;
}

int PostMessage(void *hwnd, unsigned int msg, void *wParam, void *lParam)
{
    return 1;
}

void SwitchToThisWindow(void *hwnd, int fUnknown)
{
}
