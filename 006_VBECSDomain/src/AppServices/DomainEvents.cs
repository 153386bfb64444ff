using System.Collections.Generic;
using System.Linq;
using VBECS.CQRS.Messages;

namespace VBECS.Domain.AppServices
{
    /// <summary>
    /// Dispatches a domain event synchronously to every registered IHandler of its type; an exception
    /// from a handler propagates to the raising service, which then does not save.
    /// </summary>
    public class DomainEvents
    {
        private readonly IList<object> _handlers;

        public DomainEvents(params object[] handlers)
        {
            _handlers = handlers;
        }

        public void Raise<T>(T @event)
        {
            foreach (var handler in _handlers.OfType<IHandler<T>>())
                handler.Handle(@event);
        }
    }
}
