/* Replaces the three calls of Windows' user32.dll that WinApi.cs makes, on X11,
 * where Mono's Control.Handle is an X window id: that of the control's client area,
 * inside the control's whole window. SetParent and MoveWindow move the whole window,
 * so that Mono hears of it (ConfigureNotify) and sizes the control as Windows would.
 * Built into libuser32.so. */
#include <X11/Xlib.h>
#include <stdint.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

static Display *display(void)
{
	static Display *dpy;
	if (!dpy)
		dpy = XOpenDisplay(NULL);
	return dpy;
}

static Window parent_of(Window w)
{
	Window root, parent = 0, *children = NULL;
	unsigned int n;
	XQueryTree(display(), w, &root, &parent, &children, &n);
	if (children)
		XFree(children);
	return parent;
}

int GetClientRect(uintptr_t hWnd, RECT *rect)
{
	XWindowAttributes attr;
	if (!display() || !XGetWindowAttributes(display(), (Window)hWnd, &attr))
		return 0;
	rect->left = rect->top = 0;
	rect->right = attr.width;
	rect->bottom = attr.height;
	return 1;
}

uintptr_t SetParent(uintptr_t hWndChild, uintptr_t hWndNewParent)
{
	Window whole, old;
	if (!display() || !(whole = parent_of((Window)hWndChild)))
		return 0;
	old = parent_of(whole);
	XReparentWindow(display(), whole, (Window)hWndNewParent, 0, 0);
	XFlush(display());
	return old;
}

int MoveWindow(uintptr_t hWnd, int x, int y, int width, int height, int bRepaint)
{
	Window whole;
	if (!display() || !(whole = parent_of((Window)hWnd)))
		return 0;
	XMoveResizeWindow(display(), whole, x, y, width, height);
	XFlush(display());
	return 1;
}
