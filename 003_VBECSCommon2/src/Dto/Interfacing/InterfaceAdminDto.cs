/*
 * Describes an external interface as IInterfacesService.GetInterfaces returns it, with the
 * settings that depend on its kind split into two attribute objects. The Id and Version give a
 * change command its target and expected version. EndPoint, BrokerEndPoint and Facility each line
 * up with one change command in Commands.cs. Every value is set once by a constructor.
 */
using System;
using System.Runtime.Serialization;
using VBECS.Common2.Dto.VbecsEndPoint;
using VBECS.Common2.Message;

namespace VBECS.Common2.Dto.Interfacing
{
    /// <summary>
    /// An external interface; Version is the row version the change commands send back.
    /// </summary>
    [DataContract]
    public class InterfaceAdminDto : DtoBase
    {
        /// <summary>
        /// Stores the arguments as given; nothing checks which attribute object is set, so either
        /// may be null and readers must test both.
        /// </summary>
        public InterfaceAdminDto(Guid id, string name, string displayName, string description, bool isRequired, bool isActive, byte[] version,
            ExternalVistALinkAttributes externalVistALinkAttributes, ExternalHl7Attributes externalHl7Attributes)
        {
            Id = id;
            Name = name;
            DisplayName = displayName;
            Description = description;
            IsRequired = isRequired;
            IsActive = isActive;
            Version = version;
            ExternalVistALinkAttributes = externalVistALinkAttributes;
            ExternalHl7Attributes = externalHl7Attributes;
        }

        [DataMember] public Guid Id { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public string DisplayName { get; private set; }
        [DataMember] public string Description { get; private set; }
        [DataMember] public bool IsRequired { get; private set; }
        [DataMember] public bool IsActive { get; private set; }
        /// <summary>
        /// Kept by reference, not copied, and meant to be passed unchanged as the expectedVersion
        /// of a change command.
        /// </summary>
        [DataMember] public byte[] Version { get; private set; }
        [DataMember] public ExternalVistALinkAttributes ExternalVistALinkAttributes { get; private set; }
        [DataMember] public ExternalHl7Attributes ExternalHl7Attributes { get; private set; }
    }

    /// <summary>
    /// An HL7 interface; without a facility it is one-way.
    /// </summary>
    [DataContract]
    public class ExternalHl7Attributes
    {
        public ExternalHl7Attributes(VbecsEndPointDto endPoint, string facility)
        {
            EndPoint = endPoint;
            Facility = facility;
        }

        [DataMember] public VbecsEndPointDto EndPoint { get; private set; }
        [DataMember] public string Facility { get; private set; }
    }

    [DataContract]
    public class ExternalVistALinkAttributes
    {
        /// <summary>
        /// The two end points are changed by separate commands: EndPoint by
        /// ChangeInterfaceEndPointCommand and BrokerEndPoint by ChangeVistaBrokerEndPointCommand.
        /// </summary>
        public ExternalVistALinkAttributes(VbecsEndPointDto endPoint, VbecsEndPointDto brokerEndPoint)
        {
            EndPoint = endPoint;
            BrokerEndPoint = brokerEndPoint;
        }

        [DataMember] public VbecsEndPointDto EndPoint { get; private set; }
        [DataMember] public VbecsEndPointDto BrokerEndPoint { get; private set; }
    }
}
