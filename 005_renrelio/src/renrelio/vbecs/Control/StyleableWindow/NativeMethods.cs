/*
 * Declarations of user32 functions that get a window's system menu, show a menu as a popup at
 * screen coordinates and post a message to a window.
 */
using System;
using System.Runtime.InteropServices;

namespace renrelio.vbecs.Control.StyleableWindow
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        internal static extern int TrackPopupMenuEx(IntPtr hMenu, uint uFlags, int x, int y, IntPtr hWnd, IntPtr lptpm);

        [DllImport("user32.dll")]
        internal static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
