// Replaces the outside library Caliburn.Micro (not served by any package registry): the event aggregator.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IHandle<in TMessage>
    {
        void Handle(TMessage message);
    }

    public class EventAggregator
    {
        private readonly List<WeakReference> _subscribers = new List<WeakReference>();

        /// <summary>
        /// A null subscriber is not rejected here, unlike Caliburn.Micro, which throws
        /// ArgumentNullException.
        /// </summary>
        public void Subscribe(object subscriber)
        {
            lock (_subscribers)
            {
                if (!_subscribers.Any(reference => reference.Target == subscriber))
                    _subscribers.Add(new WeakReference(subscriber));
            }
        }

        public void PublishOnCurrentThread(object message)
        {
            object[] subscribers;
            lock (_subscribers)
            {
                _subscribers.RemoveAll(reference => !reference.IsAlive);
                subscribers = _subscribers.Select(reference => reference.Target).Where(target => target != null).ToArray();
            }
            foreach (var subscriber in subscribers)
            {
                var handlers = subscriber.GetType().GetInterfaces().Where(type => type.IsGenericType
                    && type.GetGenericTypeDefinition() == typeof(IHandle<>)
                    && type.GetGenericArguments()[0].IsInstanceOfType(message));
                foreach (var handler in handlers)
                    handler.GetMethod("Handle").Invoke(subscriber, new[] { message });
            }
        }
    }
}
