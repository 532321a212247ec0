/*
 * Holds one behaviour node's editor data: its id, parent and child ids, label, entry flag, depth,
 * its commands and graph view, and a map from each command model to its view.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using RuntimeNodeEditor;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class EditorNode
    {
        public readonly string Id;
        public readonly HashSet<string> Children;
        public readonly ParseHelper.InnerCommands Commands;
        public readonly Node View;
        public readonly Dictionary<CommandModel, CommandView> CommandsViews = new Dictionary<CommandModel, CommandView>();

        public string ParentId;
        public string Label;
        public bool IsEntry;

        public ushort HierarchyLevel;

        public EditorNode(string id, string parentId, string label, bool isEntry, ushort hierarchyLevel,
            HashSet<string> children, ParseHelper.InnerCommands commands, Node view)
        {
            Id = id;
            ParentId = parentId;
            Label = label;
            Children = children;
            Commands = commands;
            View = view;
            HierarchyLevel = hierarchyLevel;
            IsEntry = isEntry;
        }

        /// <summary>
        /// Sets each command's order from its view's position among its siblings, offset by 2. The
        /// view at sibling index 2 gets Index 0, and the view at index 3 gets Index 1.
        /// </summary>
        public void UpdateCommandOrder()
        {
            foreach (var commandView in CommandsViews.Values)
                commandView.CommandModel.Data.Index = commandView.RectTransform.GetSiblingIndex() - 2;
        }
    }
}
