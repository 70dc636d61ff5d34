/* Stand-in for the Windows API functions (user32, gdi32, kernel32) that the program calls through DllImport:
 * there is no window manager behind them here, so they answer as Windows does when nothing could be done
 * (0, FALSE or NULL); GetTempPath gives the real temporary folder and GetSysColor the default caption colors.
 * Integer results are returned pointer-wide, so that callers declaring them int, bool or long all read them right.
 * Built by src/Ixnelix.csproj into libixnelixwin32.so and mapped in src/App.config. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef void *HANDLE;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;

/* user32: system menu */
HANDLE GetSystemMenu(HANDLE hwnd, int32_t revert) { return NULL; }
intptr_t AppendMenu(HANDLE menu, int32_t flags, intptr_t id, const char *text) { return 0; }
intptr_t InsertMenu(HANDLE menu, int32_t position, int32_t flags, intptr_t id, const char *text) { return 0; }
intptr_t RemoveMenu(HANDLE menu, int32_t position, int32_t flags) { return 0; }

/* user32: windows */
intptr_t SetWindowPos(HANDLE hwnd, intptr_t after, int32_t x, int32_t y, int32_t cx, int32_t cy, int32_t flags) { return 0; }
intptr_t GetClientRect(HANDLE hwnd, RECT *rect) { return 0; }
HANDLE GetDesktopWindow(void) { return NULL; }
HANDLE WindowFromPoint(POINT pt) { return NULL; }
HANDLE GetAncestor(HANDLE hwnd, uint32_t flags) { return NULL; }

/* user32: cursor, screen, colors */
intptr_t ClipCursor(const RECT *rect) { return 0; }
intptr_t GetSystemMetrics(int32_t index) { return 0; }

/* COLORREF (0x00BBGGRR) of COLOR_GRADIENTACTIVECAPTION (27) and COLOR_GRADIENTINACTIVECAPTION (28) in the default
 * Windows scheme; any other index gets the default window background, white. */
uint32_t GetSysColor(int32_t index)
{
	switch (index)
	{
	case 27: return 0x00EAD1B9;
	case 28: return 0x00F2E4D7;
	default: return 0x00FFFFFF;
	}
}

/* user32/gdi32: device contexts and bitmaps */
HANDLE GetDC(HANDLE hwnd) { return NULL; }
HANDLE GetWindowDC(HANDLE hwnd) { return NULL; }
intptr_t ReleaseDC(HANDLE hwnd, HANDLE hdc) { return 0; }
HANDLE CreateCompatibleDC(HANDLE hdc) { return NULL; }
HANDLE CreateCompatibleBitmap(HANDLE hdc, int32_t width, int32_t height) { return NULL; }
HANDLE SelectObject(HANDLE hdc, HANDLE obj) { return NULL; }
intptr_t DeleteDC(HANDLE hdc) { return 0; }
intptr_t DeleteObject(HANDLE obj) { return 0; }
intptr_t BitBlt(HANDLE dest, int32_t x, int32_t y, int32_t width, int32_t height, HANDLE src, int32_t xSrc, int32_t ySrc, int32_t rop) { return 0; }

/* kernel32: the temporary folder ($TMPDIR or /tmp) with a trailing slash. Returns its length, or the size
 * needed (with the terminating 0) when the buffer is too small. */
uint32_t GetTempPath(uint32_t size, char *buffer)
{
	const char *dir = getenv("TMPDIR");
	if (dir == NULL || *dir == '\0')
		dir = "/tmp";
	size_t len = strlen(dir);
	int slash = dir[len - 1] != '/';
	if (len + slash + 1 > size || buffer == NULL)
		return (uint32_t)(len + slash + 1);
	memcpy(buffer, dir, len);
	if (slash)
		buffer[len++] = '/';
	buffer[len] = '\0';
	return (uint32_t)len;
}
