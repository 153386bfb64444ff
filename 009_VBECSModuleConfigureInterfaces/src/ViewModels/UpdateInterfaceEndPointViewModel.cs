using renrelio.vbecs.Control.Controls.ConnectivityStatus;
using System;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Interfaces;

namespace VBECS.Module.ConfigureInterfaces.ViewModels
{
    /// <summary>
    /// ViewModel for updating the Host and/or Port configuration for an Interface.
    /// </summary>
    /// <seealso cref="VBECS.ClientDomain.ViewModels.UpdateEndPointViewModel" />
    public class UpdateInterfaceEndPointViewModel : UpdateEndPointViewModel
    {
        private readonly IServiceAdapter<IInterfacesService> _interfacesService;
        private ConnectivityTestStatus? _testStatus = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateInterfaceEndPointViewModel"/> class.
        /// </summary>
        /// <param name="portNumber">The port number.</param>
        /// <param name="title">The title.</param>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="actionCommand">The action command.</param>
        /// <param name="interfacesService">The interfaces service.</param>
        /// <param name="appSettingsPresenter">The application settings presenter.</param>
        public UpdateInterfaceEndPointViewModel(int portNumber, string title, string actionName, Func<VbecsEndPointDto, bool> actionCommand, IServiceAdapter<IInterfacesService> interfacesService, IAppSettingsPresenter appSettingsPresenter)
            : base(portNumber, title, actionName, actionCommand, appSettingsPresenter)
        {
            _interfacesService = interfacesService;
            // The connection is tested as soon as the dialog opens, so the status shows before any
            // edit.
            test_connection();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateInterfaceEndPointViewModel"/> class.
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <param name="title">The title.</param>
        /// <param name="actionName">Name of the action.</param>
        /// <param name="actionCommand">The action command.</param>
        /// <param name="interfacesService">The interfaces service.</param>
        /// <param name="appSettingsPresenter">The application settings presenter.</param>
        public UpdateInterfaceEndPointViewModel(VbecsEndPointDto endPoint, string title, string actionName, Func<VbecsEndPointDto, bool> actionCommand, IServiceAdapter<IInterfacesService> interfacesService, IAppSettingsPresenter appSettingsPresenter)
            : base(endPoint, title, actionName, actionCommand, appSettingsPresenter)
        {
            _interfacesService = interfacesService;
            test_connection();
        }

        /// <summary>
        /// Notifies the system a property has been changed
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only the transition into a dirty state clears the result. Returning to clean leaves
            // the last status shown.
            if (propertyName == nameof(IsDirty) && IsDirty)
            {
                TestStatus = ConnectivityTestStatus.Unknown;
            }
        }

        /// <summary>
        /// Called when the action command is executed
        /// </summary>
        /// <param name="success">if set to <c>true</c> [success].</param>
        protected override void on_action_command_executed(bool success)
        {
            // A successful save counts as a passing test, so no separate probe is run after an
            // update.
            TestStatus = success ? ConnectivityTestStatus.Success : ConnectivityTestStatus.Failed;
        }

        /// <summary>
        /// Tests the connection of the setting in the view model.  Result returned to TestStatus
        /// </summary>
        protected async void test_connection()
        {
            // The Testing guard stops a second probe from starting while one is in flight. A null
            // service, which design-time construction can pass, leaves TestStatus at null.
            if (_interfacesService == null || TestStatus == ConnectivityTestStatus.Testing) return;

            TestStatus = ConnectivityTestStatus.Testing;
            // Probes the endpoint as currently edited, not the saved one, so the result reflects
            // what the user typed.
            var result = await _interfacesService.ExecuteAsync(s => s.TestEndPointConnection(EndPointModel), false);
            // Dropped when an edit or a save changed the status while the probe ran, so a result
            // for the old values does not replace it.
            if (TestStatus == ConnectivityTestStatus.Testing)
                TestStatus = result.Result.Value ? ConnectivityTestStatus.Success : ConnectivityTestStatus.Failed;
        }

        /// <summary>
        /// Gets the test connection status.
        /// </summary>
        public ConnectivityTestStatus? TestStatus
        {
            get
            {
                return _testStatus;
            }
            set
            {
                SetProperty(ref _testStatus, value);
            }
        }
    }
}
