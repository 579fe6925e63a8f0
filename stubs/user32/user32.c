/*
 * Stand-in for the one function of Windows' user32.dll that SysaVo.WinForms calls through
 * P/Invoke (DropDownForm.AnimateWindow, the fade-in of the drop-down menus), for Mono on Linux.
 * Mono draws its windows through X11, which has no such animation, so the call reports failure
 * (0, as AnimateWindow does when it cannot animate) and the window is shown without the fade.
 * Mono finds libuser32.so beside SysaVo.WinForms.dll (DllImport("user32")).
 */
#include <stdint.h>

int AnimateWindow(void *hwnd, uint32_t time, uint32_t flags)
{
	(void)hwnd;
	(void)time;
	(void)flags;
	return 0;
}
