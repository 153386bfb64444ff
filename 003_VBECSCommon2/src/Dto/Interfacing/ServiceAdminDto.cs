/*
 * Carries the local VBECS services as IInterfacesService.GetServices returns them, together with
 * the request objects that narrow GetServices and GetInterfaces to one id. A service's port,
 * alerts email and data transmission controls are changed by the matching commands, which target
 * it by Id. Unlike InterfaceAdminDto, a service carries no row version.
 */
using System;
using System.Runtime.Serialization;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.Interfacing
{
    /// <summary>
    /// Internal is the first member, so a default or missing value reads as Internal.
    /// </summary>
    public enum InterfacingTypeEnum
    {
        Internal,
        External
    }

    /// <summary>
    /// A local VBECS service; AlertsEmail and DataTransmissionControls are null where it has none.
    /// </summary>
    [DataContract]
    public class ServiceAdminDto : DtoBase
    {
        /// <summary>
        /// Stores the values as given; no port range or email format is checked.
        /// </summary>
        public ServiceAdminDto(Guid id, string name, string displayName, string windowsServiceName, int portNumber, InterfacingTypeEnum type,
            string alertsEmail, DataTransmissionControls dataTransmissionControls)
        {
            Id = id;
            Name = name;
            DisplayName = displayName;
            WindowsServiceName = windowsServiceName;
            PortNumber = portNumber;
            Type = type;
            AlertsEmail = alertsEmail;
            DataTransmissionControls = dataTransmissionControls;
        }

        [DataMember] public Guid Id { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public string DisplayName { get; private set; }
        /// <summary>
        /// Separate from Name and DisplayName; IInterfacesService.RestartService reports on this
        /// Windows service.
        /// </summary>
        [DataMember] public string WindowsServiceName { get; private set; }
        [DataMember] public int PortNumber { get; private set; }
        [DataMember] public InterfacingTypeEnum Type { get; private set; }
        [DataMember] public string AlertsEmail { get; private set; }
        [DataMember] public DataTransmissionControls DataTransmissionControls { get; private set; }
    }

    [DataContract]
    public class DataTransmissionControls
    {
        /// <summary>
        /// Plain ints with no range or unit checked here; ChangeServiceDTCCommand carries the same
        /// pair.
        /// </summary>
        public DataTransmissionControls(int ackTimeout, int retransmitAttempts)
        {
            AckTimeout = ackTimeout;
            RetransmitAttempts = retransmitAttempts;
        }

        [DataMember] public int AckTimeout { get; private set; }
        [DataMember] public int RetransmitAttempts { get; private set; }
    }

    /// <summary>
    /// Selects one interface by id.
    /// </summary>
    [DataContract]
    public class InterfaceRequestDto : DtoBase
    {
        public InterfaceRequestDto(Guid id)
        {
            Id = id;
        }

        [DataMember] public Guid Id { get; private set; }
    }

    /// <summary>
    /// Selects one service by id.
    /// </summary>
    [DataContract]
    public class ServiceRequestDto : DtoBase
    {
        public ServiceRequestDto(Guid id)
        {
            Id = id;
        }

        [DataMember] public Guid Id { get; private set; }
    }
}
