/*
 * Converts between handler event names and command types: "Entry" and "Exit" map to their own
 * types and every other name maps to Event.
 */
using System;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public static class CommandTypeHelper
    {
        public static ECommandType EventToType(string eventName)
        {
            return eventName switch
            {
                "Entry" => ECommandType.Enter,
                "Exit" => ECommandType.Exit,
                _ => ECommandType.Event,
            };
        }

        public static string TypeToEvent(ECommandType type)
        {
            return type switch
            {
                ECommandType.Enter => "Entry",
                ECommandType.Event => string.Empty,
                ECommandType.Exit => "Exit",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
        }
    }
}
