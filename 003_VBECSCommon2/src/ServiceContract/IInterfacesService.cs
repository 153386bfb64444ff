using System;
using System.Collections.Generic;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;

namespace VBECS.Common2.ServiceContract
{
    /// <summary>
    /// The system's local services and external interfaces: read, change, test and restart.
    /// </summary>
    public interface IInterfacesService
    {
        /// <summary>
        /// All interfaces, or the one the request names.
        /// </summary>
        IEnumerable<InterfaceAdminDto> GetInterfaces(InterfaceRequestDto request = null);

        /// <summary>
        /// All services, or the one the request names.
        /// </summary>
        IEnumerable<ServiceAdminDto> GetServices(ServiceRequestDto request = null);

        DtoGeneric<bool> TestEndPointConnection(VbecsEndPointDto endPoint);

        /// <summary>
        /// True when the service's Windows service ends Running.
        /// </summary>
        DtoGeneric<bool> RestartService(Guid serviceId);

        DtoUnassigned Handle(ChangeInterfaceActiveStatusCommand command);

        DtoUnassigned Handle(ChangeInterfaceEndPointCommand command);

        DtoUnassigned Handle(ChangeVistaBrokerEndPointCommand command);

        DtoUnassigned Handle(ChangeInterfacesExternalFacilityCommand command);

        DtoUnassigned Handle(ChangeServicePortNumberCommand command);

        DtoUnassigned Handle(ChangeServiceAlertsEmailCommand command);

        DtoUnassigned Handle(ChangeServiceDTCCommand command);
    }
}
