/*
 * Keeps per-property error lists produced by a FluentValidation validator and exposes them through
 * INotifyDataErrorInfo. Every property change passes through OnPropertyChanged. IsDirty and
 * HasErrors changes also raise IsDirtyAndValid and skip validation. IsBusy and IsDirtyAndValid
 * changes pass straight through. Any other change re-validates first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FluentValidation;
using VBECS.Contract.Interfaces;

namespace VBECS.ClientDomain.ViewModels
{
    /// <summary>
    /// Re-validates the whole view model with its validator on every property change, before the
    /// change is raised, and reports the errors per property.
    /// </summary>
    public abstract class ValidatableControlViewModel : UpdateControlViewModel, INotifyDataErrorInfo
    {
        private readonly IValidator _validator;
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        protected ValidatableControlViewModel(IValidator validator, IAppSettingsPresenter appSettingsPresenter)
            : base(appSettingsPresenter)
        {
            _validator = validator;
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _errors.Count > 0;

        public bool IsDirtyAndValid => IsDirty && !HasErrors;

        /// <summary>
        /// A null property name maps to the empty-string key.
        /// </summary>
        public IEnumerable GetErrors(string propertyName) =>
            _errors.TryGetValue(propertyName ?? string.Empty, out var errors) ? errors : Enumerable.Empty<string>();

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // Skipping validation here avoids recursion, since validate itself raises HasErrors.
            if (propertyName == nameof(IsDirty) || propertyName == nameof(HasErrors))
            {
                base.OnPropertyChanged(propertyName);
                RaisePropertyChanged(nameof(IsDirtyAndValid));
                return;
            }
            // A null name, as used for a whole-object refresh, also triggers validation.
            if (propertyName != nameof(IsBusy) && propertyName != nameof(IsDirtyAndValid))
            {
                validate();
            }
            base.OnPropertyChanged(propertyName);
        }

        private void validate()
        {
            // Without a validator, the errors stay empty and HasErrors stays false.
            if (_validator == null) return;
            var hadErrors = HasErrors;
            var old = _errors;
            // The validator gets the whole object, so every rule runs on each change. Failures are
            // grouped by property; for example, two failures on PortNumber give one key holding
            // two messages.
            _errors = _validator.Validate(new ValidationContext<object>(this)).Errors
                .GroupBy(e => e.PropertyName)
                .ToDictionary(g => g.Key, g => g.Select(e => e.ErrorMessage).ToList());
            // ErrorsChanged fires for each property that had or now has errors, even when its
            // messages are unchanged, so bindings drop old errors.
            foreach (var name in old.Keys.Union(_errors.Keys))
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(name));
            }
            if (hadErrors != HasErrors) RaisePropertyChanged(nameof(HasErrors));
        }
    }
}
