using System;
using System.Windows;
using System.Windows.Interop;

namespace renrelio.vbecs.Control.StyleableWindow
{
    public static class SystemMenuManager
    {
        /// <summary>
        /// Shows the system menu.
        /// </summary>
        public static void ShowMenu( Window targetWindow, Point menuLocation )
        {
            if ( targetWindow == null )
            {
                throw new ArgumentNullException( "TargetWindow is null." );
            }

            int positionX, positionY;

            // Safely convert the menu location to int
            try
            {
                // Convert.ToInt32 rounds to the nearest integer and throws OverflowException for
                // NaN or values beyond int range.
                positionX = Convert.ToInt32( menuLocation.X );
                positionY = Convert.ToInt32( menuLocation.Y );
            }
            catch ( OverflowException )
            {
                // On overflow the menu opens at the screen origin instead of failing.
                positionX = 0;
                positionY = 0;
            }

            // http://msdn.microsoft.com/en-us/library/ms646360(VS.85).aspx
            const uint WM_SYSCOMMAND = 0x0112;

            // Defined in winuser.h
            const uint TPM_RETURNCMD = 0x0100;
            // This flag is zero, so it adds no bits to the flags passed below.
            const uint TPM_LEFTBUTTON = 0x0000;

            // Get the IntPtr of the target window
            var hWnd = new WindowInteropHelper( targetWindow ).Handle;

            // Get the IntPtr of the window's system menu
            var hMenu = NativeMethods.GetSystemMenu( hWnd, false );

            // Track the mouse this location
            var command = NativeMethods.TrackPopupMenuEx( hMenu, TPM_LEFTBUTTON | TPM_RETURNCMD, positionX, positionY, hWnd, IntPtr.Zero );

            // With TPM_RETURNCMD the chosen command id is returned rather than sent, and zero
            // means the menu was dismissed.
            if ( command == 0 )
            {
                return;
            }

            // Posting WM_SYSCOMMAND runs the chosen system command, such as move or close, through
            // the window's normal handling.
            NativeMethods.PostMessage( hWnd, WM_SYSCOMMAND, new IntPtr( command ), IntPtr.Zero );
        }
    }
}
