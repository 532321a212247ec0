/*
 * Rewrites the labels of a graphml document in place. Process walks every state node and every
 * edge and takes the label that holds the commands or the transition text. It parses that text
 * with HsmUtility, translates the names, parameters and conditions, and writes the text back only
 * when something differs. State labels and edge labels go through separate translators that share
 * TranslateCommand and TranslateName. An error in one label is logged and leaves only that label
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    /// <summary>
    /// Brings the text of a graph saved before MinimalPlatformVersion (or by the former game) up to
    /// date: legacy names and the Russian parameter words are replaced by the current ones, and
    /// conditions are written as "left op right", the only form the editor reads back. Only labels
    /// that change are rewritten; a label that does not parse is left as it is.
    /// </summary>
    public class GraphContentTranslator : IGraphContentProcessor
    {
        /// <summary>
        /// Maps full legacy "Module.Command" or variable names to the current ones. It is applied
        /// alike to command names, event names and condition operands.
        /// </summary>
        private static readonly Dictionary<string, string> LegacyNames = new Dictionary<string, string>
        {
            { "МодульДвижения.ДистанцияПоПоследнейКоманде", VariableNames.Navigation.LastMoveDistance },
        };

        /// <summary>
        /// Matched only against the whole trimmed parameter text, so a legacy word inside a longer
        /// parameter list is kept as it is.
        /// </summary>
        private static readonly Dictionary<string, string> LegacyParameters = new Dictionary<string, string>
        {
            { "макс", Parameter.Max },
            { "мин", Parameter.Min },
            { "красный", Parameter.Red },
            { "зеленый", Parameter.Green },
            { "зелёный", Parameter.Green },
            { "синий", Parameter.Blue },
        };

        private readonly XmlNames _xmlNames;

        public Version MinimalPlatformVersion { get; } = new Version(1, 0, 0);

        public GraphContentTranslator(XmlNames xmlNames)
        {
            _xmlNames = xmlNames;
        }

        public void Process(XDocument root)
        {
            // Descendants also reaches states nested inside group nodes, so every level of the
            // hierarchy is translated.
            foreach (XElement node in root.Descendants(_xmlNames.StateName))
            {
                XElement commandsLabel = GetCommandsLabel(node);
                if (commandsLabel != null)
                    TryRewrite(commandsLabel, TranslateState);
            }

            foreach (XElement edge in root.Descendants(_xmlNames.EdgeName))
            {
                // Only the first label of each edge is read, and an edge without a label is
                // skipped.
                XElement label = edge.Descendants(_xmlNames.EdgeLabelName).FirstOrDefault();
                if (label != null)
                    TryRewrite(label, TranslateTransition);
            }
        }

        /// <summary>
        /// The second label of a node's own shape, found as XmlToHsmDataConvertor finds it.
        /// </summary>
        private XElement GetCommandsLabel(XElement node)
        {
            // A node holding its own graph is a group node, so its shape element has a different
            // name from a plain node's. A node with fewer than two labels yields null and is
            // skipped.
            XName shapeName = node.Element(_xmlNames.GraphName) != null ? _xmlNames.GroupNode : _xmlNames.GenericNode;
            return node.Descendants(shapeName).FirstOrDefault()?.Elements(_xmlNames.LabelName).ElementAtOrDefault(1);
        }

        private static void TryRewrite(XElement label, Func<string, string> translate)
        {
            // Exceptions from parsing or translating are caught for each label, so one broken
            // label does not stop the rest of the document. A null result means nothing changed
            // and leaves the label alone.
            try
            {
                string text = translate(label.Value);
                if (text != null)
                    label.Value = text;
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogWarning($"Graph label is kept as it is: {exception.Message}");
            }
        }

        /// <summary>
        /// Returns null when nothing changes.
        /// </summary>
        private static string TranslateState(string text)
        {
            ParseHelper.InnerCommands commands = HsmUtility.ParseCommands(text);
            bool changed = false;

            // The commands are changed in place, so the same objects placed into the rebuilt set
            // below already carry the new names.
            foreach (ParseHelper.CommandData command in commands.Enter.Concat(commands.Exit)
                         .Concat(commands.EventToCommandData.Values.SelectMany(list => list)))
            {
                changed |= TranslateCommand(command);
            }

            // The set is rebuilt rather than edited because event names are the keys of
            // EventToCommandData and may change.
            var translated = new ParseHelper.InnerCommands();
            foreach (var command in commands.Enter)
            {
                translated.AddEnterCommand(command);
            }

            foreach (var (eventName, eventCommands) in commands.EventToCommandData)
            {
                string newEventName = TranslateName(eventName);
                changed |= newEventName != eventName;
                foreach (var command in eventCommands)
                {
                    translated.AddEventCommand(command, newEventName);
                }
            }

            foreach (var command in commands.Exit)
            {
                translated.AddExitCommand(command);
            }

            return changed ? HsmUtility.ConvertInnerCommandToString(translated) : null;
        }

        private static string TranslateTransition(string text)
        {
            ParseHelper.InnerTransition transition = HsmUtility.ParseTransition(text);
            bool changed = false;

            foreach (var command in transition.Commands)
            {
                changed |= TranslateCommand(command);
            }

            string eventName = TranslateName(transition.EventName);
            string condition = TranslateCondition(transition.Condition);
            // A condition whose spacing differs from the "left op right" output counts as a
            // change, so such labels are rewritten even when they hold no legacy names.
            changed |= eventName != transition.EventName || condition != transition.Condition;

            return changed
                ? HsmUtility.ConvertTransitionDataToString(new TransitionData(null, null, eventName, condition, transition.Commands))
                : null;
        }

        private static bool TranslateCommand(ParseHelper.CommandData command)
        {
            // The module and command are joined so that one legacy entry can replace both at once,
            // then split again at the first dot. For example, a result "A.B.C" splits into module
            // "A" and command "B.C".
            string fullName = TranslateName(command.Module + "." + command.Command);
            int dotIndex = fullName.IndexOf('.');
            string module = fullName.Substring(0, dotIndex);
            string name = fullName.Substring(dotIndex + 1);
            string parameters = LegacyParameters.TryGetValue(command.Parameters.Trim(), out string parameter)
                ? parameter
                : command.Parameters;

            bool changed = module != command.Module || name != command.Command || parameters != command.Parameters;
            command.Module = module;
            command.Command = name;
            command.Parameters = parameters;
            return changed;
        }

        /// <summary>
        /// "Timer.Value>3" becomes "Timer.Value > 3", with legacy variable names replaced.
        /// </summary>
        private static string TranslateCondition(string condition)
        {
            // Text that does not split into three parts is returned unchanged, so it never counts
            // as a change.
            if (!ParseHelper.StateParseHelper.TrySplitCondition(condition, out string left, out string operation, out string right))
                return condition;

            return $"{TranslateName(left)} {operation} {TranslateName(right)}";
        }

        private static string TranslateName(string name)
        {
            // Null and unknown names pass through unchanged.
            return name != null && LegacyNames.TryGetValue(name, out string current) ? current : name;
        }
    }
}
