/*
 * A domain event for a service's new end point; Flatten copies its values into the inherited Args
 * under fixed keys.
 */
using System;
using VBECS.Domain.Helpers.Domain;
using VBECS.Shared.Contracts;

namespace VBECS.Domain.Events
{
    public class ServiceEndPointChangedEvent : DomainEvent
    {
        public ServiceEndPointChangedEvent(Guid id, IVbecsEndPoint newEndPoint, string windowsServiceName)
        {
            Id = id;
            NewEndPoint = newEndPoint;
            WindowsServiceName = windowsServiceName;
        }

        public Guid Id { get; }
        public IVbecsEndPoint NewEndPoint { get; }
        public string WindowsServiceName { get; }

        public override void Flatten()
        {
            Args["Id"] = Id;
            // NewEndPoint must not be null here; only its port is recorded, not its address or
            // address type.
            Args["PortNumber"] = NewEndPoint.PortNumber;
            Args["WindowsServiceName"] = WindowsServiceName;
        }
    }
}
