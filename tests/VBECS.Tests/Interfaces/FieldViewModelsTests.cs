using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using renrelio.vbecs.Control.Controls.ConnectivityStatus;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.ServiceContract;
using VBECS.Module.ConfigureInterfaces.ViewModels;
using VBECS.Shared.Contracts;
using Xunit;

namespace VBECS.Tests.Interfaces
{
    // The field view models as InterfaceViewModel builds them, with its action commands.
    [Collection("Interfaces")]
    public class FieldViewModelsTests
    {
        private static readonly Guid Cprs = Guid.Parse("1c0e5a10-0000-4000-8000-000000000002"), Hl7Server = Guid.Parse("5e7c1ce0-0000-4000-8000-000000000002");
        private readonly IServiceAdapter<IInterfacesService> _adapter = InterfacesServiceTests.Adapter();

        private static string Error(System.ComponentModel.INotifyDataErrorInfo vm, string property) => vm.GetErrors(property).Cast<string>().SingleOrDefault();

        private static void WaitIdle(Func<bool> busy) => Assert.True(SpinWait.SpinUntil(() => !busy(), 10000));

        [Fact]
        public void Facility_EmptyTooLongOrVbecs_Refused()
        {
            var vm = new UpdateFacilityViewModel("589", "External Facility", "Assign new facility", null, null, null);

            vm.Data = "";
            Assert.Equal("A Facility cannot be empty.", Error(vm, "Data"));
            vm.Data = new string('F', 21);
            Assert.Equal("The facility must be less than 20 characters.", Error(vm, "Data"));
            vm.Data = "Vbecs";
            Assert.Equal("The name for external facility cannot be \"VBECS\".", Error(vm, "Data"));
            vm.Data = new string('F', 20);
            Assert.False(vm.HasErrors);
        }

        [Fact]
        public void Dtc_TimeoutAndAttemptsRanges()
        {
            var vm = new UpdateDataTransmissionControls(new DataTransmissionControls(15, 20), "DTC", "Assign new DTC", m => true, null);

            vm.AckTimeout = 0;
            Assert.Equal("The High Avaliability Client timeout attempt must be between 1 and 999 inclusive.", Error(vm, "AckTimeout"));
            vm.AckTimeout = 1000;
            Assert.NotNull(Error(vm, "AckTimeout"));
            vm.AckTimeout = 999;
            vm.RetransmitAttempts = 100;
            Assert.Null(Error(vm, "AckTimeout"));
            Assert.Equal("The retransmit attempts system setting must be between 1 and 99 inclusive.", Error(vm, "RetransmitAttempts"));
            vm.RetransmitAttempts = 1;
            Assert.False(vm.HasErrors);
        }

        [Fact]
        public void Dtc_DirtyResetAndSavedThroughService()
        {
            var vm = new UpdateDataTransmissionControls(new DataTransmissionControls(15, 20), "DTC", "Assign new DTC", m =>
                !_adapter.Execute(s => s.Handle(new ChangeServiceDTCCommand(Hl7Server, new byte[0], m.AckTimeout, m.RetransmitAttempts)), false).Response.HasException, null);

            vm.AckTimeout = 30;
            Assert.True(vm.IsDirty);
            vm.Reset();
            Assert.False(vm.IsDirty);
            Assert.Equal(15, vm.AckTimeout);
            try
            {
                vm.AckTimeout = 30;
                vm.ActionCommand.Execute();
                WaitIdle(() => vm.IsBusy);
                Assert.False(vm.IsDirty);
                Assert.Equal(30, _adapter.Execute(s => s.GetServices(new ServiceRequestDto(Hl7Server))).Result.Single().DataTransmissionControls.AckTimeout);
            }
            finally { _adapter.Execute(s => s.Handle(new ChangeServiceDTCCommand(Hl7Server, new byte[0], 15, 20))); }
        }

        [Fact]
        public void Dtc_FailedAction_KeepsEdit()
        {
            var vm = new UpdateDataTransmissionControls(new DataTransmissionControls(15, 20), "DTC", "Assign new DTC", m => false, null);

            vm.RetransmitAttempts = 5;
            vm.ActionCommand.Execute();
            WaitIdle(() => vm.IsBusy);
            Assert.True(vm.IsDirty);
            vm.Reset();
            Assert.Equal(20, vm.RetransmitAttempts);
        }

        [Fact]
        public void EndPoint_TestedDirtyResetAndSavedThroughService()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var old = _adapter.Execute(s => s.GetInterfaces(new InterfaceRequestDto(Cprs))).Result.Single().ExternalHl7Attributes.EndPoint;
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var vm = new UpdateInterfaceEndPointViewModel(new VbecsEndPointDto(port, "127.0.0.1", VbecsEndPointAddressTypeEnum.IPV4), "External Connection", "Test and Change",
                    dto => !_adapter.Execute(s => s.Handle(new ChangeInterfaceEndPointCommand(Cprs, new byte[0], dto)), false).Response.HasException, _adapter, null);
                WaitIdle(() => vm.TestStatus == ConnectivityTestStatus.Testing);
                Assert.Equal(ConnectivityTestStatus.Success, vm.TestStatus);

                vm.PortNumber = port + 1;
                Assert.True(vm.IsDirty);
                Assert.Equal(ConnectivityTestStatus.Unknown, vm.TestStatus);
                vm.Reset();
                Assert.False(vm.IsDirty);

                vm.Address = "localhost";
                vm.ActionCommand.Execute();
                WaitIdle(() => vm.IsBusy);
                Assert.Equal((false, ConnectivityTestStatus.Success), (vm.IsDirty, vm.TestStatus));
                var saved = _adapter.Execute(s => s.GetInterfaces(new InterfaceRequestDto(Cprs))).Result.Single().ExternalHl7Attributes.EndPoint;
                Assert.Equal(("localhost", port, VbecsEndPointAddressTypeEnum.HostName), (saved.Address, saved.PortNumber, saved.AddressType));
            }
            finally
            {
                listener.Stop();
                _adapter.Execute(s => s.Handle(new ChangeInterfaceEndPointCommand(Cprs, new byte[0], old)));
            }
        }

        [Fact]
        public void EndPoint_NothingListening_TestFails()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var vm = new UpdateInterfaceEndPointViewModel(new VbecsEndPointDto(port, "127.0.0.1", VbecsEndPointAddressTypeEnum.IPV4), "Broker Connection", "Test", dto => false, _adapter, null);
            WaitIdle(() => vm.TestStatus == ConnectivityTestStatus.Testing);
            Assert.Equal(ConnectivityTestStatus.Failed, vm.TestStatus);
        }
    }
}
