/*
 * A text-valued field view model that fixes the value type of ValidatableFieldViewModel to string
 * and adds nothing else. Both constructors pass every argument unchanged to the base. Validation,
 * title, action command and change confirmation therefore all behave exactly as the base class
 * defines them.
 */
using System;
using FluentValidation;
using VBECS.Contract.Interfaces;

namespace VBECS.ClientDomain.ViewModels
{
    public class ValidatableTextFieldViewModel : ValidatableFieldViewModel<string>
    {
        /// <summary>
        /// Takes a fixed action name.
        /// </summary>
        public ValidatableTextFieldViewModel(string data, string title, string actionName, Func<ValidatableFieldViewModel<string>, bool> actionCommand,
            Func<ValidatableFieldViewModel<string>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter, IValidator validator)
            : base(data, title, actionName, actionCommand, confirmChange, appSettingsPresenter, validator)
        {
        }

        /// <summary>
        /// Takes a resolver that maps a string to the action name, in place of a fixed name.
        /// </summary>
        public ValidatableTextFieldViewModel(string data, string title, Func<string, string> actionNameResolver, Func<ValidatableFieldViewModel<string>, bool> actionCommand,
            Func<ValidatableFieldViewModel<string>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter, IValidator validator)
            : base(data, title, actionNameResolver, actionCommand, confirmChange, appSettingsPresenter, validator)
        {
        }
    }
}
