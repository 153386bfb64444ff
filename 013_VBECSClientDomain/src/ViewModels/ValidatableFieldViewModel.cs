/*
 * Holds a current value and a saved value and keeps IsDirty equal to whether they differ. An
 * optional resolver recomputes the action name from each new value. The action is ignored while
 * blocked or invalid. It then asks the optional confirmation callback, and if allowed, snapshots
 * the value and runs the action callback with run_action. On success the snapshot becomes the
 * saved value.
 */
using System;
using System.Collections.Generic;
using FluentValidation;
using Prism.Commands;
using VBECS.Contract.Interfaces;

namespace VBECS.ClientDomain.ViewModels
{
    /// <summary>
    /// One editable value with its action: the action sends the value through the caller's
    /// callback off the UI thread, and only a successful send makes it the saved value.
    /// </summary>
    public abstract class ValidatableFieldViewModel<T> : ValidatableControlViewModel
    {
        private readonly Func<ValidatableFieldViewModel<T>, bool> _actionCommand;
        private readonly Func<ValidatableFieldViewModel<T>, bool> _confirmChange;
        private readonly Func<T, string> _actionNameResolver;
        private T _data;
        private T _savedData;
        private string _actionName;

        protected ValidatableFieldViewModel(T data, string title, string actionName, Func<ValidatableFieldViewModel<T>, bool> actionCommand,
            Func<ValidatableFieldViewModel<T>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter, IValidator validator)
            : this(data, title, (Func<T, string>)null, actionCommand, confirmChange, appSettingsPresenter, validator)
        {
            ActionName = actionName;
        }

        protected ValidatableFieldViewModel(T data, string title, Func<T, string> actionNameResolver, Func<ValidatableFieldViewModel<T>, bool> actionCommand,
            Func<ValidatableFieldViewModel<T>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter, IValidator validator)
            : base(validator, appSettingsPresenter)
        {
            _actionNameResolver = actionNameResolver;
            _actionCommand = actionCommand;
            _confirmChange = confirmChange;
            // The saved value is set before Data, so the setter computes IsDirty as false.
            _savedData = data;
            Title = title;
            ActionCommand = new DelegateCommand(on_action_command);
            // Data goes through its setter. Since _data starts at the default, a non-default value
            // raises a change and so triggers validation, while a default value returns early.
            Data = data;
            if (_actionNameResolver != null) ActionName = _actionNameResolver(data);
        }

        public T Data
        {
            get => _data;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_data, value)) return;
                _data = value;
                IsDirty = !EqualityComparer<T>.Default.Equals(_data, _savedData);
                if (_actionNameResolver != null) ActionName = _actionNameResolver(value);
                RaisePropertyChanged();
            }
        }

        public string Title { get; }

        public string ActionName
        {
            get => _actionName;
            private set => SetProperty(ref _actionName, value);
        }

        public DelegateCommand ActionCommand { get; }

        public override void Reset()
        {
            Data = _savedData;
        }

        private void on_action_command()
        {
            if (IsBlocked || HasErrors) return;
            // The confirmation gets the view model itself and can cancel before anything runs.
            if (_confirmChange != null && !_confirmChange(this)) return;

            var data = Data;
            // The callback gets this view model, not the snapshot, so it reads Data as it is when
            // the worker runs. A null callback counts as failure.
            run_action(() => _actionCommand?.Invoke(this) == true, success =>
            {
                if (success)
                {
                    _savedData = data;
                    // IsDirty is recomputed against the current Data, so edits made while the
                    // action ran stay dirty.
                    IsDirty = !EqualityComparer<T>.Default.Equals(Data, _savedData);
                }
            });
        }
    }
}
