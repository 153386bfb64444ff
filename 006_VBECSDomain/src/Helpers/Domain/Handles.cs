/*
 * Contract for a handler of one event type, limited to IEvent types.
 */
using VBECS.CQRS.Events;

namespace VBECS.Domain.Helpers.Domain
{
    public interface Handles<T>
        where T : IEvent
    {
        void Handle(T args);
    }
}
