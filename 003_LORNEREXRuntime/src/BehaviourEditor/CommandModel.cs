/*
 * Pairs a parsed command with the handler it belongs to: Entry, Exit or a named event.
 * FromAnyEvent maps event names to types the same way as CommandTypeHelper.EventToType.
 * InnerCommandsExtensions later uses Type and EventName to pick the list that the command lives
 * in.
 */
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;
namespace LORNEREX.Runtime.BehaviourEditor
{
    using StateMachine.HSM.Utilities;

    public sealed class CommandModel
    {
        public readonly ECommandType Type;
        public readonly string EventName;
        public readonly ParseHelper.CommandData Data;

        public CommandModel(ECommandType type, ParseHelper.CommandData data, string eventName)
        {
            Type = type;
            EventName = eventName;
            Data = data;
        }

        public static CommandModel FromAnyEvent(ParseHelper.CommandData data, string eventName)
        {
            // Only the exact, case-sensitive strings "Entry" and "Exit" pick the special types.
            // Any other name, null included, falls to default and becomes an Event command.
            switch (eventName)
            {
                case "Entry":
                    return FromEnter(data);
                case "Exit":
                    return FromExit(data);
                default:
                    return FromEvent(data, eventName);
            }
        }

        public static CommandModel FromEnter(ParseHelper.CommandData data)
        {
            // The event name is fixed here, so Enter and Exit models always carry "Entry" and
            // "Exit" no matter what the caller passed.
            return new CommandModel(ECommandType.Enter, data, "Entry");
        }

        public static CommandModel FromExit(ParseHelper.CommandData data)
        {
            return new CommandModel(ECommandType.Exit, data, "Exit");
        }

        public static CommandModel FromEvent(ParseHelper.CommandData data, string eventName)
        {
            return new CommandModel(ECommandType.Event, data, eventName);
        }
    }
}
