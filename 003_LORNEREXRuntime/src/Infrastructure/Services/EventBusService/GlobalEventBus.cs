/*
 * Wraps the static EventBus behind the IGlobalEventBus interface so it can be injected. Every call
 * forwards unchanged to the shared static state.
 */
using System;

namespace LORNEREX.Runtime.Infrastructure.Services.EventBusService
{
    public class GlobalEventBus : IGlobalEventBus
    {
        public void Subscribe(ISubscriber subscriber)
        {
            EventBus.Subscribe(subscriber);
        }

        public void RaiseEvent<TSubscriber>(Action<TSubscriber> action) where TSubscriber : ISubscriber
        {
            EventBus.RaiseEvent(action);
        }

        public void Unsubscribe(ISubscriber subscriber)
        {
            EventBus.Unsubscribe(subscriber);
        }
    }
}
