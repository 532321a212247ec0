/*
 * Sends commands to the right list inside ParseHelper.InnerCommands: the Enter list, the Exit list
 * or the list for a named event in EventToCommandData. The model-based methods only unpack a
 * CommandModel's type, data and event name and pass them on to the type-based ones. An unknown
 * type throws ArgumentOutOfRangeException in all three operations.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public static class InnerCommandsExtensions
    {
        public static int AddCommandAsModel(this ParseHelper.InnerCommands commands, CommandModel model)
        {
            return commands.AddCommandByType(model.Type, model.Data, model.EventName);
        }
        
        public static int AddCommandByType(this ParseHelper.InnerCommands commands, ECommandType type, 
            ParseHelper.CommandData newCommand, string eventName)
        {
            switch (type)
            {
                case ECommandType.Enter:
                    commands.AddEnterCommand(newCommand);
                    // Returns Count - 1 read right after the add: a list that held two commands
                    // returns 2 once it holds three.
                    return commands.Enter.Count - 1;
                case ECommandType.Event:
                    commands.AddEventCommand(newCommand, eventName);
                    // The event's list is read with the same name used for the add, so the index
                    // refers to that event's own list.
                    return commands.EventToCommandData[eventName].Count - 1;
                case ECommandType.Exit:
                    commands.AddExitCommand(newCommand);
                    return commands.Exit.Count - 1;
            }

            // Reached only for a type value outside the three cases.
            throw new ArgumentOutOfRangeException();
        }

        public static void RemoveCommandAsModel(this ParseHelper.InnerCommands commands, CommandModel model)
        {
            // For Enter and Exit models the event name is passed on but not used; only the command
            // data picks what is removed.
            commands.RemoveCommandByType(model.Type, model.Data, model.EventName);
        }
        
        public static void RemoveCommandByType(this ParseHelper.InnerCommands commands, ECommandType type, 
            ParseHelper.CommandData command, string eventName)
        {
            switch (type)
            {
                case ECommandType.Enter:
                    commands.RemoveEnterCommand(command);
                    break;
                case ECommandType.Event:
                    commands.RemoveEventCommand(command, eventName);
                    break;
                case ECommandType.Exit:
                    commands.RemoveExitCommand(command);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        public static List<ParseHelper.CommandData> GetCommandsListForType(
            this ParseHelper.InnerCommands commands, ECommandType type, string eventName)
        {
            // Only Event needs the event name to find its list; Enter and Exit ignore it.
            return type switch
            {
                ECommandType.Enter => commands.Enter,
                ECommandType.Event => commands.EventToCommandData[eventName],
                ECommandType.Exit => commands.Exit,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
