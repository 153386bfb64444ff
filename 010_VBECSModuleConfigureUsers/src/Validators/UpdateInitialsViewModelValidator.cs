/*
 * Requires initials that are present and between two and five characters long.
 */
using FluentValidation;
using VBECS.Module.ConfigureUsers.ViewModels;
using VBECS.Module.ConfigureUsers.Resources;

namespace VBECS.Module.ConfigureUsers.Validators
{
    internal class UpdateInitialsViewModelValidator : AbstractValidator<UpdateInitialsViewModel>
    {
        public UpdateInitialsViewModelValidator()
        {
            string emptyMsg = VBECS.Module.ConfigureUsers.Resources.Messages.EmptyInitialsErrorMessage;
            string outOfRangeMsg = VBECS.Module.ConfigureUsers.Resources.Messages.OutOfRangeInitialsErrorMessage;

            // Because of StopOnFirstFailure, null, empty or whitespace-only input gets only the
            // empty message. Otherwise Length counts every character, bounds included, so "AB" and
            // "ABCDE" pass while "A" and "ABCDEF" fail.
            RuleFor(x => x.Data).Cascade(CascadeMode.StopOnFirstFailure)
                                .NotEmpty().WithMessage(emptyMsg)
                                .Length(2, 5).WithMessage(outOfRangeMsg);
        }
    }
}
