using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;
using VBECS.Domain.AppServices;
using VBECS.Domain.Entities.Interfacing;
using VBECS.Domain.Events;
using VBECS.Domain.Handlings;
using VBECS.Domain.RepositoryContracts;
using VBECS.Shared.Contracts;
using Xunit;

namespace VBECS.Tests.Server
{
    public class HandlersTests
    {
        private static readonly Guid Hl7 = Guid.NewGuid(), VistALink = Guid.NewGuid();

        // Until the interfaces and users modules bring their repositories.
        private class Services : IInterfaceRepository
        {
            public IEnumerable<Service> GetServices() => new[] { new Service(Hl7, "VBECS Hl7Server", EndPoint(29995)), new Service(VistALink, "VBECS VistALink Server", EndPoint(8001)) };
            public IEnumerable<ExternalInterface> GetInterfaces() => throw new NotSupportedException();
            public void Update(Service service) => throw new NotSupportedException();
            public void Update(ExternalInterface externalInterface) => throw new NotSupportedException();
        }

        private class Users : IVbecsUserRepository
        {
            public IEnumerable<UserAdministrationDto> GetUsersForAdministration(IList<string> duzs) => new[] { User("110", "DK"), User("220", "ML") };
        }

        private static UserAdministrationDto User(string duz, string initials) =>
            new UserAdministrationDto(null, duz, new AdminUserAttributes(new Guid(int.Parse(duz), 0, 0, new byte[8]), null, null, initials, true, null, null, null));

        private static IVbecsEndPoint EndPoint(int port) => new VbecsEndPointDto(port, "localhost", VbecsEndPointAddressTypeEnum.HostName);

        private static DomainEvents Dispatcher()
        {
            var context = new RequestContext();
            return new DomainEvents(new ServiceHandlers(new Services(), context), new UserHandlers(new Users(), context));
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void PortOfAnotherService_Refused()
        {
            var e = Assert.Throws<BusinessException>(() => Dispatcher().Raise(new ServiceEndPointChangedEvent(Hl7, EndPoint(8001), "Hl7Server")));
            Assert.Equal("The current service cannot have the same port number as the VBECS VistALink Server", e.Message);
        }

        [Fact]
        public void PortWithActiveConnection_Refused()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    using (listener.AcceptTcpClient())
                    {
                        var e = Assert.Throws<BusinessException>(() => Dispatcher().Raise(new ServiceEndPointChangedEvent(Hl7, EndPoint(port), "Hl7Server")));
                        Assert.Equal(BusinessExceptionEnum.FieldLevelValidation, e.ExceptionType);
                        Assert.Contains($"[{port}]", e.Message);
                    }
                }
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void FreePort_RestartsServiceWithoutWarning()
        {
            Notifier.TakeWarnings();
            Dispatcher().Raise(new ServiceEndPointChangedEvent(Hl7, EndPoint(FreePort()), "Hl7Server"));
            Assert.Empty(Notifier.TakeWarnings());
        }

        [Fact]
        public void UnknownWindowsService_WarnsThroughNotifier()
        {
            Notifier.TakeWarnings();
            Dispatcher().Raise(new ServiceEndPointChangedEvent(Hl7, EndPoint(FreePort()), "NoSuchService"));
            var warning = Assert.Single(Notifier.TakeWarnings());
            Assert.Equal(BusinessWarningEnum.Miscellaneous, warning.Code);
        }

        [Fact]
        public void InitialsOfAnotherUser_Refused_OwnKept()
        {
            var dispatcher = Dispatcher();
            var ml = User("220", "ML").UserAttributes.Id;

            dispatcher.Raise(new UsersInitialsChangedEvent(ml, "ML"));
            var e = Assert.Throws<BusinessException>(() => dispatcher.Raise(new UsersInitialsChangedEvent(ml, "DK")));
            Assert.Equal("These initials are already taken my another user", e.Message);
        }
    }
}
