using System;
using VBECS.Shared.Contracts;

namespace VBECS.Domain.Entities.Interfacing
{
    /// <summary>
    /// An external interface: VistALink (end point and broker end point) or HL7 (end point and
    /// facility; without a facility it is one-way).
    /// </summary>
    public class ExternalInterface : IEntity<Guid>
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool IsVistALink { get; set; }
        public bool IsRequired { get; set; }
        public bool IsActive { get; set; }
        public IVbecsEndPoint EndPoint { get; set; }
        public IVbecsEndPoint BrokerEndPoint { get; set; }
        public string Facility { get; set; }
        public byte[] Version { get; set; }
    }
}
