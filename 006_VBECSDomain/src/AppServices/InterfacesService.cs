/*
 * Reads the external interfaces and the services from one repository, tests end points over TCP
 * and applies the commands that change them. Interface commands go through update_interface, which
 * looks up the interface, applies the change, sets the command's expected version and saves it.
 * Service commands look up the service through single_service and save it without a version. Only
 * the port change first raises a domain event, before saving. A lookup that finds no match throws
 * a NotFound BusinessException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using VBECS.Domain.Entities.Interfacing;
using VBECS.Domain.Events;
using VBECS.Domain.Handlings;
using VBECS.Domain.RepositoryContracts;
using VBECS.Shared.Contracts;

namespace VBECS.Domain.AppServices
{
    public class InterfacesService : IInterfacesService
    {
        /// <summary>
        /// This is the longest a connection test waits for the TCP connect to finish.
        /// </summary>
        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(3);
        private readonly IInterfaceRepository _interfaceRepository;
        private readonly DomainEvents _domainEvents;

        public InterfacesService(IInterfaceRepository interfaceRepository, DomainEvents domainEvents)
        {
            _interfaceRepository = interfaceRepository;
            _domainEvents = domainEvents;
        }

        public IEnumerable<InterfaceAdminDto> GetInterfaces(InterfaceRequestDto request = null)
        {
            // A null request returns every interface, and a request returns only the one with its
            // Id. Each interface gets VistALink attributes (end point and broker) or HL7
            // attributes (end point and facility), and the other kind stays null.
            return _interfaceRepository.GetInterfaces().Where(x => request == null || x.Id == request.Id).Select(x =>
                new InterfaceAdminDto(x.Id, x.Name, x.DisplayName, x.Description, x.IsRequired, x.IsActive, x.Version,
                    x.IsVistALink ? new ExternalVistALinkAttributes(dto(x.EndPoint), dto(x.BrokerEndPoint)) : null,
                    x.IsVistALink ? null : new ExternalHl7Attributes(dto(x.EndPoint), x.Facility))).ToList();
        }

        public IEnumerable<ServiceAdminDto> GetServices(ServiceRequestDto request = null)
        {
            // Filters in the same way as GetInterfaces; each row takes the port of the service's
            // end point.
            return _interfaceRepository.GetServices().Where(x => request == null || x.Id == request.Id).Select(x =>
                new ServiceAdminDto(x.Id, x.Name, x.DisplayName, x.WindowsServiceName, x.EndPoint.PortNumber, x.Type, x.AlertsEmail,
                    x.DataTransmissionControls)).ToList();
        }

        /// <summary>
        /// True when a TCP connection to the end point opens within the timeout.
        /// </summary>
        public DtoGeneric<bool> TestEndPointConnection(VbecsEndPointDto endPoint)
        {
            using (var client = new TcpClient())
            {
                try
                {
                    // Wait returns false when the connect has not finished within three seconds,
                    // and Connected confirms that it succeeded. A refused connection or a bad
                    // address surfaces as an exception, which yields false; disposing the client
                    // closes any socket it opened.
                    return new DtoGeneric<bool>(client.ConnectAsync(endPoint.Address, endPoint.PortNumber).Wait(ConnectionTimeout) && client.Connected);
                }
                catch (Exception)
                {
                    return new DtoGeneric<bool>(false);
                }
            }
        }

        public DtoGeneric<bool> RestartService(Guid serviceId)
        {
            // The service is looked up by id first, so an unknown id throws NotFound before any
            // restart is tried.
            return new DtoGeneric<bool>(ServiceHandlers.restart_service(single_service(serviceId).WindowsServiceName));
        }

        public DtoUnassigned Handle(ChangeInterfaceActiveStatusCommand command)
        {
            return update_interface(command, x => x.IsActive = command.IsActive);
        }

        public DtoUnassigned Handle(ChangeInterfaceEndPointCommand command)
        {
            return update_interface(command, x => x.EndPoint = command.EndPoint);
        }

        public DtoUnassigned Handle(ChangeVistaBrokerEndPointCommand command)
        {
            return update_interface(command, x => x.BrokerEndPoint = command.EndPoint);
        }

        public DtoUnassigned Handle(ChangeInterfacesExternalFacilityCommand command)
        {
            return update_interface(command, x => x.Facility = command.Facility);
        }

        /// <summary>
        /// ServiceHandlers refuses a port that another service has or a listener or connection uses, and restarts
        /// the Windows service, before the port is saved.
        /// </summary>
        public DtoUnassigned Handle(ChangeServicePortNumberCommand command)
        {
            var service = single_service(command.Id);
            // Only the port changes: the new end point keeps the old address and address type.
            service.EndPoint = new VbecsEndPointDto(command.PortNumber, service.EndPoint.Address, service.EndPoint.AddressType);
            // The event is raised before Update, so a handler that throws leaves the stored port
            // unchanged.
            _domainEvents.Raise(new ServiceEndPointChangedEvent(service.Id, service.EndPoint, service.WindowsServiceName));
            _interfaceRepository.Update(service);
            return new DtoUnassigned();
        }

        public DtoUnassigned Handle(ChangeServiceAlertsEmailCommand command)
        {
            var service = single_service(command.Id);
            service.AlertsEmail = command.AlertsEmail;
            _interfaceRepository.Update(service);
            return new DtoUnassigned();
        }

        public DtoUnassigned Handle(ChangeServiceDTCCommand command)
        {
            var service = single_service(command.Id);
            // Both transmission values are replaced together by a new DataTransmissionControls.
            service.DataTransmissionControls = new DataTransmissionControls(command.AckTimeout, command.RetransmitAttempts);
            _interfaceRepository.Update(service);
            return new DtoUnassigned();
        }

        private DtoUnassigned update_interface(Command command, Action<ExternalInterface> change)
        {
            // SingleOrDefault also throws InvalidOperationException if two interfaces share the
            // id.
            var externalInterface = _interfaceRepository.GetInterfaces().SingleOrDefault(x => x.Id == command.Id)
                ?? throw new BusinessException(BusinessExceptionEnum.NotFound, $"No interface was found by provided Guid [{command.Id}]");
            change(externalInterface);
            // The version is set after the change, so Update receives the version that the command
            // expects, not the loaded one.
            externalInterface.Version = command.ExpectedVersion;
            _interfaceRepository.Update(externalInterface);
            return new DtoUnassigned();
        }

        private Service single_service(Guid id)
        {
            return _interfaceRepository.GetServices().SingleOrDefault(x => x.Id == id)
                ?? throw new BusinessException(BusinessExceptionEnum.NotFound, $"No service was found by provided Guid [{id}]");
        }

        private static VbecsEndPointDto dto(IVbecsEndPoint endPoint)
        {
            // A null end point maps to null, which leaves an interface without a broker end point
            // with a null broker in its attributes.
            return endPoint == null ? null : new VbecsEndPointDto(endPoint.PortNumber, endPoint.Address, endPoint.AddressType);
        }
    }
}
