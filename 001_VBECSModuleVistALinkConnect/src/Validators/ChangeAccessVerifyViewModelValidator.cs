/*
 * FluentValidation rules for the change-verify-code form. The current, new and confirm fields each
 * must be non-empty, free of ';', '^' and ':', and 6 to 1000 characters long. The new and confirm
 * codes must also differ from the current code and equal each other. Each field stops at its first
 * failing rule, so one message shows per field.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using VBECS.Module.VistALinkConnect.Resources;
using VBECS.Module.VistALinkConnect.ViewModels;

namespace VBECS.Module.VistALinkConnect.Validators
{
    /// <summary>
    ///     Inherits AbstractValidator for the validating the ChangeAccessVerify ui elements.
    /// </summary>
    internal class ChangeAccessVerifyViewModelValidator : AbstractValidator<ChangeAccessVerifyViewModel>
    {
        /// <summary>
        /// Used as the lower length bound and formatted into the too-short message.
        /// </summary>
        private const int MinCodeLength = 6;

        public ChangeAccessVerifyViewModelValidator()
        {
            RuleFor(x => x.CurrentVerify).Cascade(CascadeMode.StopOnFirstFailure).
                NotEmpty().WithMessage(Messages.VistAVerifyCurrentCodeIsRequired).
                Must(IsValidDisallowedChars).WithMessage(Messages.VistASecurityCodeDisallowedCharFoundInInputString).
                Length(MinCodeLength, 1000).
                WithMessage(string.Format(Messages.VistASecurityCodeInputStringIsTooShort, MinCodeLength));

            // New and confirm carry the same comparison rules, so a mismatch is flagged on both
            // fields: current "abcdef1", new "xyz1234", confirm "xyz1235" gives the do-not-match
            // message on each.
            RuleFor(x => x.NewVerify).Cascade(CascadeMode.StopOnFirstFailure).
                NotEmpty().WithMessage(Messages.VistANewVerifyCodeIsRequired).
                Must(IsValidDisallowedChars).WithMessage(Messages.VistASecurityCodeDisallowedCharFoundInInputString).
                Length(MinCodeLength, 1000).
                WithMessage(string.Format(Messages.VistASecurityCodeInputStringIsTooShort, MinCodeLength)).
                NotEqual(a => a.CurrentVerify).WithMessage(Messages.NewVerifyCodeCantBeTheSameAsCurrentVerifyCode).
                Equal(a => a.ConfirmNewVerify).WithMessage(Messages.NewVerifyCodeAndConfirmNewVerifyCodeDoNotMatch);

            RuleFor(x => x.ConfirmNewVerify).Cascade(CascadeMode.StopOnFirstFailure).
                NotEmpty().WithMessage(Messages.VistAConfirmNewVerifyCodeIsRequired).
                Must(IsValidDisallowedChars).WithMessage(Messages.VistASecurityCodeDisallowedCharFoundInInputString).
                Length(MinCodeLength, 1000).
                WithMessage(string.Format(Messages.VistASecurityCodeInputStringIsTooShort, MinCodeLength)).
                NotEqual(a => a.CurrentVerify).WithMessage(Messages.NewVerifyCodeCantBeTheSameAsCurrentVerifyCode).
                Equal(a => a.NewVerify).WithMessage(Messages.NewVerifyCodeAndConfirmNewVerifyCodeDoNotMatch);
        }

        /// <summary>
        /// Null never reaches Regex.IsMatch because NotEmpty runs first and the cascade stops on
        /// its failure.
        /// </summary>
        private bool IsValidDisallowedChars(string accessVerify)
        {
            return !Regex.IsMatch(accessVerify, "[;^:]");
        }
    }
}
