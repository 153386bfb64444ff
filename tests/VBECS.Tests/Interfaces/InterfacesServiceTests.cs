/*
 * Exercises the interfaces service through the service adapter that the shell's composition
 * resolves, reading service and interface lists and sending change commands against the seeded
 * database. Each write test reads the interface's current Version through Interface, sends a
 * command with it, then puts the prior value back in a finally block with NoCheck, so the seed
 * rows end as they started. The port tests open a loopback TcpListener on port 0 so the OS picks a
 * free port. They then check two things: the service refuses a port that is listened on or
 * connected to, and the connection test succeeds only while that listener runs.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Unity;
using VBECS.AdminShell;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Shared.Contracts;
using Xunit;
using static VBECS.Tests.Interfaces.InterfacePageTests;

namespace VBECS.Tests.Interfaces
{
    // The interfaces service as the shell joins it, one level below the page where the page's code does not run here.
    [Collection("Interfaces")]
    public class InterfacesServiceTests
    {
        /// <summary>
        /// Built per test instance, because xUnit creates a new instance of the class for each
        /// test, so every test resolves its own adapter from a freshly composed container.
        /// </summary>
        private readonly IServiceAdapter<IInterfacesService> _adapter = Composition.Compose(Db.Settings).Resolve<IServiceAdapter<IInterfacesService>>();

        /// <summary>
        /// Reads one interface by id synchronously; Single throws if the request returns none or
        /// several, so a bad id fails the test at once, and its Version feeds the version argument
        /// of the change commands.
        /// </summary>
        private InterfaceAdminDto Interface(System.Guid id) => _adapter.Execute(s => s.GetInterfaces(new InterfaceRequestDto(id))).Result.Single();

        [Fact]
        public async System.Threading.Tasks.Task List_ServicesAndInterfacesWithTheirAttributes()
        {
            // Index 1 below relies on this order, VbecsConfigurationService then Hl7Server then
            // VistALinkServer, so services[1] is Hl7Server with ack timeout 15 and 20 retransmit
            // attempts.
            var services = (await _adapter.ExecuteAsync(s => s.GetServices())).Result.ToList();
            // Keyed by Name, so ToDictionary throws on a duplicate interface name and the test
            // fails there.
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

        // The page's switch confirms through a WPF dialog.
        [Fact]
        public void ActiveStatus_Saved()
        {
            // The finally block sets the status back to false with NoCheck as the version, so the
            // reset runs even when an assert fails.
            try
            {
                // Success is judged twice: the response carries no exception, and a fresh read
                // shows the interface active.
                Assert.False(_adapter.Execute(s => s.Handle(new ChangeInterfaceActiveStatusCommand(Ai, Interface(Ai).Version, true))).Response.HasException);
                Assert.True(Interface(Ai).IsActive);
            }
            finally { _adapter.Execute(s => s.Handle(new ChangeInterfaceActiveStatusCommand(Ai, NoCheck, false))); }
        }

        // The page's external connection action ends in a WPF prompt.
        [Fact]
        public void ExternalEndPoint_Saved()
        {
            // Kept so the finally block can put the seed end point back whatever the outcome.
            var old = Interface(VistALink).ExternalVistALinkAttributes.EndPoint;
            try
            {
                Assert.False(_adapter.Execute(s => s.Handle(new ChangeInterfaceEndPointCommand(VistALink, Interface(VistALink).Version, new VbecsEndPointDto(8100, "vista.local", VbecsEndPointAddressTypeEnum.HostName)))).Response.HasException);
                var saved = Interface(VistALink).ExternalVistALinkAttributes.EndPoint;
                Assert.Equal(("vista.local", 8100, VbecsEndPointAddressTypeEnum.HostName), (saved.Address, saved.PortNumber, saved.AddressType));
            }
            finally { _adapter.Execute(s => s.Handle(new ChangeInterfaceEndPointCommand(VistALink, NoCheck, old))); }
        }

        [Fact]
        public void PortNumber_ListenedOnOrWithActiveConnection_RefusedNotSaved()
        {
            // Port 0 makes the OS choose a free loopback port, so the test never collides with
            // another listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                // First case: the port is only being listened on, with no client connected yet.
                Assert.IsType<BusinessException>(_adapter.Execute(s => s.Handle(new ChangeServicePortNumberCommand(VistALinkServer, NoCheck, port))).Response.Exception);
                using (var client = new TcpClient())
                {
                    // Second case: a live connection on the port; the refusal message must name
                    // the port in brackets, e.g. [51234] for port 51234.
                    client.Connect(IPAddress.Loopback, port);
                    var response = _adapter.Execute(s => s.Handle(new ChangeServicePortNumberCommand(VistALinkServer, NoCheck, port))).Response;
                    Assert.IsType<BusinessException>(response.Exception);
                    Assert.Contains($"[{port}]", response.Message);
                }
                // Neither refused change was saved, so VistALinkServer still reports the seed's
                // 8001.
                Assert.Equal(8001, _adapter.Execute(s => s.GetServices(new ServiceRequestDto(VistALinkServer))).Result.Single().PortNumber);
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void TestEndPointConnection_OpensTcpConnection()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var endPoint = new VbecsEndPointDto(((IPEndPoint)listener.LocalEndpoint).Port, "127.0.0.1", VbecsEndPointAddressTypeEnum.IPV4);

            // True while the listener accepts, and false for the same end point once it is
            // stopped, which shows the test opens a real TCP connection rather than only checking
            // the DTO.
            Assert.True(_adapter.Execute(s => s.TestEndPointConnection(endPoint)).Result.Value);
            listener.Stop();
            Assert.False(_adapter.Execute(s => s.TestEndPointConnection(endPoint)).Result.Value);
        }
    }
}
