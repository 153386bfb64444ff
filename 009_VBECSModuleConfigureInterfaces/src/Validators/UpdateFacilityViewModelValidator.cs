using FluentValidation;
using VBECS.Module.ConfigureInterfaces.Resources;
using VBECS.Module.ConfigureInterfaces.ViewModels;

namespace VBECS.Module.ConfigureInterfaces.Validators
{
    /// <summary>
    /// fluentvalidation used by the UpdateFacilityViewModel.
    /// </summary>
    /// <seealso cref="FluentValidation.AbstractValidator{VBECS.Module.ConfigureInterfaces.ViewModels.UpdateFacilityViewModel}" />
    internal class UpdateFacilityViewModelValidator : AbstractValidator<UpdateFacilityViewModel>
    {
        public UpdateFacilityViewModelValidator()
        {
            var lengthMessage = Messages.FacilityIdSizeErrorMessage;
            var notEmptyMessage = Messages.FacilityIsRequiredErrorMessage;

            // This will check if the field is empty first and then check for size
            RuleFor(x => x.Data).Cascade(CascadeMode.StopOnFirstFailure)
                .NotEmpty().WithMessage(notEmptyMessage)
                .Length(0, 20).WithMessage(lengthMessage)
                .Must(validate_facility_input).WithMessage(Messages.ExternalFacilityCantBe_VBECS);
        }

        /// <summary>
        /// Validates the facility input.
        /// </summary>
        /// <param name="facility">The FacilityId.</param>
        /// <returns>
        /// False if the facility is equal to VBECS.  Otherwise true.
        /// </returns>
        private static bool validate_facility_input(string facility)
        {
            // A null input passes this check, but NotEmpty runs first and stops the chain.
            return !string.Equals(facility, "vbecs", System.StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
