/*
 * Drives the interface configuration page for external interfaces and for services against the
 * shared database. Open navigates the page, loads the interface or service through the adapter,
 * and feeds it to the page's private _model and refresh_view_models by reflection. Each test then
 * edits one inner field view model and saves it through Fields.Save. It checks the stored row, the
 * field's state, and the toasts collected from the event aggregator. Tests that expect a save to
 * succeed restore the stored value in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Prism.Events;
using Prism.Regions;
using renrelio.vbecs.Common;
using renrelio.vbecs.Control.Controls.ConnectivityStatus;
using Unity;
using VBECS.AdminShell;
using VBECS.ClientDomain.ViewModels;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Contract.Events;
using VBECS.Contract.Models.ToastMessage;
using VBECS.Module.ConfigureInterfaces.ViewModels;
using VBECS.Shared.Contracts;
using Xunit;

namespace VBECS.Tests.Interfaces
{
    // The interface page as the shell joins it, with the fields and actions its refresh_view_models builds.
    [Collection("Interfaces")]
    public class InterfacePageTests
    {
        /// <summary>
        /// Ids of the rows the tests open: VistALink and Cprs are opened as external interfaces,
        /// while VistALinkServer, Hl7Server and ConfigurationService are opened as services.
        /// </summary>
        internal static readonly Guid VistALink = Guid.Parse("1c0e5a10-0000-4000-8000-000000000001"), Cprs = Guid.Parse("1c0e5a10-0000-4000-8000-000000000002"),
            Ai = Guid.Parse("1c0e5a10-0000-4000-8000-000000000004"), VistALinkServer = Guid.Parse("5e7c1ce0-0000-4000-8000-000000000001"),
            Hl7Server = Guid.Parse("5e7c1ce0-0000-4000-8000-000000000002"), ConfigurationService = Guid.Parse("5e7c1ce0-0000-4000-8000-000000000003");
        /// <summary>
        /// An empty array passed as the commands' second argument whenever the tests change or
        /// restore rows outside the page.
        /// </summary>
        internal static readonly byte[] NoCheck = new byte[0];
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Each test instance gets its own container, and so its own event aggregator and toast
        /// list.
        /// </summary>
        private readonly IUnityContainer _container = Composition.Compose(Db.Settings);
        private readonly List<IToastMessage> _toasts = new List<IToastMessage>();

        /// <summary>
        /// Collects every toast the page publishes, so tests can count successes or inspect the
        /// last error.
        /// </summary>
        public InterfacePageTests() => _container.Resolve<IEventAggregator>().GetEvent<AddToastMessageEvent>().Subscribe(p => _toasts.Add(p.ToastMessage));

        private IServiceAdapter<IInterfacesService> Adapter => _container.Resolve<IServiceAdapter<IInterfacesService>>();

        private InterfaceAdminDto Interface(Guid id) => Adapter.Execute(s => s.GetInterfaces(new InterfaceRequestDto(id))).Result.Single();

        private ServiceAdminDto Service(Guid id) => Adapter.Execute(s => s.GetServices(new ServiceRequestDto(id))).Result.Single();

        /// <summary>
        /// Runs a command and discards its response, for setup and cleanup.
        /// </summary>
        private void Run(Func<IInterfacesService, DtoUnassigned> command) => Adapter.Execute(command);

        // Navigates the page to an interface or service; the model it loads is handed to refresh_view_models,
        // as the dispatcher (WPF, not here) does.
        private InterfaceViewModel Open(Guid id, bool external, InterfaceViewModel page = null)
        {
            page = page ?? _container.Resolve<InterfaceViewModel>();
            // The external flag decides whether the page treats id as an interface or a service,
            // and the caption is left empty.
            page.OnNavigatedTo(new NavigationContext(null, null, new NavigationParameters { { "id", id }, { "external", external }, { "caption", "" } }));
            // The cast to DtoBase gives both branches of the conditional one type.
            typeof(InterfaceViewModel).GetField("_model", Private).SetValue(page, external ? Interface(id) : (DtoBase)Service(id));
            typeof(InterfaceViewModel).GetMethod("refresh_view_models", Private).Invoke(page, null);
            return page;
        }

        private static object Leave(InterfaceViewModel page)
        {
            // The parameters start empty, and OnNavigatedFrom may add NewEndPoint; the indexer
            // gives null when that key is absent.
            var context = new NavigationContext(null, null, null);
            page.OnNavigatedFrom(context);
            return context.Parameters["NewEndPoint"];
        }

        private static T Field<T>(InterfaceViewModel page) => page.InnerViewModels.OfType<T>().Single();

        private static int FreePort()
        {
            // Port 0 lets the operating system choose a free port, which is read back before the
            // listener stops so the service can bind it later.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void TwoChangesInARow_Saved_AChangeFromElsewhereRefused()
        {
            var facility = Field<UpdateFacilityViewModel>(Open(Cprs, true));
            try
            {
                facility.Data = "590";
                // Two saves in a row both succeed, shown by the stored value and by two success
                // toasts.
                Fields.Save(facility, facility.ActionCommand.Execute);
                facility.Data = "591";
                Fields.Save(facility, facility.ActionCommand.Execute);
                Assert.Equal(("591", 2), (Interface(Cprs).ExternalHl7Attributes.Facility, _toasts.OfType<SuccessToastMessage>().Count()));

                // Changing the row outside the page makes the page's next save refused, so the
                // edit stays dirty and the last toast is an error.
                Run(s => s.Handle(new ChangeInterfacesExternalFacilityCommand(Cprs, NoCheck, "592")));
                facility.Data = "593";
                Fields.Save(facility, facility.ActionCommand.Execute);
                Assert.True(facility.IsDirty);
                Assert.Contains("changed by another user", Assert.IsType<ErrorToastMessage>(_toasts.Last()).Message);
            }
            finally { Run(s => s.Handle(new ChangeInterfacesExternalFacilityCommand(Cprs, NoCheck, "589"))); }
        }

        [Fact]
        public void Facility_EmptyTooLongOrVbecs_Refused()
        {
            var vm = Field<UpdateFacilityViewModel>(Open(Cprs, true));
            // Returns the single message for Data, or null when there is none, so each assignment
            // is checked on its own.
            string error() => vm.GetErrors("Data").Cast<string>().SingleOrDefault();

            vm.Data = "";
            Assert.Equal("A Facility cannot be empty.", error());
            // Twenty-one characters are refused, and twenty are accepted below.
            vm.Data = new string('F', 21);
            Assert.Equal("The facility must be less than 20 characters.", error());
            // The reserved name is compared without regard to case, so Vbecs is refused with a
            // message quoting VBECS.
            vm.Data = "Vbecs";
            Assert.Equal("The name for external facility cannot be \"VBECS\".", error());
            vm.Data = new string('F', 20);
            Assert.False(vm.HasErrors);
        }

        [Fact]
        public void ServicePort_OfAnotherService_RefusedWithItsReason()
        {
            var port = Field<UpdateServiceEndPointViewModel>(Open(VistALinkServer, false));

            // The refusal message below names the VBECS HL7 Server as the holder of 29995, so the
            // save fails and the stored port stays 8001.
            port.PortNumber = 29995;
            Fields.Save(port, port.ActionCommand.Execute);

            // A refused save leaves the field dirty and marks its connectivity test as failed.
            Assert.Equal((true, ConnectivityTestStatus.Failed), (port.IsDirty, port.TestStatus));
            Assert.Equal("The current service cannot have the same port number as the VBECS HL7 Server", Assert.IsType<ErrorToastMessage>(Assert.Single(_toasts)).Message);
            Assert.Equal(8001, Service(VistALinkServer).PortNumber);
        }

        [Fact]
        public void ServicePort_Saved_HandedBackOnlyFromItsVisit()
        {
            var page = Open(VistALinkServer, false);
            var port = Field<UpdateServiceEndPointViewModel>(page);
            var free = FreePort();
            try
            {
                port.PortNumber = free;
                Fields.Save(port, port.ActionCommand.Execute);
                Assert.Equal(free, Service(VistALinkServer).PortNumber);
                Assert.IsType<SuccessToastMessage>(Assert.Single(_toasts));
                // Leaving the page hands back the new end point, since the port changed during
                // this visit.
                Assert.Equal(free, ((VbecsEndPointDto)Leave(page)).PortNumber);

                // Reopening the same page on another service starts a new visit, so leaving it
                // hands back nothing.
                Assert.Null(Leave(Open(Hl7Server, false, page)));
            }
            finally { Run(s => s.Handle(new ChangeServicePortNumberCommand(VistALinkServer, NoCheck, 8001))); }
        }

        [Fact]
        public void ServicePort_RestartFails_InformsButSaved()
        {
            var port = Field<UpdateServiceEndPointViewModel>(Open(ConfigurationService, false));
            var free = FreePort();
            try
            {
                port.PortNumber = free;
                Fields.Save(port, port.ActionCommand.Execute);
                Assert.Equal(free, Service(ConfigurationService).PortNumber);
                // The port is stored, and the single toast is an inform toast naming
                // VbecsConfigurationService rather than an error.
                Assert.Contains("VbecsConfigurationService", Assert.IsType<InformToastMessage>(Assert.Single(_toasts)).Message);
            }
            finally { Run(s => s.Handle(new ChangeServicePortNumberCommand(ConfigurationService, NoCheck, 8011))); }
        }

        [Fact]
        public void Hl7Server_OpensValid_EmailAndDtcSaved()
        {
            var page = Open(Hl7Server, false);
            var email = Field<UpdateEmailViewModel>(page);
            var dtc = Field<UpdateDataTransmissionControls>(page);
            // The stored values must pass every field's validation as soon as the page opens.
            Assert.DoesNotContain(page.InnerViewModels.OfType<INotifyDataErrorInfo>(), f => f.HasErrors);
            try
            {
                email.Data = "bb.team@vbecs.test";
                Fields.Save(email, email.ActionCommand.Execute);
                dtc.AckTimeout = 30;
                Fields.Save(dtc, dtc.ActionCommand.Execute);
                var saved = Service(Hl7Server);
                Assert.Equal(("bb.team@vbecs.test", 30), (saved.AlertsEmail, saved.DataTransmissionControls.AckTimeout));
            }
            finally
            {
                // Both restores run in the finally block, so each field returns to its value from
                // before this test.
                Run(s => s.Handle(new ChangeServiceAlertsEmailCommand(Hl7Server, NoCheck, "alerts.admin@vbecs.test")));
                Run(s => s.Handle(new ChangeServiceDTCCommand(Hl7Server, NoCheck, 15, 20)));
            }
        }

        [Fact]
        public void Dtc_TimeoutAndAttemptsRanges()
        {
            var vm = Field<UpdateDataTransmissionControls>(Open(Hl7Server, false));

            vm.AckTimeout = 0;
            // Both 0 and 1000 fall outside 1 to 999; with 999 and a retransmit count of 1, no
            // field has errors at the end.
            Assert.Equal("The High Avaliability Client timeout attempt must be between 1 and 999 inclusive.", vm.GetErrors("AckTimeout").Cast<string>().Single());
            vm.AckTimeout = 1000;
            Assert.True(vm.HasErrors);
            vm.AckTimeout = 999;
            // Retransmit attempts allow 1 to 99, and 100 is one above the limit.
            vm.RetransmitAttempts = 100;
            Assert.Equal("The retransmit attempts system setting must be between 1 and 99 inclusive.", vm.GetErrors("RetransmitAttempts").Cast<string>().Single());
            vm.RetransmitAttempts = 1;
            Assert.False(vm.HasErrors);
        }

        // Refresh reloads the page by its IsExternal.
        [Fact]
        public void Interface_FirstLoadFails_StillExternalForRefresh()
        {
            var page = _container.Resolve<InterfaceViewModel>();
            // Points the stored procedures at a database name with a missing_ prefix so that the
            // page's first load fails; the finally block restores the string from the settings
            // even if the wait fails.
            StoredProcedure.ConnectionString = Db.Settings.DbConnectionString.Replace("Database=", "Database=missing_");
            try
            {
                page.OnNavigatedTo(new NavigationContext(null, null, new NavigationParameters { { "id", Cprs }, { "external", true }, { "caption", "" } }));
                Assert.True(SpinWait.SpinUntil(() => !page.IsRefreshing, 10000));
            }
            finally { Db.Configure(); }
            // IsExternal comes from the navigation parameter, not from the model that failed to
            // load.
            Assert.True(page.IsExternal);
        }

        [Fact]
        public void Broker_TestedOnOpen_Saved()
        {
            var page = Open(VistALink, true);
            // The broker end-point field is picked by its title.
            var broker = page.InnerViewModels.OfType<UpdateInterfaceEndPointViewModel>().Single(f => f.Title == "Broker Connection");
            // Read before any edit so the finally block can put back the exact stored end point.
            var old = Interface(VistALink).ExternalVistALinkAttributes.BrokerEndPoint;
            try
            {
                // Opening starts a connectivity test of the stored broker end point, which is
                // expected to end as failed within ten seconds.
                Assert.True(SpinWait.SpinUntil(() => broker.TestStatus == ConnectivityTestStatus.Failed, 10000));
                broker.PortNumber = 9300;
                // Editing the port resets the test status to Unknown.
                Assert.Equal(ConnectivityTestStatus.Unknown, broker.TestStatus);
                broker.Address = "::1";
                Fields.Save(broker, broker.ActionCommand.Execute);
                var saved = Interface(VistALink).ExternalVistALinkAttributes.BrokerEndPoint;
                // The address ::1 is stored with port 9300 and the IPv6 address type.
                Assert.Equal(("::1", 9300, VbecsEndPointAddressTypeEnum.IPV6), (saved.Address, saved.PortNumber, saved.AddressType));
                // A successful save clears the dirty flag and sets the test status to Success.
                Assert.Equal((false, ConnectivityTestStatus.Success), (broker.IsDirty, broker.TestStatus));
            }
            finally { Run(s => s.Handle(new ChangeVistaBrokerEndPointCommand(VistALink, NoCheck, old))); }
        }
    }
}
