using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Domain.AppServices;
using VBECS.Domain.Handlings;
using VBECS.LegacyRepository;
using VBECS.Shared.Contracts;
using Xunit;

namespace VBECS.Tests.Interfaces
{
    [Collection("Interfaces")]
    public class InterfacesServiceTests
    {
        private static readonly Guid VistALink = Guid.Parse("1c0e5a10-0000-4000-8000-000000000001"), Cprs = Guid.Parse("1c0e5a10-0000-4000-8000-000000000002"),
            Ai = Guid.Parse("1c0e5a10-0000-4000-8000-000000000004"), VistALinkServer = Guid.Parse("5e7c1ce0-0000-4000-8000-000000000001"),
            Hl7Server = Guid.Parse("5e7c1ce0-0000-4000-8000-000000000002"), ConfigurationService = Guid.Parse("5e7c1ce0-0000-4000-8000-000000000003");
        private static readonly byte[] NoCheck = new byte[0];

        // As the shell joins them: one repository for the service and the handlers.
        internal static IServiceAdapter<IInterfacesService> Adapter()
        {
            Db.Configure();
            var repository = new InterfaceRepository();
            return new ServiceAdapter<IInterfacesService>(new InterfacesService(repository, new DomainEvents(new ServiceHandlers(repository, new RequestContext()))));
        }

        private readonly IServiceAdapter<IInterfacesService> _adapter = Adapter();

        private InterfaceAdminDto Interface(Guid id) => _adapter.Execute(s => s.GetInterfaces(new InterfaceRequestDto(id))).Result.Single();

        private ServiceAdminDto Service(Guid id) => _adapter.Execute(s => s.GetServices(new ServiceRequestDto(id))).Result.Single();

        private DtoResponse Run(Func<IInterfacesService, DtoUnassigned> command) => _adapter.Execute(command, false).Response;

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async System.Threading.Tasks.Task List_ServicesAndInterfacesWithTheirAttributes()
        {
            var services = (await _adapter.ExecuteAsync(s => s.GetServices())).Result.ToList();
            var interfaces = (await _adapter.ExecuteAsync(s => s.GetInterfaces())).Result.ToDictionary(x => x.Name);

            Assert.Equal(new[] { "VbecsConfigurationService", "Hl7Server", "VistALinkServer" }, services.Select(x => x.WindowsServiceName));
            Assert.Equal((15, 20), (services[1].DataTransmissionControls.AckTimeout, services[1].DataTransmissionControls.RetransmitAttempts));
            Assert.Equal(9200, interfaces["VistALink"].ExternalVistALinkAttributes.BrokerEndPoint.PortNumber);
            Assert.Null(interfaces["VistALink"].ExternalHl7Attributes);
            Assert.Equal("589", interfaces["CPRS"].ExternalHl7Attributes.Facility);
            // Required and one-way: the list hides it.
            Assert.True(interfaces["PatientUpdate"].IsRequired && interfaces["PatientUpdate"].ExternalHl7Attributes.Facility == null);
            Assert.False(interfaces["AI"].IsRequired || interfaces["AI"].IsActive);
        }

        [Fact]
        public void ActiveStatus_Saved_StaleVersionRefused()
        {
            var ai = Interface(Ai);
            try
            {
                Assert.False(Run(s => s.Handle(new ChangeInterfaceActiveStatusCommand(Ai, ai.Version, true))).HasException);
                Assert.True(Interface(Ai).IsActive);
                Assert.IsType<System.Data.DBConcurrencyException>(Run(s => s.Handle(new ChangeInterfaceActiveStatusCommand(Ai, ai.Version, false))).Exception);
                Assert.True(Interface(Ai).IsActive);
            }
            finally { Run(s => s.Handle(new ChangeInterfaceActiveStatusCommand(Ai, NoCheck, false))); }
        }

        [Fact]
        public void VistALinkAndBrokerEndPoints_Saved()
        {
            var old = Interface(VistALink).ExternalVistALinkAttributes;
            try
            {
                Assert.False(Run(s => s.Handle(new ChangeInterfaceEndPointCommand(VistALink, Interface(VistALink).Version, new VbecsEndPointDto(8100, "vista.local", VbecsEndPointAddressTypeEnum.HostName)))).HasException);
                Assert.False(Run(s => s.Handle(new ChangeVistaBrokerEndPointCommand(VistALink, Interface(VistALink).Version, new VbecsEndPointDto(9300, "::1", VbecsEndPointAddressTypeEnum.IPV6)))).HasException);
                var saved = Interface(VistALink).ExternalVistALinkAttributes;
                Assert.Equal(("vista.local", 8100, VbecsEndPointAddressTypeEnum.HostName), (saved.EndPoint.Address, saved.EndPoint.PortNumber, saved.EndPoint.AddressType));
                Assert.Equal(("::1", 9300, VbecsEndPointAddressTypeEnum.IPV6), (saved.BrokerEndPoint.Address, saved.BrokerEndPoint.PortNumber, saved.BrokerEndPoint.AddressType));
            }
            finally
            {
                Run(s => s.Handle(new ChangeInterfaceEndPointCommand(VistALink, NoCheck, old.EndPoint)));
                Run(s => s.Handle(new ChangeVistaBrokerEndPointCommand(VistALink, NoCheck, old.BrokerEndPoint)));
            }
        }

        [Fact]
        public void Facility_Saved()
        {
            try
            {
                Assert.False(Run(s => s.Handle(new ChangeInterfacesExternalFacilityCommand(Cprs, Interface(Cprs).Version, "590"))).HasException);
                Assert.Equal("590", Interface(Cprs).ExternalHl7Attributes.Facility);
            }
            finally { Run(s => s.Handle(new ChangeInterfacesExternalFacilityCommand(Cprs, NoCheck, "589"))); }
        }

        [Fact]
        public void PortNumber_FreePort_ServiceRestartedAndSaved()
        {
            var port = FreePort();
            try
            {
                var response = Run(s => s.Handle(new ChangeServicePortNumberCommand(VistALinkServer, NoCheck, port)));
                Assert.False(response.HasException);
                Assert.Empty(response.Warnings);
                Assert.Equal(port, Service(VistALinkServer).PortNumber);
                Assert.True(_adapter.Execute(s => s.RestartService(VistALinkServer)).Result.Value);
            }
            finally { Run(s => s.Handle(new ChangeServicePortNumberCommand(VistALinkServer, NoCheck, 8001))); }
        }

        [Fact]
        public void PortNumber_OfAnotherService_RefusedNotSaved()
        {
            var response = Run(s => s.Handle(new ChangeServicePortNumberCommand(VistALinkServer, NoCheck, 29995)));

            Assert.Equal("The current service cannot have the same port number as the VBECS HL7 Server", response.Message);
            Assert.Equal(8001, Service(VistALinkServer).PortNumber);
        }

        [Fact]
        public void PortNumber_WithActiveConnection_RefusedNotSaved()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    var response = Run(s => s.Handle(new ChangeServicePortNumberCommand(VistALinkServer, NoCheck, port)));
                    Assert.IsType<BusinessException>(response.Exception);
                    Assert.Contains($"[{port}]", response.Message);
                }
                Assert.Equal(8001, Service(VistALinkServer).PortNumber);
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void PortNumber_RestartFails_WarnsButSaved()
        {
            var port = FreePort();
            try
            {
                var response = Run(s => s.Handle(new ChangeServicePortNumberCommand(ConfigurationService, NoCheck, port)));
                Assert.False(response.HasException);
                Assert.Equal(BusinessWarningEnum.Miscellaneous, Assert.Single(response.Warnings).Code);
                Assert.Equal(port, Service(ConfigurationService).PortNumber);
                Assert.False(_adapter.Execute(s => s.RestartService(ConfigurationService)).Result.Value);
            }
            finally { Run(s => s.Handle(new ChangeServicePortNumberCommand(ConfigurationService, NoCheck, 8011))); }
        }

        [Fact]
        public void AlertsEmail_Saved()
        {
            try
            {
                Assert.False(Run(s => s.Handle(new ChangeServiceAlertsEmailCommand(Hl7Server, NoCheck, "bb.team@mail.example"))).HasException);
                Assert.Equal("bb.team@mail.example", Service(Hl7Server).AlertsEmail);
            }
            finally { Run(s => s.Handle(new ChangeServiceAlertsEmailCommand(Hl7Server, NoCheck, "alerts.admin@mail.example"))); }
        }

        [Fact]
        public void TestEndPointConnection_OpensTcpConnection()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var endPoint = new VbecsEndPointDto(((IPEndPoint)listener.LocalEndpoint).Port, "127.0.0.1", VbecsEndPointAddressTypeEnum.IPV4);

            Assert.True(_adapter.Execute(s => s.TestEndPointConnection(endPoint)).Result.Value);
            listener.Stop();
            Assert.False(_adapter.Execute(s => s.TestEndPointConnection(endPoint)).Result.Value);
        }
    }
}
