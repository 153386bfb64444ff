/*
 * Holds an editable host and port plus the last saved end point, and marks itself dirty whenever
 * either field differs from the saved one. Both fields are checked by a nested validator through
 * the base class. The action is skipped while blocked or invalid. Otherwise it snapshots
 * EndPointModel and runs the callback with run_action. On success the snapshot becomes the saved
 * end point, and subclasses then hear of the result through on_action_command_executed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using FluentValidation;
using Prism.Commands;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Contract.Interfaces;
using VBECS.Shared.Contracts;

namespace VBECS.ClientDomain.ViewModels
{
    /// <summary>
    /// Edits a host and port; the action sends the edited end point through the caller's callback
    /// off the UI thread, and only a successful send makes it the saved end point.
    /// </summary>
    public abstract class UpdateEndPointViewModel : ValidatableControlViewModel
    {
        private readonly Func<VbecsEndPointDto, bool> _actionCommand;
        private VbecsEndPointDto _saved;
        private string _address;
        private int _portNumber;

        /// <summary>
        /// When only a port is given, the starting point is localhost, typed as a host name.
        /// </summary>
        protected UpdateEndPointViewModel(int portNumber, string title, string actionName, Func<VbecsEndPointDto, bool> actionCommand, IAppSettingsPresenter appSettingsPresenter)
            : this(new VbecsEndPointDto(portNumber, "localhost", VbecsEndPointAddressTypeEnum.HostName), title, actionName, actionCommand, appSettingsPresenter)
        {
        }

        protected UpdateEndPointViewModel(VbecsEndPointDto endPoint, string title, string actionName, Func<VbecsEndPointDto, bool> actionCommand, IAppSettingsPresenter appSettingsPresenter)
            : base(new EndPointValidator(), appSettingsPresenter)
        {
            _actionCommand = actionCommand;
            _saved = endPoint;
            _address = endPoint.Address;
            _portNumber = endPoint.PortNumber;
            Title = title;
            ActionName = actionName;
            ActionCommand = new DelegateCommand(on_action_command);
        }

        public string Address
        {
            get => _address;
            set
            {
                // Raising the change makes the base class re-validate before IsDirty is
                // recomputed.
                SetProperty(ref _address, value);
                IsDirty = is_dirty();
            }
        }

        public int PortNumber
        {
            get => _portNumber;
            set
            {
                SetProperty(ref _portNumber, value);
                IsDirty = is_dirty();
            }
        }

        /// <summary>The end point as currently edited.</summary>
        public VbecsEndPointDto EndPointModel => new VbecsEndPointDto(PortNumber, Address,
            !IPAddress.TryParse(Address ?? string.Empty, out var ip) ? VbecsEndPointAddressTypeEnum.HostName
            : ip.AddressFamily == AddressFamily.InterNetworkV6 ? VbecsEndPointAddressTypeEnum.IPV6 : VbecsEndPointAddressTypeEnum.IPV4);

        public string Title { get; }

        public string ActionName { get; }

        public DelegateCommand ActionCommand { get; }

        public override void Reset()
        {
            Address = _saved.Address;
            PortNumber = _saved.PortNumber;
        }

        /// <summary>Runs on the worker thread after the callback, with its result.</summary>
        protected virtual void on_action_command_executed(bool success)
        {
        }

        /// <summary>
        /// Address is compared ordinally and case-sensitively, so changing only the letter case
        /// counts as a change.
        /// </summary>
        private bool is_dirty() => PortNumber != _saved.PortNumber || !string.Equals(Address, _saved.Address);

        private void on_action_command()
        {
            // HasErrors comes from the last validation, which ran on the most recent property
            // change.
            if (IsBlocked || HasErrors) return;

            // EndPointModel is built once here. An address that IPAddress.TryParse reads as IPv6
            // is typed IPV6, any other parsed address IPV4, and anything else, such as localhost,
            // a host name. TryParse also accepts short numeric forms such as 5, which therefore
            // become IPV4.
            var model = EndPointModel;
            run_action(() => _actionCommand(model), success =>
            {
                if (success)
                {
                    // The saved end point is replaced as a whole, so Reset returns to what was
                    // last sent successfully.
                    _saved = model;
                    IsDirty = is_dirty();
                }
                // This runs for success and failure alike, after the saved end point and IsDirty
                // have been updated.
                on_action_command_executed(success);
            });
        }

        private class EndPointValidator : AbstractValidator<UpdateEndPointViewModel>
        {
            public EndPointValidator()
            {
                // NotEmpty rejects a null, empty or whitespace-only host.
                RuleFor(x => x.Address).NotEmpty().WithMessage("A host is required.");
                // IPEndPoint.MaxPort is 65535, matching the message, so port 0 is rejected.
                RuleFor(x => x.PortNumber).InclusiveBetween(1, IPEndPoint.MaxPort).WithMessage("The port number must be between 1 and 65535.");
            }
        }
    }
}
