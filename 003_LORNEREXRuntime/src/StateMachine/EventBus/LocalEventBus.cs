using System;
using System.Collections.Generic;

namespace LORNEREX.Runtime.StateMachine.EventBus
{
    /// <summary>
    /// Идея шины в том, что можно подписаться на событие и организовать
    /// механизм реагирования, который будет работать по следующему принципу:
    /// если состояние обработало событие - оно останавливает процесс выполнения
    /// общих транзакций. { Translation [A->B, A->C, A->D] if State A receive event D from A - transition A->B and A->T will not work
    /// ни к одному указанному состоянию не будет совершен переход}
    /// </summary>
    public class LocalEventBus
    {
        /// <summary>
        /// One dictionary per SubscriberType, indexed by its int value, with slots for 0 and 1
        /// only.
        /// </summary>
        private readonly Dictionary<string, List<ISubscriber>>[] _events =
        {
            new (),
            new ()
        };
        
        public void Subscribe(string eventName, ISubscriber subscriber, SubscriberType type)
        {
            if (!_events[(int)type].ContainsKey(eventName))
            {
                _events[(int)type].Add(eventName, new List<ISubscriber>(1));
            }

            if (_events[(int)type].TryGetValue(eventName, out var subscribes))
            {
                // The newest subscriber is inserted first, so it receives the event before older
                // ones.
                subscribes.Insert(0, subscriber);
                return;
            }
            throw new Exception("Cant add new event " + eventName);
        }

        public void Unsubscribe(string eventName, ISubscriber subscriber, SubscriberType type)
        {
            if (!_events[(int)type].ContainsKey(eventName))
            {
                return;
            }
            
            if (_events[(int)type].TryGetValue(eventName, out var subscribes))
            {
                subscribes.Remove(subscriber);
            }
        }

        public void InvokeEvent(string eventName, string value = "")
        {
            // State subscribers run before transition subscribers. A subscriber that handles the
            // event stops the rest of its own type's list, and a state that handles it stops the
            // transitions.
            if (!InvokeEventForSubscribeType(eventName, value, SubscriberType.State))
                InvokeEventForSubscribeType(eventName, value, SubscriberType.Transition);
        }
        
        private bool InvokeEventForSubscribeType(string eventName, string value, SubscriberType type)
        {
            if (_events[(int)type].TryGetValue(eventName, out var subscribes) == false)
                return false;
            
            // Iterating over a copy lets a subscriber subscribe or unsubscribe from inside
            // Receive.
            var list = subscribes.GetRange(0, subscribes.Count);
            foreach (var subscriber in list)
            {
                if (subscriber.Receive(value))
                    return true;
            }
            return false;
        }
    }
}
