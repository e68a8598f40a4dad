/* Stand-in for gdi32's GetDeviceCaps, which libgdiplus lacks: answers the device sizes that
   UCMeshEditor_Load asks for from the X display. */
#include <X11/Xlib.h>

int GetDeviceCaps(void *hdc, int index)
{
    static Display *display;
    if (!display && !(display = XOpenDisplay(NULL)))
        return 0;
    int screen = DefaultScreen(display);
    switch (index)
    {
    case 4: return DisplayWidthMM(display, screen);   /* HORZSIZE */
    case 6: return DisplayHeightMM(display, screen);  /* VERTSIZE */
    case 8: return DisplayWidth(display, screen);     /* HORZRES */
    case 10: return DisplayHeight(display, screen);   /* VERTRES */
    }
    return 0;
}
