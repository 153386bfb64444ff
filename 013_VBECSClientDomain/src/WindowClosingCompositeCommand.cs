using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace VBECS.ClientDomain
{
    /// <summary>
    /// One per application: the shell asks CanExecute when the main window closes; pages register
    /// a guard that refuses while they have pending or unsaved work.
    /// </summary>
    public class WindowClosingCompositeCommand : ICommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public void RegisterCommand(ICommand command)
        {
            if (!_commands.Contains(command)) _commands.Add(command);
        }

        public void UnregisterCommand(ICommand command) => _commands.Remove(command);

        public bool CanExecute(object parameter) => _commands.ToList().All(c => c.CanExecute(parameter));

        public void Execute(object parameter) => _commands.ToList().ForEach(c => c.Execute(parameter));
    }
}
