/*
 * A validated text field for a user's initials, checked by UpdateInitialsViewModelValidator in
 * both constructors. The two constructors differ only in taking a fixed action name or a function
 * from the field text to the action name.
 */
using System;
using VBECS.Module.ConfigureUsers.Validators;
using VBECS.ClientDomain.ViewModels;
using VBECS.Contract.Interfaces;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    public class UpdateInitialsViewModel : ValidatableTextFieldViewModel
    {
        /// <summary>
        /// Takes a fixed action name; DefineVbecsUserViewModel passes string.Empty here.
        /// </summary>
        public UpdateInitialsViewModel(string data, string title, string actionName, Func<ValidatableFieldViewModel<string>, bool> actionCommand,
            Func<ValidatableFieldViewModel<string>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter)
            : base(data, title, actionName, actionCommand, confirmChange, appSettingsPresenter, new UpdateInitialsViewModelValidator())
        {
        }

        /// <summary>
        /// Takes a resolver from the field text to the action name, in the way UpdateEmailViewModel
        /// picks between assign and unassign.
        /// </summary>
        public UpdateInitialsViewModel(string data, string title, Func<string, string> actionNameResolver, Func<ValidatableFieldViewModel<string>, bool> actionCommand,
            Func<ValidatableFieldViewModel<string>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter)
            : base(data, title, actionNameResolver, actionCommand, confirmChange, appSettingsPresenter, new UpdateInitialsViewModelValidator())
        {
        }
    }
}
