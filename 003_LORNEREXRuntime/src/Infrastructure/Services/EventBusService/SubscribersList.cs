/*
 * Stores the subscribers for one event type and supports removal in the middle of iteration.
 * EventBus sets Executing around each dispatch. While that flag is set, Remove replaces the entry
 * with null instead of shifting indices.
 */
using System.Collections.Generic;

namespace LORNEREX.Runtime.Infrastructure.Services.EventBusService
{
    public class SubscribersList<TSubscriber> where TSubscriber : class
    {
        public readonly List<TSubscriber> List = new List<TSubscriber>();

        private bool _needsCleanUp;
        public bool Executing;

        public void Add(TSubscriber subscriber)
        {
            List.Add(subscriber);
        }

        public void Remove(TSubscriber subscriber)
        {
            // Nulling the slot keeps the indices stable for the loop in progress, which skips null
            // entries.
            if (Executing)
            {
                var subscriberIndex = List.IndexOf(subscriber);

                if (subscriberIndex >= 0)
                {
                    _needsCleanUp = true;
                    List[subscriberIndex] = null;
                }
            }
            else
            {
                List.Remove(subscriber);
            }
        }

        /// <summary>
        /// Runs only after a deferred removal. It drops every null slot in a single pass and clears
        /// the flag.
        /// </summary>
        public void Cleanup()
        {
            if (_needsCleanUp == false)
                return;

            List.RemoveAll(s => s == null);
            _needsCleanUp = false;
        }
    }
}
