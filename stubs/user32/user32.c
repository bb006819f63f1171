/* Stand-in for Windows' user32.dll, for Minimize: it holds one window, the active one. */
#include <stdio.h>

static int window;
static int showCommand = 1; /* SW_SHOWNORMAL */

void *GetActiveWindow(void)
{
    return &window;
}

int IsIconic(void *hwnd)
{
    /* SW_SHOWMINIMIZED, SW_MINIMIZE, SW_SHOWMINNOACTIVE, SW_FORCEMINIMIZE */
    return showCommand == 2 || showCommand == 6 || showCommand == 7 || showCommand == 11;
}

int ShowWindow(void *hwnd, int nCmdShow)
{
    int wasVisible = showCommand != 0; /* SW_HIDE */
    showCommand = nCmdShow;
    printf("user32: window shown with %d, %sminimized\n", nCmdShow, IsIconic(hwnd) ? "" : "not ");
    fflush(stdout);
    return wasVisible;
}
