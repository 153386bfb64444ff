using FluentValidation;
using VBECS.Module.ConfigureInterfaces.ViewModels;
using renrelio.vbecs.UI.Resources.Resources;

namespace VBECS.Module.ConfigureInterfaces.Validators
{
    /// <summary>
    /// fluentvalidation used by the UpdateEmailViewModel.
    /// </summary>
    /// <seealso cref="FluentValidation.AbstractValidator{VBECS.Module.ConfigureInterfaces.ViewModels.UpdateEmailViewModel}" />
    internal class UpdateEmailViewModelValidator : AbstractValidator<UpdateEmailViewModel>
    {
        public UpdateEmailViewModelValidator()
        {
            var notEmptyMessage = Messages.AdminEmptyEmailErrorMessage;
            var emailFormatMessage = Messages.EmailFormatErrorMessage;

            // This will check if the email is empty or does not match the regex pattern below
            RuleFor(x => x.Data)
                .Cascade(CascadeMode.StopOnFirstFailure)
                .NotEmpty().WithMessage(notEmptyMessage)
                .Matches(@"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$").WithMessage(emailFormatMessage);
        }
    }
}
