/*
 * Tracks a current pick and a saved pick, and the panel is dirty whenever the two differ under the
 * type's default equality. The command is ignored while blocked. Otherwise it captures the current
 * pick and runs the callback through run_action. The pick becomes saved only if the callback
 * returns true.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using VBECS.Contract.Interfaces;

namespace VBECS.ClientDomain.ViewModels
{
    /// <summary>
    /// Picks one of a list; the action sends the pick through the caller's callback off the UI
    /// thread, and only a successful send makes it the saved pick.
    /// </summary>
    public class SelectFieldViewModel<T> : UpdateControlViewModel
    {
        private readonly Func<T, bool> _actionCommandExt;
        private T _saved;
        private T _selectedField;

        public SelectFieldViewModel(IList<T> fields, T selectedField, Func<T, bool> actionCommandExt, string title, string actionName,
            IAppSettingsPresenter appSettingsPresenter) : base(appSettingsPresenter)
        {
            Fields = fields;
            _saved = selectedField;
            _selectedField = selectedField;
            _actionCommandExt = actionCommandExt;
            Title = title;
            ActionName = actionName;
            ActionCommand = new DelegateCommand(on_action_command);
        }

        public IList<T> Fields { get; }

        public T SelectedField
        {
            get => _selectedField;
            set
            {
                // Setting the same value raises nothing and leaves IsDirty alone.
                if (EqualityComparer<T>.Default.Equals(_selectedField, value)) return;
                _selectedField = value;
                IsDirty = !EqualityComparer<T>.Default.Equals(value, _saved);
                RaisePropertyChanged();
            }
        }

        public string Title { get; }

        public string ActionName { get; }

        public DelegateCommand ActionCommand { get; }

        public override void Reset()
        {
            // This goes through the setter, so IsDirty clears and a change is raised only if the
            // pick differed from the saved one.
            SelectedField = _saved;
        }

        private void on_action_command()
        {
            if (IsBlocked) return;

            // The pick is captured before the callback runs, so a change made while the callback
            // is running is not what gets saved.
            var field = SelectedField;
            // A null callback counts as failure.
            run_action(() => _actionCommandExt?.Invoke(field) == true, success =>
            {
                if (success)
                {
                    _saved = field;
                    // IsDirty is recomputed against the pick at completion. For example, if the
                    // saved pick is A and the user moves to B while A is being sent, a success
                    // still leaves IsDirty true.
                    IsDirty = !EqualityComparer<T>.Default.Equals(SelectedField, _saved);
                }
            });
        }
    }
}
