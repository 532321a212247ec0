/*
 * Helpers for hierarchical state ids and for converting state data to and from text and XML. The
 * id helpers treat an id as segments joined by LevelDelimiter. The parse and convert methods only
 * forward to ParseHelper and StateToInnerTextHelper.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.FsmConvertor;

namespace LORNEREX.Runtime.StateMachine.HSM.Utilities
{
    public static class HsmUtility
    {
        /// <summary>
        /// This is a mutable static field, not a constant, so changing it changes how every id is
        /// split.
        /// </summary>
        public static string LevelDelimiter = "::";

        
        private static bool IsCurrent(string current, string next) => current == next;

        /// <summary>
        /// An id counts as a parent only of strictly longer ids whose leading segments all match,
        /// so equal ids return false. Example: n0 against n0::n1 splits into [n0] and [n0, n1] and
        /// returns true. n1 against n0::n1 fails on the first segment.
        /// </summary>
        public static bool IsParentOfNextState(string parent, string next)
        {
            if (next.Length <= parent.Length) return false;


            var parentId = parent.Split(LevelDelimiter);
            var nextId = next.Split(LevelDelimiter);

            for (var i = 0; i < parentId.Length; i++)
            {
                if (parentId[i] != nextId[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Counts 'n' characters, so n0::n1 gives 2. This equals the nesting depth only when each
        /// segment holds exactly one 'n'.
        /// </summary>
        public static int GetLayout(string id) => id.Count(ch => ch == 'n');

        public static ParseHelper.InnerCommands ParseCommands(string innerStateText) =>
            ParseHelper.StateParseHelper.Parse(innerStateText);

        public static StateMetaData ParseMetaData(XElement element, XmlNames names) =>
            ParseHelper.StateMetaDataParseHelper.Parse(element, names);

        public static ParseHelper.InnerTransition ParseTransition(string innerTransitionText) =>
            ParseHelper.StateParseHelper.ParseTransition(innerTransitionText);


        public static XElement ConvertMetaDataToElement(StateMetaData metaData, XmlNames names) =>
            ParseHelper.StateMetaDataParseHelper.Convert(metaData, names);


        public static string ConvertInnerCommandToString(ParseHelper.InnerCommands innerCommands)
        {
            return StateToInnerTextHelper.Convert(innerCommands);
        }

        public static string ConvertTransitionDataToString(TransitionData transitionData)
        {
            return StateToInnerTextHelper.Convert(transitionData);
        }
    }
}
