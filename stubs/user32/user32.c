/* Stand-in for Windows' user32 on X11: the two calls that Program.Main makes, FindWindow and
 * PostMessage, done on the X display. A window handle is the X window id. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/Xatom.h>

static Display *display;

static Display *open_display(void)
{
	if (display == NULL)
		display = XOpenDisplay(NULL);
	return display;
}

/* Compares a window's WM_NAME and _NET_WM_NAME with title (UTF-8). */
static int has_name(Window w, const char *title)
{
	int found = 0;
	XTextProperty prop;
	char **list;
	int count;
	if (XGetWMName(display, w, &prop) && prop.value != NULL) {
		if (Xutf8TextPropertyToTextList(display, &prop, &list, &count) >= Success && count > 0) {
			found = strcmp(list[0], title) == 0;
			XFreeStringList(list);
		}
		XFree(prop.value);
	}
	Atom type;
	int format;
	unsigned long length, after;
	unsigned char *value = NULL;
	if (!found && XGetWindowProperty(display, w, XInternAtom(display, "_NET_WM_NAME", False), 0, 1024, False,
			XInternAtom(display, "UTF8_STRING", False), &type, &format, &length, &after, &value) == Success && value != NULL) {
		found = strcmp((char *)value, title) == 0;
	}
	if (value != NULL)
		XFree(value);
	return found;
}

static Window find_under(Window parent, const char *title)
{
	Window root, up, *children, found = 0;
	unsigned int count;
	if (!XQueryTree(display, parent, &root, &up, &children, &count))
		return 0;
	for (unsigned int i = 0; i < count && found == 0; i++)
		found = has_name(children[i], title) ? children[i] : find_under(children[i], title);
	if (children != NULL)
		XFree(children);
	return found;
}

/* UTF-16 (CharSet.Unicode) to UTF-8. */
static char *to_utf8(const uint16_t *s)
{
	size_t n = 0;
	while (s[n])
		n++;
	char *out = malloc(n * 3 + 1), *p = out;
	for (size_t i = 0; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
			c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80) {
			*p++ = c;
		} else if (c < 0x800) {
			*p++ = 0xC0 | c >> 6;
			*p++ = 0x80 | (c & 0x3F);
		} else if (c < 0x10000) {
			*p++ = 0xE0 | c >> 12;
			*p++ = 0x80 | (c >> 6 & 0x3F);
			*p++ = 0x80 | (c & 0x3F);
		} else {
			*p++ = 0xF0 | c >> 18;
			*p++ = 0x80 | (c >> 12 & 0x3F);
			*p++ = 0x80 | (c >> 6 & 0x3F);
			*p++ = 0x80 | (c & 0x3F);
		}
	}
	*p = 0;
	return out;
}

/* The window class is not compared: the program always passes null. */
intptr_t FindWindowW(const uint16_t *window_class, const uint16_t *title)
{
	if (title == NULL || open_display() == NULL)
		return 0;
	char *name = to_utf8(title);
	Window found = find_under(DefaultRootWindow(display), name);
	free(name);
	return found;
}

/* Only WM_CLOSE (0x0010) is posted: it becomes WM_DELETE_WINDOW, as a window manager sends it. */
int PostMessage(intptr_t hwnd, uint32_t msg, intptr_t wparam, intptr_t lparam)
{
	if (msg != 0x0010 || open_display() == NULL)
		return 0;
	XEvent event;
	memset(&event, 0, sizeof event);
	event.xclient.type = ClientMessage;
	event.xclient.window = hwnd;
	event.xclient.message_type = XInternAtom(display, "WM_PROTOCOLS", False);
	event.xclient.format = 32;
	event.xclient.data.l[0] = XInternAtom(display, "WM_DELETE_WINDOW", False);
	event.xclient.data.l[1] = CurrentTime;
	XSendEvent(display, hwnd, False, NoEventMask, &event);
	XFlush(display);
	return 1;
}
