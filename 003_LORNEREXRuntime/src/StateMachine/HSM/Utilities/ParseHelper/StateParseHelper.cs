/*
 * Parses the inner text of a state and of a transition into command data. Parse reads the text
 * line by line. A header line ("entry/", "exit/", or any other line ending in '/') selects the
 * section, and each following "Module.Command(params)" line is added to that section through
 * InnerCommands. ParseTransition reads an event header on the first line, then at most one
 * bracketed condition and any number of command lines. TrySplitCondition breaks a condition string
 * at its operator. CommandData equality uses the three text fields, while sorting uses only Index.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper
{
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// Equality and hashing use Module, Command and Parameters and ignore Index. CompareTo uses
    /// only Index, so equal commands can sort apart, and unequal ones can tie.
    /// </summary>
    [Serializable]
    public class CommandData : IEquatable<CommandData>, IComparable<CommandData>
    {
        public string Module;
        public string Command;
        public string Parameters;
        /// <summary>
        /// Sort key only; the constructor leaves it at 0.
        /// </summary>
        public int Index;

        public CommandData(string module, string command, string parameters)
        {
            Module = module;
            Command = command;
            Parameters = parameters;
        }

        public override string ToString() => Module + ", " + Command + ", " + Parameters;

        /// <summary>
        /// Static object.Equals handles null on either side before calling the override, so
        /// comparing two nulls gives true.
        /// </summary>
        public static bool operator ==(CommandData left, CommandData right) => Equals(left, right);

        public static bool operator !=(CommandData left, CommandData right) => !Equals(left, right);

        public bool Equals(CommandData other)
        {
            if (other is null) return false;

            if (ReferenceEquals(this, other))
                return true;

            return Module == other.Module && Command == other.Command && Parameters == other.Parameters;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (ReferenceEquals(this, obj))
                return true;
            
            // The exact type check means an instance of a subclass never equals a base instance,
            // even with the same fields.
            return obj.GetType() == GetType() && Equals((CommandData)obj);
        }

        public int CompareTo(CommandData other) => Index.CompareTo(other.Index);

        /// <summary>
        /// Hashes the same three fields Equals compares, so equal commands hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Module, Command, Parameters);
    }

    /// <summary>
    /// Groups commands into enter, exit and per-event lists, and keeps TotalCommands as a running
    /// count that each add and remove call moves by one.
    /// </summary>
    [Serializable]
    public class InnerCommands
    {
        /// <summary>
        /// Stays equal to the sum of all list sizes only while every remove call targets a command
        /// that is present, because the counter changes whatever List.Remove returns.
        /// </summary>
        public int TotalCommands { get; private set; }

        [field: SerializeField] public List<CommandData> Enter { get; private set; } = new List<CommandData>();
        [field: SerializeField] public List<CommandData> Exit { get; private set; } = new List<CommandData>();
        public Dictionary<string, List<CommandData>> EventToCommandData { get; private set; } = new Dictionary<string, List<CommandData>>();

        public void AddEnterCommand(CommandData commandData)
        {
            TotalCommands++;
            Enter.Add(commandData);
        }

        public void AddExitCommand(CommandData commandData)
        {
            TotalCommands++;
            Exit.Add(commandData);
        }

        /// <summary>
        /// An empty name is rejected before the counter changes, so a throw leaves the count
        /// intact. An event's list is created on its first command.
        /// </summary>
        public void AddEventCommand(CommandData commandData, string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                throw new ArgumentException("EventName is empty or null");
            }

            TotalCommands++;
            
            if(!EventToCommandData.ContainsKey(eventName))
                EventToCommandData.Add(eventName, new List<CommandData>());

            EventToCommandData[eventName].Add(commandData);
        }

        public void RemoveEnterCommand(CommandData commandData)
        {
            TotalCommands--;
            Enter.Remove(commandData);
        }

        public void RemoveExitCommand(CommandData commandData)
        {
            TotalCommands--;
            Exit.Remove(commandData);
        }

        /// <summary>
        /// An unknown event throws. A list emptied by removals stays in the dictionary under its
        /// event name.
        /// </summary>
        public void RemoveEventCommand(CommandData commandData, string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                throw new ArgumentException("EventName is empty or null");
            }

            if (!EventToCommandData.ContainsKey(eventName))
                throw new ArgumentException($"InnerCommands doesn't contains commands on {eventName}, but trying to remove");

            TotalCommands--;
            EventToCommandData[eventName].Remove(commandData);
        }

        /// <summary>
        /// Orders each list by Index through CompareTo. List.Sort is unstable, so commands with
        /// equal Index may change relative order.
        /// </summary>
        public void SortAllCommands()
        {
            Enter.Sort();
            Exit.Sort();

            foreach (List<CommandData> commands in EventToCommandData.Values)
            {
                commands.Sort();
            }
        }
    }

    /// <summary>
    /// Parsed transition text: event name, optional condition (empty string when absent) and the
    /// commands run on the transition.
    /// </summary>
    [Serializable]
    public class InnerTransition : IEquatable<InnerTransition>
    {
        public string EventName;
        public List<CommandData> Commands = new List<CommandData>();
        public string Condition = "";

        /// <summary>
        /// Compares the fields in order and logs the first difference found with Debug.Log.
        /// Commands are matched position by position with CommandData's !=, so two lists holding
        /// the same commands in a different order are unequal.
        /// </summary>
        public static bool operator ==(InnerTransition left, InnerTransition right)
        {
            if (left.EventName != right.EventName)
            {
                Debug.Log($"different event names {left.EventName} {right.EventName}");
                return false;
            }
            if (left.Condition != right.Condition)
            {
                Debug.Log($"different conditions {left.Condition} {right.Condition}");
                return false;
            }
            
            if (left.Commands.Count != right.Commands.Count)
            {
                Debug.Log($"different count of commands {left.Commands.Count} {right.Commands.Count}");
                return false;
            }

            for (var index = 0; index < left.Commands.Count; index++)
            {
                if (left.Commands[index] != right.Commands[index])
                {
                    Debug.Log($"different commands {left.Commands[index]} and {right.Commands[index]}");
                    return false;
                }
            }
            return true;
        }

        public static bool operator !=(InnerTransition left, InnerTransition right) => !(left == right);

        public bool Equals(InnerTransition other)
        {
            if (other is null) return false;

            if (ReferenceEquals(this, other))
                return true;

            // object.Equals on two List instances compares references, so two separately built
            // transitions with identical commands are unequal here while == reports them equal.
            return EventName == other.EventName && Equals(Commands, other.Commands) && Condition == other.Condition;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj.GetType() == GetType() && Equals((InnerTransition)obj);
        }

        /// <summary>
        /// Uses the list reference in the hash, matching the reference comparison in Equals.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(EventName, Commands, Condition);
    }

    public abstract class StateParseHelper
    {
        /// <summary>
        /// Header markers must match a whole trimmed line exactly; "Entry/" would be read as an
        /// event named "Entry".
        /// </summary>
        private const string Enter = "entry/";
        private const string Exit = "exit/";
        private static readonly string[] ConditionOperations =
        {
            OperationNames.LessOrEqual, OperationNames.GreaterOrEqual, OperationNames.Equal,
            OperationNames.NotEqual, OperationNames.Less, OperationNames.Greater
        };

        /// <summary>
        /// Example: "entry/\nAudio.Play(click)\nOnHit/\nFx.Spawn(spark)\nexit/" gives one enter
        /// command, one command under "OnHit" and no exit commands. A command line before any
        /// header throws ArgumentOutOfRangeException.
        /// </summary>
        public static InnerCommands Parse(string innerText)
        {
            var resultCommands = new InnerCommands();
            
            string[] lines = innerText.Split('\n');
            LineType currentType = LineType.None;
            string currentEventName = "";
            
            for (var lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                // Trim also removes the '\r' that CRLF text leaves after splitting on '\n'.
                string text = lines[lineIndex].Trim();
                LineType lineType = GetLineType(text);

                if (lineType == LineType.None)
                    continue;
                
                if (lineType == LineType.Command)
                {
                    CommandData command = ParseCommand(text);

                    switch (currentType)
                    {
                        case LineType.Enter:
                            resultCommands.AddEnterCommand(command);
                            // continue skips the header update below, so the current section
                            // carries over to every command until the next header.
                            continue;
                        case LineType.Exit:
                            resultCommands.AddExitCommand(command);
                            continue;
                        case LineType.EventName:
                            resultCommands.AddEventCommand(command, currentEventName);
                            continue;
                        default:
                            throw new ArgumentOutOfRangeException("Incorrect Current type of line");
                    }
                }
                
                // Reached only for header lines. Entry and exit headers switch the section; an
                // event header also stores its name without the trailing '/'.
                currentType = lineType;
                if (currentType == LineType.EventName)
                    currentEventName = GetEventName(text);
            }
            
            return resultCommands;
        }

        /// <summary>
        /// Null or empty text gives a transition with a null EventName, an empty condition and no
        /// commands. TrimEnd strips every trailing '/', so "OnHit//" becomes "OnHit".
        /// </summary>
        public static InnerTransition ParseTransition(string innerText)
        {
            if (string.IsNullOrEmpty(innerText))
                return new InnerTransition();
            
            var transition = new InnerTransition();
            string[] lines = innerText.Split('\n');
            transition.EventName = lines[0].Trim().TrimEnd('/');
            string line = "";
            
            for (int index = 1; index < lines.Length; index++)
            {
                line = lines[index].Trim();
                
                if (string.IsNullOrEmpty(line))
                    continue;
                
                // A line wrapped in brackets is the condition, and a second one throws. Any other
                // non-empty line must be a command or ParseCommand throws.
                if (IsConditionTransition(line))
                {
                    if (!string.IsNullOrEmpty(transition.Condition))
                        throw new Exception("inner test of transition have more then one condition");
                    
                    // Removes the first and last characters: "[hp<3]" becomes "hp<3".
                    transition.Condition = line.Substring(1, line.Length - 1 - 1);
                    continue;
                }
                
                transition.Commands.Add(ParseCommand(line));
            }
            
            return transition;
        }
        
        /// <summary>
        /// Splits a condition such as "Timer.Value >= 3" at its operator; two-character operators
        /// are tried first, so "&lt;=" is not read as "&lt;". False when an operand is missing.
        /// </summary>
        public static bool TrySplitCondition(string condition, out string left, out string operation, out string right)
        {
            foreach (string candidate in ConditionOperations)
            {
                // An index of 0 means the operator starts the string with no left operand, so the
                // next candidate is tried.
                int index = condition?.IndexOf(candidate, StringComparison.Ordinal) ?? -1;
                if (index <= 0)
                    continue;

                left = condition.Substring(0, index).Trim();
                operation = candidate;
                right = condition.Substring(index + candidate.Length).Trim();
                // Returns at the first candidate found past position 0, even when an operand is
                // empty, without trying later candidates.
                return left.Length > 0 && right.Length > 0;
            }

            left = operation = right = null;
            return false;
        }

        /// <summary>
        /// The checks run in order: empty, then exact entry or exit, then any line not ending in
        /// '/' is a command, else an event header. So "entry" without a slash counts as a command
        /// line.
        /// </summary>
        private static LineType GetLineType(string line)
        {
            if (string.IsNullOrEmpty(line))
                return LineType.None;
            
            if (line == Enter)
                return LineType.Enter;
            
            if (line == Exit)
                return LineType.Exit;
            
            if (line[^1] != '/')
                return LineType.Command;
            
            return LineType.EventName;
        }

        private static CommandData ParseCommand(string line)
        {
            string moduleName = "";
            string commandName = "";
            string parameters = "";

            // Splits at the first '.' and the first '('. "Audio.Play(click, 2)" gives module
            // "Audio", command "Play" and parameters "click, 2". A '(' before the first '.' makes
            // the command length negative, and Substring throws.
            int dotIndex = line.IndexOf('.');
            int openParanthesesIndex = line.IndexOf('(');

            if (dotIndex == -1)
            {
                throw new Exception("dont find module name and command for " + line);
            }
            
            if (openParanthesesIndex == -1)
            {
                throw new Exception("dont find parameters");
            }
            
            moduleName = line[..dotIndex];
            commandName = line.Substring(dotIndex + 1, openParanthesesIndex - dotIndex - 1);
            // Drops the last character whatever it is, taking it to be ')'.
            parameters = line.Substring(openParanthesesIndex + 1, line.Length - openParanthesesIndex - 2);

            return new CommandData(moduleName, commandName, parameters);
        }

        /// <summary>
        /// Removes only the single trailing '/' that GetLineType matched.
        /// </summary>
        private static string GetEventName(string line) =>
            line[..^1];

        /// <summary>
        /// Callers pass only non-empty trimmed lines, so both indexes exist.
        /// </summary>
        private static bool IsConditionTransition(string line) =>
            line[0] == '[' && line[^1] == ']';
    }
}
