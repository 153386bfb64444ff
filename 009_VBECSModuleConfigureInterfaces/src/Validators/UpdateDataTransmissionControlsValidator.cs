using FluentValidation;
using VBECS.Module.ConfigureInterfaces.Resources;
using VBECS.Module.ConfigureInterfaces.ViewModels;

namespace VBECS.Module.ConfigureInterfaces.Validators
{
    /// <summary>
    /// fluentvalidation used by the UpdateDataTransmissionControls.
    /// </summary>
    /// <seealso cref="FluentValidation.AbstractValidator{VBECS.Module.ConfigureInterfaces.ViewModels.UpdateDataTransmissionControls}" />
    internal class UpdateDataTransmissionControlsValidator : AbstractValidator<UpdateDataTransmissionControls>
    {
        public UpdateDataTransmissionControlsValidator()
        {
            var ackTimeoutMessage = Messages.AckTimeoutErrorMessage;
            var retransmitMessage = Messages.RetransmitAttempsErrorMessage;

            // This will check if the AckTimeout is empty or not valid
            RuleFor(x => x.AckTimeout)
                .Cascade(CascadeMode.StopOnFirstFailure)
                .NotEmpty().WithMessage(ackTimeoutMessage)
                .InclusiveBetween(1, 999).WithMessage(ackTimeoutMessage);

            // This will check if the RetransmitAttempts is empty or not valid
            RuleFor(x => x.RetransmitAttempts)
                .Cascade(CascadeMode.StopOnFirstFailure)
                .NotEmpty().WithMessage(retransmitMessage)
                .InclusiveBetween(1, 99).WithMessage(retransmitMessage);
        }
    }
}
