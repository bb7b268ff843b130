/* Stand-in for Windows' user32.dll and shell32.dll, which this host lacks. Built by the project's
   build into libuser32.so and libshell32.so beside the exe, where Mono looks for them. It answers
   as a desktop with no windows and no shell icons. */
#include <string.h>

typedef int (*EnumThreadProc)(void *hwnd, void *lParam);

int FindWindow(const char *className, const char *windowName)
{
	return 0;
}

/* An empty, NUL-terminated title, whatever the caller's character width. */
int GetWindowText(void *hWnd, char *text, int maxCount)
{
	if (text != NULL && maxCount > 0)
		memset(text, 0, (size_t)maxCount);
	return 0;
}

int EnumThreadWindows(int threadId, EnumThreadProc callback, void *lParam)
{
	return 1;
}

int SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
	return 0;
}

void *SHGetFileInfo(const char *path, unsigned int attributes, void *info, unsigned int size, unsigned int flags)
{
	return NULL;
}

/* No handle that SHGetFileInfo gives out here is an icon, so there is none to destroy. */
int DestroyIcon(void *hIcon)
{
	return 0;
}
