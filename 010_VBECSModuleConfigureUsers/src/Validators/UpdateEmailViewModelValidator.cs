/*
 * Checks the email field of the email panel: blank input passes, and any other input must, once
 * trimmed, match a simple address pattern.
 */
using FluentValidation;
using System.Text.RegularExpressions;
using VBECS.Module.ConfigureUsers.ViewModels;

namespace VBECS.Module.ConfigureUsers.Validators
{
    internal class UpdateEmailViewModelValidator : AbstractValidator<UpdateEmailViewModel>
    {
        public UpdateEmailViewModelValidator()
        {
            string emailFormatErrorMessage = VBECS.Module.ConfigureUsers.Resources.Messages.EmailFormatErrorMessage;
            RuleFor(x => x.Data).Cascade(CascadeMode.StopOnFirstFailure)
                .Must(is_valid_email_input).WithMessage(emailFormatErrorMessage);
        }

        private bool is_valid_email_input(string email)
        {
            if (string.IsNullOrEmpty(email))
                return true;
            
            return Regex.IsMatch(email.Trim(), @"^$|^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$");
        }
    }
}
