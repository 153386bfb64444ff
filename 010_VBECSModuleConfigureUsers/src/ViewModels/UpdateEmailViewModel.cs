/*
 * A validated text field for a user's email, checked by UpdateEmailViewModelValidator. Its action
 * name depends on the text: null, empty or whitespace-only gives "Unassign user's Email", anything
 * else "Assign new user's Email".
 */
using System;
using VBECS.Module.ConfigureUsers.Validators;
using VBECS.ClientDomain.ViewModels;
using VBECS.Contract.Interfaces;

namespace VBECS.Module.ConfigureUsers.ViewModels
{
    public class UpdateEmailViewModel : ValidatableTextFieldViewModel
    {
        public UpdateEmailViewModel(string data, string title, Func<ValidatableFieldViewModel<string>, bool> actionCommand,
            Func<ValidatableFieldViewModel<string>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter) :
            base(data, title, b => string.IsNullOrEmpty(b?.Trim()) ? "Unassign user's Email" : "Assign new user's Email", actionCommand, confirmChange,
                appSettingsPresenter, new UpdateEmailViewModelValidator())
        {
        }
    }
}
