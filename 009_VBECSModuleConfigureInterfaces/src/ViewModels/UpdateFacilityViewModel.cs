using FluentValidation;
using System;
using System.Linq.Expressions;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Message;
using VBECS.Contract.Interfaces;
using VBECS.Module.ConfigureInterfaces.Resources;
using VBECS.Module.ConfigureInterfaces.Validators;

namespace VBECS.Module.ConfigureInterfaces.ViewModels
{
    /// <summary>
    /// UpdateFacilityViewModel - View Model used to edit facilities.
    /// </summary>
    /// <seealso cref="VBECS.ClientDomain.ViewModels.ValidatableTextFieldViewModel" />
    public class UpdateFacilityViewModel : ValidatableTextFieldViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateFacilityViewModel"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="title">The title.</param>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="actionCommand">The action command.</param>
        /// <param name="confirmChange">The confirm change.</param>
        /// <param name="appSettingsPresenter">The application settings presenter.</param>
        public UpdateFacilityViewModel(string data, string title, string actionName, Func<ValidatableFieldViewModel<string>, bool> actionCommand, Func<ValidatableFieldViewModel<string>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter) : base(data, title, actionName, actionCommand, confirmChange, appSettingsPresenter, new UpdateFacilityViewModelValidator()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateFacilityViewModel"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="title">The title.</param>
        /// <param name="actionNameResolver">The action name resolver.</param>
        /// <param name="actionCommand">The action command.</param>
        /// <param name="confirmChange">The confirm change.</param>
        /// <param name="appSettingsPresenter">The application settings presenter.</param>
        public UpdateFacilityViewModel(string data, string title, Func<string, string> actionNameResolver, Func<ValidatableFieldViewModel<string>, bool> actionCommand, Func<ValidatableFieldViewModel<string>, bool> confirmChange, IAppSettingsPresenter appSettingsPresenter) : base(data, title, actionNameResolver, actionCommand, confirmChange, appSettingsPresenter, new UpdateFacilityViewModelValidator()) { }
    }
}
