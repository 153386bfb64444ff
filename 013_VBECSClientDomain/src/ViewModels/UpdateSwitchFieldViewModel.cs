using System;
using VBECS.Contract.Interfaces;

namespace VBECS.ClientDomain.ViewModels
{
    /// <summary>
    /// An on/off value: toggling Data makes it dirty and the action applies it.
    /// </summary>
    public class UpdateSwitchFieldViewModel : ValidatableFieldViewModel<bool>
    {
        public UpdateSwitchFieldViewModel(bool data, string title, Func<bool, string> actionNameResolver, Func<ValidatableFieldViewModel<bool>, bool> actionCommand,
            Func<ValidatableFieldViewModel<bool>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter)
            : base(data, title, actionNameResolver, actionCommand, confirmChange, appSettingsPresenter, null)
        {
        }
    }
}
