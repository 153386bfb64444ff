/*
 * Minimizes the Window given as the command parameter and ignores anything else. CanExecute is
 * always true and this class never raises CanExecuteChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace renrelio.vbecs.Control.StyleableWindow
{
    public class WindowMinimizeCommand : ICommand
    {
        public bool CanExecute( object parameter )
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute( object parameter )
        {
            if ( parameter is Window window )
            {
                window.WindowState = WindowState.Minimized;
            }
        }
    }
}
