/*
 * A VBECS Windows service as an entity keyed by a Guid. The id and display name are set once by
 * the constructor and only subclasses can change them. The end point, names, interfacing type,
 * alert e-mail and transmission controls stay settable for updates.
 */
using System;
using VBECS.Common2.Dto.Interfacing;
using VBECS.Shared.Contracts;

namespace VBECS.Domain.Entities.Interfacing
{
    /// <summary>
    /// A VBECS Windows service listening on its end point.
    /// </summary>
    public class Service : IEntity<Guid>
    {
        public Service(Guid id, string displayName, IVbecsEndPoint endPoint)
        {
            Id = id;
            DisplayName = displayName;
            EndPoint = endPoint;
        }

        public Guid Id { get; protected set; }
        public string DisplayName { get; protected set; }
        public IVbecsEndPoint EndPoint { get; set; }
        public string Name { get; set; }
        public string WindowsServiceName { get; set; }
        public InterfacingTypeEnum Type { get; set; }
        public string AlertsEmail { get; set; }
        /// <summary>
        /// Null when the service row has no acknowledgement timeout, as
        /// InterfaceRepository.GetServices reads it.
        /// </summary>
        public DataTransmissionControls DataTransmissionControls { get; set; }
    }
}
