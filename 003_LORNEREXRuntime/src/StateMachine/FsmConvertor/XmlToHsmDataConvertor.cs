/*
 * Turns a graph document into HsmData. Each node that is not a meta state becomes a StateData, and
 * group nodes recurse into their nested graph. Each node takes its outgoing edges from the
 * top-level graph as transitions, and HsmUtility parses labels and edge texts. The entry point
 * node is found along the way; the target of its first outgoing edge becomes EnterNode, and the
 * node is then dropped from the top-level list. The root graph and entry id live in fields that
 * each Convert call overwrites.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public class XmlToHsmDataConvertor : IXmlToHsmDataConvertor
    {
        private readonly XmlNames _xmlNames;
        private readonly IGraphMetaDataInjector _metaDataInjector;
        
        private string _enterPointId;
        
        private XElement _graph;

        public XmlToHsmDataConvertor(XmlNames xmlNames, IGraphMetaDataInjector metaDataInjector)
        {
            _xmlNames = xmlNames;
            _metaDataInjector = metaDataInjector;
        }

        public HsmData Convert(string graphml)
        {
            var xRoot = XElement.Parse(graphml);
            return Convert(xRoot);
        }

        /// <summary>
        /// Order matters: CreateHsmData records the entry id while building nodes, SetStartNode
        /// then reads it, and the entry node is removed last. _graph must be set first, because
        /// GetLines reads it for nested nodes too.
        /// </summary>
        public HsmData Convert(XElement root)
        {
            _graph = root.Element(_xmlNames.GraphName);
            // A document without an entry point must not take the previous document's one.
            _enterPointId = null;
            var stateMachine = CreateHsmData(_graph);
            var schemeName = root.Attribute(_xmlNames.SchemeName)?.Value;
            stateMachine.Name = schemeName;
            stateMachine.EnterNode = SetStartNode();
            stateMachine.EntryNodePosition = GetEntryNodePosition(root);
            RemoveEnterPoint(stateMachine);
            return stateMachine;
        }

        private HsmData CreateHsmData(XElement parentElement)
        {
            var stateMachine = new HsmData();
            var nodes = new List<StateData>();
            // Nodes the injector reports as meta states are skipped here and at every nested
            // level.
            foreach (var state in parentElement.Elements(_xmlNames.StateName).Where(state => !_metaDataInjector.IsMetaState(state)))
            {
                nodes.Add(CreateNode(state));
            }

            stateMachine.Nodes = nodes;
            return stateMachine;
        }

        private StateData CreateNode(XElement xElement)
        {
            var isGroupNode = IsGroupNode(xElement);
            
            var id = xElement.Attribute(_xmlNames.StateIdName)?.Value;

            var name = isGroupNode ? _xmlNames.GroupNode : _xmlNames.GenericNode;
            var (label, innerCommand) = 
                GetLabels(xElement, name);

            // Any node marked as an entry, nested ones included, overwrites the id, so the last
            // one read wins.
            if (IsEnterPoint(xElement))
            {
                _enterPointId = id;
            }
            
            HsmData state = null;
            if (isGroupNode)
            {
                var graph = xElement.Element(_xmlNames.GraphName);
                state = CreateHsmData(graph);
            }

            // Edges come from the top-level graph even for nested states, matched by source id.
            var transitions = GetLines(id);
            var commands = HsmUtility.ParseCommands(innerCommand);
            var metaData = HsmUtility.ParseMetaData(xElement, _xmlNames);
            return new StateData(id, label, commands, transitions, metaData, state);
        }

        private List<TransitionData> GetLines(string id)
        {
            var transitions = new List<TransitionData>();
            
            foreach (var line in _graph.Elements(_xmlNames.EdgeName).Where(element => 
                         element.Attribute(_xmlNames.FromNodeName).Value == id))
            {
                var fromNode = line.Attribute(_xmlNames.FromNodeName).Value;
                var toNode = line.Attribute(_xmlNames.ToNodeName).Value;
                // When the edge has no EdgeLabel, the null label text is passed to ParseTransition
                // as is.
                var transitionLine = line.Descendants(_xmlNames.EdgeLabelName).FirstOrDefault()?.Value;
                var innerTransition = HsmUtility.ParseTransition(transitionLine);
                transitions.Add(
                    new TransitionData(fromNode, toNode, innerTransition.EventName, innerTransition.Condition,
                        innerTransition.Commands));
            }

            return transitions;
        }

        private (string label, string commands) GetLabels(XElement xElement, XName name)
        {
            // First and ElementAt(0) throw when the node has no realizer of that name or no
            // NodeLabel. A second label is optional; without it the commands are empty.
            var labels = xElement.Descendants(name)
                .First()
                .Elements(_xmlNames.LabelName);
            
            var label = labels.ElementAt(0).Value;
            var innerCommand = labels.Count() > 1 ? labels.ElementAt(1).Value : "";
            
            return (label, innerCommand);
        }

        private string SetStartNode()
        {
            // Returns the target of the first edge leaving the entry point, or an empty string
            // when there is none.
            return _graph
                ?.Elements(_xmlNames.EdgeName)
                ?.Where(element => element.Attribute(_xmlNames.FromNodeName)?.Value == _enterPointId)
                ?.FirstOrDefault()
                ?.Attribute(_xmlNames.ToNodeName)?.Value ?? string.Empty;
        }

        private Vector2 GetEntryNodePosition(XElement root)
        {
            var position = root.Attribute(_xmlNames.EntryNodePosition)?.Value;

            // A value of "120.5 -40" gives (120.5, -40). float.Parse uses the current culture, and
            // a value without a space gives zero.
            if (position != null && position.Contains(" "))
            {
                var vectorParams = position.Split(" ");
                return new Vector2(float.Parse(vectorParams[0]), float.Parse(vectorParams[1]));
            }

            return Vector2.zero;
        }
        
        
        private void RemoveEnterPoint(HsmData stateMachine)
        {
            // Only the top-level list is searched, so an entry point inside a group stays in its
            // group.
            var enterPointIndex =
                stateMachine.Nodes.FindIndex(node => node.ID == _enterPointId);

            if (enterPointIndex != -1)
            {
                stateMachine.Nodes.RemoveAt(enterPointIndex);
            }
        }

        private bool IsEnterPoint(XElement xElement)
        {
            // Any missing step in the chain gives null, which never equals EntryPointValue, so the
            // node is not an entry.
            var pointKeyValue =
                xElement.Element(_xmlNames.Data)?
                    .Element(_xmlNames.GenericNode)?.Attribute(_xmlNames.EnterPointKey)?.Value;

            return pointKeyValue == _xmlNames.EntryPointValue;
        }

        private bool IsGroupNode(XElement xmlNode)
        {
            return xmlNode.Element(_xmlNames.GraphName) != null;
        }
    }
}
