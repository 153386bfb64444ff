using FluentValidation;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Contract.Interfaces;
using VBECS.Module.ConfigureInterfaces.Validators;

namespace VBECS.Module.ConfigureInterfaces.ViewModels
{
    /// <summary>
    /// ViewModel for updating the AckTimeout and RetransmitAttempts properties of a DataTransmissionControls instance
    /// </summary>
    /// <seealso cref="VBECS.ClientDomain.ViewModels.ValidatableControlViewModel" />
    public class UpdateDataTransmissionControls : ValidatableControlViewModel
    {
        private DataTransmissionControls _dataModel;
        private readonly Func<DataTransmissionControls, bool> _actionCommandExt;

        private int _ackTimeout;
        private int _retransmitAttempts;
        private string _title;
        private string _actionName;

        /// <summary>
        /// Gets the action command used to update the DataTransmissionControls instance
        /// </summary>
        /// <value>The action command.</value>
        public DelegateCommand ActionCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDataTransmissionControls"/> class.
        /// </summary>
        /// <param name="dataModel">The data model used to seed the ViewModel.</param>
        /// <param name="title">The title.</param>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="actionCommand">The command called when the ActionCommand is invoked by the View.</param>
        /// <param name="appSettingsPresenter">The application settings presenter.</param>
        public UpdateDataTransmissionControls(DataTransmissionControls dataModel, string title, string actionName, Func<DataTransmissionControls, bool> actionCommand, IAppSettingsPresenter appSettingsPresenter) : base(new UpdateDataTransmissionControlsValidator(), appSettingsPresenter)
        {
            _actionCommandExt = actionCommand;
            ActionCommand = new DelegateCommand(on_action_command);

            _dataModel = dataModel;
            // _dataModel must be assigned before these setters, because OnPropertyChanged reads it
            // to compute IsDirty.
            AckTimeout = _dataModel.AckTimeout;
            RetransmitAttempts = _dataModel.RetransmitAttempts;
            Title = title;
            ActionName = actionName;
        }

        /// <summary>
        /// Called when the action command is invoked by the View.
        /// </summary>
        private void on_action_command()
        {
            // IsBusy is raised before the background task so the view can block a second submit
            // while the save runs.
            IsBusy = true;
            Task.Run(() =>
            {
                // A fresh model is built from the edited values, so _dataModel keeps the last
                // saved values until the callback reports success.
                var model = new DataTransmissionControls(AckTimeout, RetransmitAttempts);
                var success = _actionCommandExt(model);
                if (success)
                {
                    // Only on success do the submitted values become the baseline for IsDirty and
                    // Reset. A failed save keeps the old baseline and the edits.
                    _dataModel = model;
                    IsDirty = false;
                }

                // IsBusy is set on a pool thread, so binding updates rely on WPF marshalling
                // scalar property changes.
                IsBusy = false;
            });
        }

        /// <summary>
        /// Notifies the system a property has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property, defaults to calling property name in most cases.</param>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // IsBusy changes skip the dirty recompute. Every other property change, including
            // Title and IsDirty itself, recomputes it against the saved model.
            if (propertyName == nameof(IsBusy))
            {
                return;
            }

            // Dirty means differing from the last saved values. For example, with a saved 15/20,
            // typing 15 back clears it.
            IsDirty = (AckTimeout != _dataModel.AckTimeout || RetransmitAttempts != _dataModel.RetransmitAttempts);
        }

        /// <summary>
        /// Gets or sets the acknowledgement timeout.
        /// </summary>
        public int AckTimeout
        {
            get { return _ackTimeout; }
            set { SetProperty(ref _ackTimeout, value); }
        }

        /// <summary>
        /// Gets or sets the retransmit attempts.
        /// </summary>
        public int RetransmitAttempts
        {
            get { return _retransmitAttempts; }
            set { SetProperty(ref _retransmitAttempts, value); }
        }

        /// <summary>
        /// Gets or sets the title to show in the View
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Gets or sets the name assigned to the ActionCommand visible to the user.
        /// </summary>
        /// <value>
        /// Name of the ActionCommand.
        /// </value>
        public string ActionName
        {
            get { return _actionName; }
            set { SetProperty(ref _actionName, value); }
        }

        /// <summary>
        /// Resets the view model to unedited condition.
        /// </summary>
        public override void Reset()
        {
            // Reset is skipped when nothing differs from the saved model.
            if (!IsDirty) return;
            AckTimeout = _dataModel.AckTimeout;
            RetransmitAttempts = _dataModel.RetransmitAttempts;
        }
    }
}
