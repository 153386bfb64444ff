/*
 * Closes the Window passed as the command parameter and ignores any other parameter, including
 * null, while always reporting that it can execute.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace renrelio.vbecs.Control.StyleableWindow
{
    public class WindowCloseCommand : ICommand
    {
        public bool CanExecute( object parameter )
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute( object parameter )
        {
            var window = parameter as Window;
            window?.Close();
        }
    }
}
