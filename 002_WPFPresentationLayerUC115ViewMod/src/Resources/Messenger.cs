/*
 * In-process message hub. Register stores a recipient with a typed action. Send runs, in
 * registration order, each stored action that is an Action<T> for the message type. Unregister
 * drops a recipient's registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WPF.PresentationLayer.Resources
{
    /// <summary>
    /// Delivers a message synchronously to every recipient registered for its type.
    /// </summary>
    public class Messenger
    {
        private readonly List<KeyValuePair<object, Delegate>> _registrations = new List<KeyValuePair<object, Delegate>>();

        public static Messenger Default { get; } = new Messenger();

        public void Register<T>(object recipient, Action<T> action)
        {
            _registrations.Add(new KeyValuePair<object, Delegate>(recipient, action));
        }

        public void Unregister(object recipient)
        {
            // The comparison is by reference, so every registration of that recipient is removed,
            // whatever its message type.
            _registrations.RemoveAll(x => x.Key == recipient);
        }

        public void Send<T>(T message)
        {
            // ToList takes a snapshot first, so a handler that registers or unregisters during
            // Send does not disturb the loop.
            foreach (var action in _registrations.Select(x => x.Value).OfType<Action<T>>().ToList())
                action(message);
        }
    }
}
