/*
 * Backs the page that shows and edits one external interface or one local service. Navigation
 * supplies an id, an external flag and a caption. The view model loads the matching record
 * asynchronously through the interfaces service adapter, then rebuilds InnerViewModels on the UI
 * dispatcher, with one editable row for each setting the record carries. Each row's action closure
 * sends one change command and reports success with a toast; for interfaces it also re-reads the
 * record, so the next command carries its current version. On leaving, the enabled state, the id
 * and any endpoint applied during the visit are passed out as navigation parameters, and the two
 * smaller classes are row types used here.
 */
using FluentValidation;
using Microsoft.Practices.ObjectBuilder2;
using Prism.Events;
using Prism.Logging;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using renrelio.vbecs.Control.Controls.ConnectivityStatus;
using renrelio.vbecs.Control.DialogService;
using VBECS.ClientDomain;
using VBECS.ClientDomain.Interfaces;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Interfaces;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Module.ConfigureInterfaces.Validators;

namespace VBECS.Module.ConfigureInterfaces.ViewModels
{
    /// <summary>
    /// IsRefreshing is true from the start of a load until the rows are rebuilt or the load fails.
    /// Refresh re-runs the same load for the current Id.
    /// </summary>
    public class InterfaceViewModel : CommandsEnabledBase, IRefresh
    {
        private readonly IServiceAdapter<IInterfacesService> _interfacesService;
        private readonly IAppSettingsPresenter _appSettingsPresenter;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// Last loaded record, either an InterfaceAdminDto for external interfaces or a
        /// ServiceAdminDto for services. refresh_view_models branches on which one it holds and
        /// rejects anything else.
        /// </summary>
        private DtoBase _model;
        /// <summary>
        /// Endpoint applied during the current visit, reported as NewEndPoint in OnNavigatedFrom.
        /// It stays null when no endpoint or port change has succeeded since navigation.
        /// </summary>
        private VbecsEndPointDto _newEndPoint;
        private string _name;
        private bool _isExternal;
        private bool _isOptional;
        private bool _isEnabled;
        private bool _isRefreshing;

        /// <summary>
        /// Set only from the id navigation parameter. Refresh reloads by it, and it is sent back as
        /// VisitedId.
        /// </summary>
        public Guid Id { get; private set; }
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public bool IsExternal
        {
            get => _isExternal;
            set => SetProperty(ref _isExternal, value);
        }
        public bool IsOptional
        {
            get => _isOptional;
            set => SetProperty(ref _isOptional, value);
        }
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// Only stores the dependencies; nothing is loaded until navigation.
        /// </summary>
        public InterfaceViewModel(WindowClosingCompositeCommand closingCommand, IServiceAdapter<IInterfacesService> interfacesService, ILoggerFacade logger,
            IEventAggregator eventAggregator, IToastMessagePresenter toastMessagePresenter, IAppSettingsPresenter appSettingsPresenter)
            : base(closingCommand, eventAggregator, toastMessagePresenter)
        {
            _interfacesService = interfacesService;
            _appSettingsPresenter = appSettingsPresenter;
            _logger = logger;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Rows of any previously shown record are dropped before the load starts, so none of
            // them remain while IsRefreshing is true.
            InnerViewModels = new ObservableCollection<IUpdateControlViewModel>();
            _newEndPoint = null;
            // The parameters must be present with these types: a missing id or external entry
            // makes the unboxing cast throw before any load begins.
            Id = (Guid)navigationContext.Parameters["id"];
            IsExternal = (bool)navigationContext.Parameters["external"];
            Name = navigationContext.Parameters["caption"].ToString();

            IsRefreshing = true;
            // The catch only sees exceptions raised while starting the load; failures inside the
            // asynchronous load are handled by the continuations in do_refresh_model.
            try
            {
                do_refresh_model(Id, IsExternal);
            }
            catch (Exception ex)
            {
                _logger.Log($"InterfaceViewModel->OnNavigatedTo: {ex.Message}", Category.Exception, Priority.High);
                IsRefreshing = false;
                throw;
            }
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke and rebuilds all rows from _model. It
        /// also overwrites Name, IsExternal, IsOptional and IsEnabled with the record's values, so
        /// the navigation caption is replaced by DisplayName.
        /// </summary>
        private void refresh_view_models()
        {
            InnerViewModels = new ObservableCollection<IUpdateControlViewModel>();
            if (_model is InterfaceAdminDto)
            {
                IsExternal = true;
                // Every closure in this branch captures this local. Because C# closures share the
                // variable, a saved_model reassignment in one row's command is seen by all the
                // others, so each later command sends the latest Version.
                InterfaceAdminDto model = (InterfaceAdminDto)_model;
                Name = model.DisplayName;
                IsOptional = !model.IsRequired;
                IsEnabled = model.IsActive;

                // Only interfaces that are not required get the activate switch. For example,
                // IsRequired false gives IsOptional true and one switch row, while a required
                // interface shows no switch.
                if (IsOptional)
                {
                    InnerViewModels.Add(new UpdateSwitchFieldViewModel(data: IsEnabled,
                         title: "Activate/Deactivate Interface",
                         actionNameResolver: b => b ? "Activate Interface" : "Deactivate Interface",
                         actionCommand: vm =>
                         {
                             // Success is read from Response.HasException alone. On failure the
                             // command returns false and neither IsEnabled nor model changes.
                             bool hasException = _interfacesService.Execute((s) =>
                                 s.Handle(new ChangeInterfaceActiveStatusCommand(model.Id, model.Version, vm.Data))
                             , false).Response.HasException;
                             if (!hasException)
                             {
                                 // IsEnabled follows the switch only after the service has
                                 // accepted the change.
                                 IsEnabled = vm.Data;
                                 model = saved_model(model);
                                 string act = vm.Data ? "Activated" : "Deactivated";
                                 EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                                     toastMessage: new SuccessToastMessage(Guid.NewGuid(), "Command", string.Format(Resources.Messages.InterfaceActiveStatusChanged, act), 5000)));
                             }

                             // The returned bool tells the switch row whether the change took
                             // effect.
                             return !hasException;
                         },
                        confirmChange: vm =>
                        {
                            // Refuses the toggle while any row, this one included, reports IsBusy.
                            if (InnerViewModels.Any(x => x.IsBusy))
                            {
                                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                                    toastMessage: new InformToastMessage(Guid.NewGuid(), "Information", renrelio.vbecs.UI.Resources.Resources.Messages.PendingOperationsWarning, 5000)));
                                return false;
                            }
                            // When other rows hold unsaved edits, the user chooses. OK resets
                            // those rows and lets the toggle proceed; Cancel, the default button,
                            // keeps everything and refuses.
                            if (InnerViewModels.Any(x => !ReferenceEquals(x, vm) && x.IsDirty))
                            {
                                var decision = DialogService.Instance.ShowMessageBox(
                                    renrelio.vbecs.UI.Resources.Resources.Messages.UncompletedOperationsWarning,
                                    "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
                                if (decision == MessageBoxResult.OK)
                                {
                                    InnerViewModels.ForEach(x => { if (!ReferenceEquals(x, vm)) { x.Reset(); } });
                                    return true;
                                }
                                return false;
                            }

                            return true;
                        }, appSettingsPresenter: _appSettingsPresenter));
                }

                // One connection row is shown when either endpoint exists. The VistALink endpoint
                // is used when both are present, and either way the change goes through
                // ChangeInterfaceEndPointCommand.
                if (model.ExternalVistALinkAttributes?.EndPoint != null
                    || model.ExternalHl7Attributes?.EndPoint != null)
                {
                    InnerViewModels.Add(new UpdateInterfaceEndPointViewModel(endPoint: model.ExternalVistALinkAttributes?.EndPoint ?? model.ExternalHl7Attributes?.EndPoint,
                        title: "External Connection",
                        actionName: "Test and Change External Connection",
                        actionCommand: dto =>
                        {
                            bool hasException = _interfacesService.Execute((s) =>
                                s.Handle(new ChangeInterfaceEndPointCommand(model.Id,
                                                                            model.Version,
                                                                            dto))
                            , false).Response.HasException;
                            if (!hasException)
                            {
                                // Recorded only after the service accepts the endpoint, so
                                // OnNavigatedFrom reports it.
                                _newEndPoint = dto;
                                model = saved_model(model);
                                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                                    toastMessage: new SuccessToastMessage(Guid.NewGuid(), "Command", Resources.Messages.ExternalConnectionSuccessfullyAssigned, 5000)));
                                // BeginInvoke queues the dialog instead of showing it inside the
                                // command. By the time it runs, model already holds the record
                                // returned by saved_model.
                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    // The closure reads the interface's model, so an HL7-only
                                    // interface always returns here.
                                    if (model.ExternalVistALinkAttributes?.EndPoint == null)
                                    {
                                        return;
                                    }
                                    if (DialogService.Instance.ShowMessageBox(
                                    Resources.Messages.YouSelectedDifferentVistAAccount + Environment.NewLine + Environment.NewLine + Resources.Messages.AfterClickingOKTheApplicationWillBeClosed,
                                    "Warning", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK) == MessageBoxResult.OK)
                                    {
                                        // MainWindow can be null, and then nothing is closed.
                                        Application.Current.MainWindow?.Close();
                                    }
                                }));
                            }
                            return !hasException;
                        },
                        interfacesService: _interfacesService, appSettingsPresenter: _appSettingsPresenter));
                }

                // The broker row appears only when VistALink attributes carry a broker endpoint.
                // An HL7-only interface has no VistALink attributes and skips it.
                if (model.ExternalVistALinkAttributes?.BrokerEndPoint != null)
                {
                    InnerViewModels.Add(new UpdateInterfaceEndPointViewModel(endPoint: model.ExternalVistALinkAttributes.BrokerEndPoint,
                        title: "Broker Connection",
                        actionName: "Test and Change Broker Connection",
                        actionCommand: dto =>
                        {
                            bool hasException = _interfacesService.Execute((s) =>
                                s.Handle(new ChangeVistaBrokerEndPointCommand(model.Id,
                                                                              model.Version,
                                                                              dto))
                            , false).Response.HasException;
                            if (!hasException)
                            {
                                model = saved_model(model);
                                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                                    toastMessage: new SuccessToastMessage(Guid.NewGuid(), "Command", Resources.Messages.BrokerConnectionSuccessfullyAssigned, 5000)));
                            }
                            return !hasException;
                        },
                        interfacesService: _interfacesService, appSettingsPresenter: _appSettingsPresenter));
                }

                // The facility row appears only for HL7 attributes that carry a facility. vm.Data
                // is both the new facility sent in the command and the value formatted into the
                // toast.
                if (model.ExternalHl7Attributes?.Facility != null)
                {
                    InnerViewModels.Add(new UpdateFacilityViewModel(data: model.ExternalHl7Attributes.Facility,
                        title: "External Facility",
                        actionName: "Assign new facility",
                        actionCommand: vm =>
                        {
                            bool hasException = _interfacesService.Execute((s) =>
                                s.Handle(new ChangeInterfacesExternalFacilityCommand(model.Id,
                                                                            model.Version,
                                                                            vm.Data))
                            , false).Response.HasException;
                            if (!hasException)
                            {
                                model = saved_model(model);
                                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                                    toastMessage: new SuccessToastMessage(Guid.NewGuid(), "Command", string.Format(Resources.Messages.InterfaceFacilitySuccessfullyChanged, vm.Data), 5000)));
                            }
                            return !hasException;
                        },
                        confirmChange: null,
                        appSettingsPresenter: _appSettingsPresenter));
                }
            }
            else if (_model is ServiceAdminDto)
            {
                // A service is always shown as required and enabled, so no switch row is built and
                // IsEnabled is passed out as true on leaving.
                IsExternal = false;
                ServiceAdminDto model = (ServiceAdminDto)_model;
                Name = model.DisplayName;
                IsOptional = false;
                IsEnabled = true;

                // The port row is always present for a service and is built from the port number
                // alone.
                InnerViewModels.Add(new UpdateServiceEndPointViewModel(portNumber: model.PortNumber,
                    title: "Local Connection",
                    actionName: "Assign new port number",
                    actionCommand: dto =>
                    {
                        bool hasException = _interfacesService.Execute((s) =>
                    s.Handle(new ChangeServicePortNumberCommand(model.Id,
                                                                new byte[0],
                                                                dto.PortNumber))
                        , false).Response.HasException;
                        if (!hasException)
                        {
                            // Recorded as soon as the port change succeeds and before the restart,
                            // so NewEndPoint is reported even if the restart then fails.
                            _newEndPoint = dto;

                            // The restart result only picks which toast appears. The row still
                            // reports success, because the port change itself was accepted.
                            bool restarted = _interfacesService.Execute((s) =>
                                s.RestartService(model.Id), false).Result.Value;

                            if (restarted)
                            {
                                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                                    toastMessage: new SuccessToastMessage(Guid.NewGuid(), "Command", Resources.Messages.ServicePortNumberSuccessfullyChanged, 5000)));
                            }
                            else
                            {
                                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                                    toastMessage: new InformToastMessage(
                                        id: Guid.NewGuid(),
                                        title: "Information",
                                        message: string.Format(Resources.Messages.ServiceFailedToRestart, model.WindowsServiceName),
                                        timeout: 5000)));
                            }
                        }
                        return !hasException;
                    },
                     interfacesService: _interfacesService, appSettingsPresenter: _appSettingsPresenter));

                // The e-mail row appears only when the service has an alerts address.
                if (model.AlertsEmail != null)
                {
                    InnerViewModels.Add(new UpdateEmailViewModel(data: model.AlertsEmail,
                        title: "E-mail Alerts",
                        actionName: "Assign new E-mail for alerts",
                        actionCommand: vm =>
                        {
                            bool hasException = _interfacesService.Execute((s) =>
                                s.Handle(new ChangeServiceAlertsEmailCommand(model.Id,
                                                                            new byte[0],
                                                                            vm.Data))
                            , false).Response.HasException;
                            if (!hasException)
                            {
                                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                                    toastMessage: new SuccessToastMessage(Guid.NewGuid(), "Command", Resources.Messages.ServiceEmailAlertsSuccessfullyChanged, 5000)));
                            }
                            return !hasException;
                        },
                        confirmChange: null,
                        appSettingsPresenter: _appSettingsPresenter));
                }

                // The DTC row appears only when the service has transmission controls. Its command
                // sends AckTimeout and RetransmitAttempts together.
                if (model.DataTransmissionControls != null)
                {
                    InnerViewModels.Add(new UpdateDataTransmissionControls(dataModel: model.DataTransmissionControls,
                        title: "Data Transmission Controls (DTC)",
                        actionName: "Assign new DTC",
                        actionCommand: vm =>
                        {
                            bool hasException = _interfacesService.Execute((s) =>
                                s.Handle(new ChangeServiceDTCCommand(model.Id,
                                                                           new byte[0],
                                                                           vm.AckTimeout,
                                                                           vm.RetransmitAttempts))
                            , false).Response.HasException;
                            if (!hasException)
                            {
                                EventAggregator.GetEvent<AddToastMessageEvent>().Publish(new AddToastMessageEventPayload(
                                    toastMessage: new SuccessToastMessage(Guid.NewGuid(), "Command", Resources.Messages.DataTransmissionControlsDTCSuccessfullyChanged, 5000)));
                            }
                            return !hasException;
                        },
                        appSettingsPresenter: _appSettingsPresenter));
                }

            }
            else
            {
                // Also reached when _model is null, which leaves the type name empty in the
                // message. Thrown inside Dispatcher.Invoke, it faults the load continuation, and
                // the OnlyOnFaulted step then clears IsRefreshing.
                throw new ArgumentException($"Not supported interface type: {_model?.GetType()})");
            }

            // Reached only after every row for the record has been built.
            IsRefreshing = false;
        }

        /// <summary>
        /// The interface as the last save left it, so the page's next change sends its new version.
        /// </summary>
        private InterfaceAdminDto saved_model(InterfaceAdminDto model)
        {
            // Re-reads the interface by Id and takes the first match. If the read returns no list
            // or an empty one, the passed model comes back, so the next command sends the same
            // version it used before.
            return _interfacesService.Execute(s => s.GetInterfaces(new InterfaceRequestDto(model.Id)), false).Result?.FirstOrDefault() ?? model;
        }

        /// <summary>
        /// Starts the load and returns at once; the continuation runs when the service call
        /// completes. A response with HasException leaves _model and the rows untouched and only
        /// clears IsRefreshing. Any exception in the continuation faults it, and only then does the
        /// second continuation clear IsRefreshing.
        /// </summary>
        private void do_refresh_model(Guid id, bool isExternal)
        {
            if (isExternal)
            {
                _interfacesService.ExecuteAsync(s =>
                    s.GetInterfaces(
                        new InterfaceRequestDto(id))
                , false).ContinueWith(t =>
                {
                    if (t.Result.Response.HasException)
                    {
                        IsRefreshing = false;
                        return;
                    }

                    // First expects the request by id to return at least one record. An empty list
                    // throws and takes the faulted path.
                    _model = t.Result.Result.First();

                    // Invoke runs the rebuild on the dispatcher thread and blocks until it
                    // finishes, so an exception thrown there faults this continuation.
                    Application.Current.Dispatcher.Invoke(refresh_view_models);
                }).ContinueWith(t => { IsRefreshing = false; }, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                _interfacesService.ExecuteAsync(s =>
                    s.GetServices(
                        new ServiceRequestDto(id))
                , false).ContinueWith(t =>
                {
                    if (t.Result.Response.HasException)
                    {
                        IsRefreshing = false;
                        return;
                    }

                    _model = t.Result.Result.First();
                    // Same handoff as the interface branch; a ServiceAdminDto takes the service
                    // branch of the rebuild.
                    Application.Current.Dispatcher.Invoke(refresh_view_models);
                }).ContinueWith(t => { IsRefreshing = false; }, TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The base call runs first, then three entries are added for the page being navigated
            // to.
            base.OnNavigatedFrom(navigationContext);
            navigationContext.Parameters.Add("IsEnabled", IsEnabled);
            navigationContext.Parameters.Add("VisitedId", Id);
            navigationContext.Parameters.Add("NewEndPoint", _newEndPoint);
        }

        public void Refresh()
        {
            // When the base class's can_leave_page check fails, nothing reloads and IsRefreshing
            // keeps its value.
            if (can_leave_page())
            {
                IsRefreshing = true;
                try
                {
                    // Uses IsExternal, set from the "external" parameter on navigation and again
                    // by each successful load.
                    do_refresh_model(Id, IsExternal);
                }
                catch (Exception ex)
                {
                    _logger.Log($"InterfaceViewModel->Refresh: {ex.Message}", Category.Exception, Priority.High);
                    IsRefreshing = false;
                    throw;
                }
            }
        }

        public bool CanRefresh()
        {
            // Always true; the guard against leaving the page is applied inside Refresh itself.
            return true;
        }
    }

    /// <summary>
    /// Text row whose value is checked by UpdateEmailViewModelValidator. The two constructors
    /// differ only in taking a fixed action name or a resolver that derives it from the text.
    /// </summary>
    public class UpdateEmailViewModel : ValidatableTextFieldViewModel
    {
        public UpdateEmailViewModel(string data, string title, string actionName,
                                    Func<ValidatableFieldViewModel<string>, bool> actionCommand,
                                    Func<ValidatableFieldViewModel<string>, bool> confirmChange,
                                    IAppSettingsPresenter appSettingsPresenter) : base(data,
                                        title, actionName, actionCommand, confirmChange, appSettingsPresenter, new UpdateEmailViewModelValidator())
        { }
        public UpdateEmailViewModel(string data, string title, Func<string, string> actionNameResolver,
                                    Func<ValidatableFieldViewModel<string>, bool> actionCommand,
                                    Func<ValidatableFieldViewModel<string>, bool> confirmChange,
                                    IAppSettingsPresenter appSettingsPresenter) : base(data,
                                        title, actionNameResolver, actionCommand, confirmChange, appSettingsPresenter, new UpdateEmailViewModelValidator())
        { }
    }

    /// <summary>
    /// Endpoint row for local services. Both constructors pass their arguments to the base
    /// unchanged; only the step after a command differs.
    /// </summary>
    public class UpdateServiceEndPointViewModel : UpdateInterfaceEndPointViewModel
    {
        public UpdateServiceEndPointViewModel(int portNumber, string title, string actionName,
                                              Func<VbecsEndPointDto, bool> actionCommand,
                                              IServiceAdapter<IInterfacesService> interfacesService,
                                              IAppSettingsPresenter appSettingsPresenter) : base(portNumber,
                                                  title, actionName, actionCommand, interfacesService, appSettingsPresenter)
        { }

        public UpdateServiceEndPointViewModel(VbecsEndPointDto endPoint, string title, string actionName,
                                        Func<VbecsEndPointDto, bool> actionCommand,
                                        IServiceAdapter<IInterfacesService> interfacesService,
                                        IAppSettingsPresenter appSettingsPresenter) : base(endPoint,
                                            title, actionName, actionCommand, interfacesService, appSettingsPresenter)
        { }

        /// <summary>
        /// Receives the actionCommand result. False marks the connection test as failed without
        /// testing, and true runs test_connection.
        /// </summary>
        protected override void on_action_command_executed(bool success)
        {
            if (!success)
            {
                TestStatus = ConnectivityTestStatus.Failed;
                return;
            }
            test_connection();
        }
    }
}
