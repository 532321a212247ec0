using System;
using System.Reflection;

namespace LORNEREX.Runtime.Debug.Helpers
{
    /// <summary>
    /// Raises events from outside their declaring type, for debug tools that imitate what the
    /// platform would deliver.
    /// </summary>
    public static class DebugEventsHelper
    {
        private const BindingFlags StaticFieldFlags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Invokes every handler of the static field-like event eventName of type with args. An
        /// event with no handlers does nothing; an unknown event name throws.
        /// </summary>
        public static void FireStaticEvent(Type type, string eventName, object[] args)
        {
            // A field-like event keeps its handlers in a compiler-made field of the same name.
            FieldInfo field = type.GetField(eventName, StaticFieldFlags);

            if (field == null || type.GetEvent(eventName, StaticFieldFlags) == null)
            {
                throw new ArgumentException($"{type.Name} has no static event `{eventName}`", nameof(eventName));
            }

            if (field.GetValue(null) is Delegate handlers)
            {
                foreach (Delegate handler in handlers.GetInvocationList())
                {
                    handler.DynamicInvoke(args);
                }
            }
        }
    }
}
