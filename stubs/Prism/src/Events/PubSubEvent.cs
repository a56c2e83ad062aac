// Stand-in for the Prism library, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    /// <summary>
    /// Unless keepSubscriberReferenceAlive is true, the action and filter are held weakly: a subscriber
    /// that has been collected is dropped. UIThread posts to the SynchronizationContext that was current
    /// when subscribing (directly when there was none), BackgroundThread runs on the thread pool.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action) =>
            Subscribe(action, ThreadOption.PublisherThread, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter) =>
            Subscribe(action, ThreadOption.PublisherThread, false, filter);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) =>
            Subscribe(action, threadOption, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) =>
            Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            var subscription = new Subscription
            {
                Token = new SubscriptionToken(),
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption,
                Context = SynchronizationContext.Current
            };
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription.Token;
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => Equals(s.Action.Get(), subscriber));
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Token == token);
        }

        public void Publish(TPayload payload)
        {
            List<Subscription> subscriptions;
            lock (_subscriptions)
                subscriptions = _subscriptions.ToList();
            foreach (Subscription subscription in subscriptions)
            {
                var action = (Action<TPayload>)subscription.Action.Get();
                var filter = (Predicate<TPayload>)subscription.Filter?.Get();
                if (action == null || (subscription.Filter != null && filter == null))
                {
                    Unsubscribe(subscription.Token);
                    continue;
                }
                if (filter != null && !filter(payload))
                    continue;
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread when subscription.Context != null:
                        subscription.Context.Post(_ => action(payload), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            public SubscriptionToken Token;
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;
            public SynchronizationContext Context;
        }

        private sealed class DelegateReference
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _type;

            public DelegateReference(Delegate target, bool keepAlive)
            {
                if (keepAlive || target.Target == null)
                {
                    _strong = target;
                    return;
                }
                _target = new WeakReference(target.Target);
                _method = target.Method;
                _type = target.GetType();
            }

            public Delegate Get() => _strong ?? (_target.Target is object owner ? _method.CreateDelegate(_type, owner) : null);
        }
    }
}
