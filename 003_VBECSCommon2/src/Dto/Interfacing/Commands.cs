/*
 * Defines the serializable change commands that the IInterfacesService.Handle overloads accept,
 * one for each editable setting of an external interface or local service. Each constructor passes
 * the target Guid and the expected row version to the Command base and keeps only the new value.
 * Values are set once by the constructor and are not checked here.
 */
using System;
using System.Runtime.Serialization;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.Interfacing
{
    [DataContract]
    public class ChangeInterfaceActiveStatusCommand : Command
    {
        /// <summary>
        /// The flag is the target state, not a toggle, so sending the same command twice leaves the
        /// same result.
        /// </summary>
        public ChangeInterfaceActiveStatusCommand(Guid id, byte[] expectedVersion, bool isActive) : base(id, expectedVersion)
        {
            IsActive = isActive;
        }

        /// <summary>
        /// The private setter fixes the value after construction, while DataContractSerializer can
        /// still fill it when the command is received.
        /// </summary>
        [DataMember] public bool IsActive { get; private set; }
    }

    /// <summary>
    /// The VistALink end point of a VistALink interface, else the HL7 end point.
    /// </summary>
    [DataContract]
    public class ChangeInterfaceEndPointCommand : Command
    {
        public ChangeInterfaceEndPointCommand(Guid id, byte[] expectedVersion, VbecsEndPointDto endPoint) : base(id, expectedVersion)
        {
            EndPoint = endPoint;
        }

        [DataMember] public VbecsEndPointDto EndPoint { get; private set; }
    }

    [DataContract]
    public class ChangeVistaBrokerEndPointCommand : Command
    {
        /// <summary>
        /// Targets the address shown as ExternalVistALinkAttributes.BrokerEndPoint, which is
        /// changed separately from the interface's own EndPoint.
        /// </summary>
        public ChangeVistaBrokerEndPointCommand(Guid id, byte[] expectedVersion, VbecsEndPointDto endPoint) : base(id, expectedVersion)
        {
            EndPoint = endPoint;
        }

        [DataMember] public VbecsEndPointDto EndPoint { get; private set; }
    }

    [DataContract]
    public class ChangeInterfacesExternalFacilityCommand : Command
    {
        /// <summary>
        /// The new value for ExternalHl7Attributes.Facility; null or empty strings are passed
        /// through unchecked.
        /// </summary>
        public ChangeInterfacesExternalFacilityCommand(Guid id, byte[] expectedVersion, string facility) : base(id, expectedVersion)
        {
            Facility = facility;
        }

        [DataMember] public string Facility { get; private set; }
    }

    [DataContract]
    public class ChangeServicePortNumberCommand : Command
    {
        /// <summary>
        /// A raw int with no range check here, so 0, negative numbers or numbers above 65535 reach
        /// the handler as given.
        /// </summary>
        public ChangeServicePortNumberCommand(Guid id, byte[] expectedVersion, int portNumber) : base(id, expectedVersion)
        {
            PortNumber = portNumber;
        }

        [DataMember] public int PortNumber { get; private set; }
    }

    [DataContract]
    public class ChangeServiceAlertsEmailCommand : Command
    {
        public ChangeServiceAlertsEmailCommand(Guid id, byte[] expectedVersion, string alertsEmail) : base(id, expectedVersion)
        {
            AlertsEmail = alertsEmail;
        }

        [DataMember] public string AlertsEmail { get; private set; }
    }

    [DataContract]
    public class ChangeServiceDTCCommand : Command
    {
        /// <summary>
        /// Both data transmission values travel together, so changing only one still means
        /// resending the other as it was read.
        /// </summary>
        public ChangeServiceDTCCommand(Guid id, byte[] expectedVersion, int ackTimeout, int retransmitAttempts) : base(id, expectedVersion)
        {
            AckTimeout = ackTimeout;
            RetransmitAttempts = retransmitAttempts;
        }

        [DataMember] public int AckTimeout { get; private set; }
        [DataMember] public int RetransmitAttempts { get; private set; }
    }
}
