/*
 * Turns InnerCommands and TransitionData back into the line format StateParseHelper reads. State
 * text is written as an entry header and its commands, then each event header with its commands,
 * then an exit header. AppendLine ends lines with the platform newline; the parser's split on '\n'
 * followed by Trim accepts both forms.
 */
using System.Collections.Generic;
using System.Text;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;
using ModestTree;

namespace LORNEREX.Runtime.StateMachine.HSM.Utilities
{
    public static class StateToInnerTextHelper
    {
        private const string Enter = "entry/";
        private const string Exit = "exit/";

        /// <summary>
        /// Entry and exit headers are written even when their lists are empty, so an empty
        /// InnerCommands still yields "entry/" and "exit/" lines, which parse back to no commands.
        /// </summary>
        public static string Convert(InnerCommands innerCommands)
        {
            StringBuilder innerText = new StringBuilder();
            AddEntry(innerText, innerCommands);
            AddEventCommand(innerText, innerCommands);
            AddExit(innerText, innerCommands);
            return innerText.ToString();
        }

        /// <summary>
        /// Example: event "OnHit", condition "hp&lt;3" and one command give the lines "OnHit/",
        /// "[hp&lt;3]" and "Fx.Spawn(spark)". The condition line is omitted when empty, matching
        /// ParseTransition's empty default.
        /// </summary>
        public static string Convert(TransitionData transition)
        {
            StringBuilder innerText = new StringBuilder();
            innerText.AppendLine(transition.EventName + "/");

            if (!transition.Condition.IsNullOrEmpty())
                innerText.AppendLine("[" + transition.Condition + "]");

            if (transition.Commands != null)
                AddCommands(innerText, transition.Commands);
            
            return innerText.ToString();
        }
        
        private static void AddEntry(StringBuilder builder, InnerCommands innerCommands)
        {
            builder.AppendLine(Enter);
            AddCommands(builder, innerCommands.Enter);
        }
        
        private static void AddEventCommand(StringBuilder builder, InnerCommands innerCommands)
        {
            if(innerCommands.EventToCommandData == null)
                return;
            
            // Events are written in dictionary enumeration order. Parse does not depend on that
            // order.
            foreach (var (eventName, commands) in innerCommands.EventToCommandData)
            {
                builder.AppendLine(FormatEventName(eventName));
                AddCommands(builder, commands);
            }
        }
        
        private static void AddExit(StringBuilder builder, InnerCommands innerCommands)
        {
            builder.AppendLine(Exit);
            AddCommands(builder, innerCommands.Exit);
        }
        
        private static void AddCommands(StringBuilder builder, List<CommandData> commands)
        {
            if (commands == null || commands.IsEmpty())
                return;
            
            foreach (CommandData commandData in commands)
                builder.AppendLine($"{commandData.Module}.{commandData.Command}({commandData.Parameters})");
        }
        
        private static string FormatEventName(string eventName) =>
            eventName + '/';
    }
}
