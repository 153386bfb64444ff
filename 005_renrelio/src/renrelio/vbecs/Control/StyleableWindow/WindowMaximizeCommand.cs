/*
 * Toggles the Window passed as the command parameter between maximized and normal, so one button
 * serves both states. Any other parameter does nothing.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace renrelio.vbecs.Control.StyleableWindow
{
    public class WindowMaximizeCommand : ICommand
    {
        public bool CanExecute( object parameter )
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute( object parameter )
        {
            if ( !( parameter is Window window ) )
            {
                return;
            }

            // A minimized window is not Maximized, so it goes straight to Maximized.
            if ( window.WindowState == WindowState.Maximized )
            {
                window.WindowState = WindowState.Normal;
                return;
            }

            window.WindowState = WindowState.Maximized;
        }
    }
}
