// Stand-in for WPF's System.Windows.Input.Keyboard, which Mono lacks: reads the real key state
// from the X server.
using System;
using System.Runtime.InteropServices;

namespace System.Windows.Input
{
    public enum Key { Space = 18 }

    public static class Keyboard
    {
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libX11.so.6")] static extern int XQueryKeymap(IntPtr display, byte[] keys);

        static IntPtr display;

        public static bool IsKeyDown(Key key)
        {
            if (display == IntPtr.Zero && (display = XOpenDisplay(IntPtr.Zero)) == IntPtr.Zero)
                return false;
            // XK_space is 0x20; Space is the only key the control asks for.
            int code = XKeysymToKeycode(display, (IntPtr)0x20);
            var keys = new byte[32];
            XQueryKeymap(display, keys);
            return (keys[code / 8] & (1 << (code % 8))) != 0;
        }
    }
}
