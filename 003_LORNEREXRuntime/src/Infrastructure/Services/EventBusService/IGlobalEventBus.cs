/*
 * Lets subscribers register and unregister. RaiseEvent takes an action typed by a subscriber
 * interface constrained to ISubscriber.
 */
using System;

namespace LORNEREX.Runtime.Infrastructure.Services.EventBusService
{
    public interface IGlobalEventBus 
    {
        void Subscribe(ISubscriber subscriber);
        void RaiseEvent<TSubscriber>(Action<TSubscriber> action) where TSubscriber : ISubscriber;
        void Unsubscribe(ISubscriber subscriber);
    }
}
