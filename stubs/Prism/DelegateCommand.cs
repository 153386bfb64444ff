// Stands in for Prism (Prism.Commands.DelegateCommand), not served on NuGet.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// Unlike Prism's DelegateCommand, this stub drops handlers added to CanExecuteChanged and has
    /// no RaiseCanExecuteChanged, so a bound button reads CanExecute only when the command is set.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        // Nothing raises it: no caller asks for a re-query.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public void Execute() => _executeMethod();

        public bool CanExecute() => _canExecuteMethod();

        void ICommand.Execute(object parameter) => Execute();

        bool ICommand.CanExecute(object parameter) => CanExecute();
    }
}
