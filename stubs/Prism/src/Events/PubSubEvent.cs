// Stand-in for the Prism library, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    /// <summary>
    /// Publish calls, on the publisher's thread, each subscriber whose filter (where one is given) accepts
    /// the payload.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<(Action<TPayload> Action, Predicate<TPayload> Filter)> _subscriptions =
            new List<(Action<TPayload>, Predicate<TPayload>)>();

        public void Subscribe(Action<TPayload> action) => Subscribe(action, null);

        public void Subscribe(Action<TPayload> action, Predicate<TPayload> filter)
        {
            lock (_subscriptions)
                _subscriptions.Add((action, filter));
        }

        public void Publish(TPayload payload)
        {
            List<(Action<TPayload> Action, Predicate<TPayload> Filter)> subscriptions;
            lock (_subscriptions)
                subscriptions = _subscriptions.ToList();
            foreach (var (action, filter) in subscriptions)
                if (filter == null || filter(payload))
                    action(payload);
        }
    }
}
