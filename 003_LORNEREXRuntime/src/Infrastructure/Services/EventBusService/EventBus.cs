/*
 * Holds a static publish/subscribe hub keyed by subscriber interface type. Subscribe files an
 * object under every interface it implements that derives from ISubscriber, excluding ISubscriber
 * itself. RaiseEvent calls an action on every object filed under exactly the requested interface.
 * While a dispatch runs, its list is marked Executing, so removals only null out slots; the next
 * RaiseEvent compacts them. All state is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAMENEX.LogService;
using UnityEngine.EventSystems;

namespace LORNEREX.Runtime.Infrastructure.Services.EventBusService
{
    public static class EventBus
    {
        private static readonly Dictionary<Type, SubscribersList<ISubscriber>> _subscribers =
            new Dictionary<Type, SubscribersList<ISubscriber>>();
        
        /// <summary>
        /// Caches the interface list per concrete type, so reflection runs only once per type.
        /// </summary>
        private static readonly Dictionary<Type, List<Type>> _subscribersCache = new Dictionary<Type, List<Type>>();
        
        public static void Subscribe(ISubscriber subscriber)
        {
            // Subscribing the same object twice adds it twice, so each event reaches it twice.
            List<Type> subscribers = GetSubscribersTypes(subscriber.GetType());

            foreach (Type type in subscribers)
            {
                if (_subscribers.ContainsKey(type))
                {
                    _subscribers[type].Add(subscriber);
                }
                else
                {
                    _subscribers[type] = new SubscribersList<ISubscriber>();
                    _subscribers[type].Add(subscriber);
                }
            }
        }

        private static List<Type> GetSubscribersTypes(Type type)
        {
            if (_subscribersCache.ContainsKey(type))
                return _subscribersCache[type];

            List<Type> subscribers = type.GetInterfaces().Where(it => typeof(ISubscriber).IsAssignableFrom(it) && it != typeof(ISubscriber)).ToList();
            _subscribersCache[type] = subscribers;
            return subscribers;
        }

        public static void RaiseEvent<TSubscriber>(Action<TSubscriber> action) where TSubscriber : ISubscriber
        {
            Type type = typeof(TSubscriber);

            // Raising an event that has no subscribers creates an empty list, so the lookup below
            // never fails.
            if (_subscribers.ContainsKey(type) == false)
                _subscribers[type] = new SubscribersList<ISubscriber>();

            SubscribersList<ISubscriber> subscribers = _subscribers[type];
            // Compacts slots nulled by removals made during an earlier dispatch before this one
            // starts.
            subscribers.Cleanup();
            subscribers.Executing = true;

            // The count is taken before the loop, so subscribers added during the dispatch are not
            // called until the next raise.
            int count = subscribers.List.Count;
            for (int i = 0; i < count; i++)
            {
                ISubscriber subscriber = subscribers.List[i];
                if (subscriber == null)
                    continue;

                // Each call is isolated: an exception is logged and the remaining subscribers
                // still receive the event.
                try
                {
                    action((TSubscriber) subscriber);
                }
                catch (Exception exception)
                {
                    LogService.Log<EventSystem>(
                        $"{exception.GetType()} took place in <color=cyan>{subscriber.GetType()}</color> on {exception.StackTrace}", LogLevel.Error);
                }
            }

            subscribers.Executing = false;
        }

        public static void Unsubscribe(ISubscriber subscriber)
        {
            // Only interface types that already have a list are touched. List.Remove clears one
            // occurrence per type.
            foreach (Type type in GetSubscribersTypes(subscriber.GetType()).Where(t => _subscribers.ContainsKey(t)))
            {
                _subscribers[type].Remove(subscriber);
            }
        }
    }
}
