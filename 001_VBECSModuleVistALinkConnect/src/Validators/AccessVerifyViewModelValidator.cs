/*
 * FluentValidation rules for the access and verify codes on the sign-in view model. Each code must
 * be non-empty, contain none of ';', '^' or ':', and be 6 to 1000 characters long.
 * StopOnFirstFailure ends a field's checks at its first failing rule, so only one message shows
 * per field.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using VBECS.Module.VistALinkConnect.Resources;
using VBECS.Module.VistALinkConnect.ViewModels;

namespace VBECS.Module.VistALinkConnect.Validators
{
    /// <summary>
    ///     Inherits AbstractValidator for the validating the AccessVerify ui elements.
    /// </summary>
    internal class AccessVerifyViewModelValidator : AbstractValidator<AccessVerifyViewModel>
    {
        /// <summary>
        /// Used both as the lower length bound and as the number formatted into the too-short
        /// message.
        /// </summary>
        private const int MinCodeLength = 6;

        // ReSharper disable once MemberCanBePrivate.Global
        public AccessVerifyViewModelValidator()
        {
            RuleFor(x => x.Access).Cascade(CascadeMode.StopOnFirstFailure).
                NotEmpty().
                WithMessage(Messages.VistAAccessCodeIsRequired).
                Must(IsValidDisallowedChars).
                WithMessage(Messages.VistASecurityCodeDisallowedCharFoundInInputString).
                Length(MinCodeLength, 1000).
                WithMessage(string.Format(Messages.VistASecurityCodeInputStringIsTooShort, MinCodeLength));

            RuleFor(x => x.Verify).Cascade(CascadeMode.StopOnFirstFailure).
                NotEmpty().
                WithMessage(Messages.VistAVerifyCodeIsRequired).
                Must(IsValidDisallowedChars).
                WithMessage(Messages.VistASecurityCodeDisallowedCharFoundInInputString).
                Length(MinCodeLength, 1000).
                WithMessage(string.Format(Messages.VistASecurityCodeInputStringIsTooShort, MinCodeLength));
        }

        /// <summary>
        /// The character class matches any of the three characters anywhere in the string, e.g.
        /// "abc;def" fails. Null never reaches Regex.IsMatch, which throws on null, because
        /// NotEmpty runs first and the cascade stops there.
        /// </summary>
        private bool IsValidDisallowedChars(string accessVerify)
        {
            return !Regex.IsMatch(accessVerify, "[;^:]");
        }
    }
}
