/*
 * Turns an HsmData state machine into a GraphML XML document whose root declares the data keys d0
 * through d10 and holds one top-level graph. ConvertInternal builds the root and adds an optional
 * entry node. It then adds every state through CreteNode, which nests group members in child
 * graphs recursively, and then every transition line. Edges from all nesting depths are appended
 * to the top-level graph, while nodes nest under their groups. The three creator objects share one
 * XmlNames instance, so element and namespace names match across nodes, labels and lines.
 */
using System;
using LORNEREX.Runtime.StateMachine.Data;
using System.Xml.Linq;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public class HsmDataToXmlConvertor : IHsmDataToXmlConvertor
    {
        private readonly XmlNames _xmlNames;
        private readonly XmlGroupNodeCreator _groupNodeCreator;
        private readonly XmlGenericNodeCreator _genericNodeCreator;
        private readonly XmlLineCreator _lineCreator;

        /// <summary>
        /// Node ID given to the synthetic entry node and used as the source of the entry line, so
        /// the line and the node refer to each other.
        /// </summary>
        private const string EntryPointId = "";
        
        /// <summary>
        /// All three creators are built from the same XmlNames passed in here, so they emit names
        /// from one shared naming set.
        /// </summary>
        public HsmDataToXmlConvertor(XmlNames xmlNames)
        {
            _xmlNames = xmlNames;
            _groupNodeCreator = new XmlGroupNodeCreator(_xmlNames);
            _genericNodeCreator = new XmlGenericNodeCreator(_xmlNames);
            _lineCreator = new XmlLineCreator(_xmlNames);
        }
        
        /// <summary>
        /// A null HsmData throws before any XML is built, so no file is created or overwritten in
        /// that case.
        /// </summary>
        public void ConvertToFile(HsmData hsmData, string filePath)
        {
            if (hsmData == null)
            {
                throw new NullReferenceException(nameof(hsmData));
            }
            XDocument document = ConvertInternal(hsmData);
            document.Save(filePath);
        }
        
        public XDocument Convert(HsmData hsmData)
        {
            if (hsmData == null)
            {
                throw new NullReferenceException(nameof(hsmData));
            }
            return ConvertInternal(hsmData);
        }
        
        /// <summary>
        /// Builds the whole document in memory; nothing is written until the caller saves it.
        /// </summary>
        private XDocument ConvertInternal(HsmData hsmData)
        {
            // An entry node is added only when the HSM names an enter state; its graphics are
            // placed from that state's metadata.
            bool hasEnterNode = hsmData.EnterNode != string.Empty;
            XDocument document = new XDocument();
            XElement root = CreateRoot();
            root.SetAttributeValue(_xmlNames.SchemeName, hsmData.Name);
            // Stored as "x y" text; for example, a position of (120, -40) is written as "120 -40".
            root.SetAttributeValue(_xmlNames.EntryNodePosition,  hsmData.EntryNodePosition.x.ToString() + " " +  hsmData.EntryNodePosition.y.ToString());
            
            XElement rootGraph = CreateRootGraph();
            if (hasEnterNode)
            {
                StateData entryData = HsmDataHelper.GetStateDataById(hsmData, hsmData.EnterNode);
                
                // The entry node is a non-group node keyed by EntryPointId; CreateEntryNode
                // offsets its position from the enter state's position.
                rootGraph.Add(CreateNode(EntryPointId, false, _genericNodeCreator.CreateEntryNode(entryData.MetaData)));
            }
            
            root.Add(rootGraph);
            
            // States go in first, then their transitions, then the entry line, so in the output
            // every edge follows the nodes.
            AddNodes(rootGraph, hsmData.Nodes);
            AddLines(rootGraph, hsmData.Nodes);
            // Added after all state transitions and regardless of hasEnterNode; it links
            // EntryPointId to EnterNode with no state data, no metadata and empty inner text.
            rootGraph.Add(_lineCreator.CreateLine(EntryPointId, hsmData.EnterNode, null, null, string.Empty));
            
            document.Add(root);
            return document;
        }

        private XElement CreateRootGraph()
        {
            // The top-level graph has id G; its d0 data element refers to the graph Description
            // key declared in AddKeys.
            XElement graph = new XElement(_xmlNames.GraphName,
                new XAttribute("edgedefault", "directed"),
                new XAttribute("id", "G"));
            graph.Add(new XElement(_xmlNames.XmlnsNamespace + "data", 
                new XAttribute("key", "d0"), 
                new XAttribute(XNamespace.Xml + "space", "preserve")));
            return graph;
        }

        private XElement CreateRoot()
        {
            // The namespace is passed to AddRootAttributes, which puts the schemaLocation
            // attribute in it.
            XNamespace xsi = XNamespace.Get("http://www.yworks.com/xml/yed/3");
            XElement root = AddRootAttributes(xsi);
            AddKeys(root);
            return root;
        }

        /// <summary>
        /// Declares the keys that data elements refer to by id: d0 is the graph description, d1 to
        /// d3 hold port data, d4 to d6 are node url, description and graphics, d7 holds resources,
        /// and d8 to d10 are edge url, description and graphics. CreateRootGraph uses d0 and
        /// CreateNode uses d4 and d6, so renaming an id here means changing those users too.
        /// </summary>
        private void AddKeys(XElement root)
        {
            XName key = _xmlNames.XmlnsNamespace + "key";
            root.Add(new XElement(key, 
                new XAttribute("attr.name", "Description"),
                new XAttribute("attr.type", "string"),
                new XAttribute("for", "graph"),
                new XAttribute("id", "d0")));
            root.Add(new XElement(key, 
                new XAttribute("for", "port"), 
                new XAttribute("id", "d1"),
                new XAttribute("yfiles.type", "portgraphics")));
            root.Add(new XElement(key, 
                new XAttribute("for", "port"), 
                new XAttribute("id", "d2"),
                new XAttribute("yfiles.type", "portgeometry")));
            root.Add(new XElement(key, 
                new XAttribute("for", "port"), 
                new XAttribute("id", "d3"),
                new XAttribute("yfiles.type", "portuserdata")));
            root.Add(new XElement(key, 
                new XAttribute("attr.name", "url"),
                new XAttribute("attr.type", "string"),
                new XAttribute("for", "node"),
                new XAttribute("id", "d4")));
            root.Add(new XElement(key, 
                new XAttribute("attr.name", "description"),
                new XAttribute("attr.type", "string"),
                new XAttribute("for", "node"),
                new XAttribute("id", "d5")));
            root.Add(new XElement(key, 
                new XAttribute("for", "node"),
                new XAttribute("id", "d6"),
                new XAttribute("yfiles.type", "nodegraphics")));
            root.Add(new XElement(key,
                new XAttribute("for", "graphml"), 
                new XAttribute("id", "d7"),
                new XAttribute("yfiles.type", "resources")));
            root.Add(new XElement(key,
                new XAttribute("attr.name", "url"),
                new XAttribute("attr.type", "string"),
                new XAttribute("for", "edge"),
                new XAttribute("id", "d8")));
            root.Add(new XElement(key, 
                new XAttribute("attr.name", "description"),
                new XAttribute("attr.type", "string"),
                new XAttribute("for", "edge"),
                new XAttribute("id", "d9")));
            root.Add(new XElement(key, 
                new XAttribute("for", "edge"),
                new XAttribute("id", "d10"),
                new XAttribute("yfiles.type", "edgegraphics")));
        }

        /// <summary>
        /// Builds the root element with its namespace declarations; the default and y namespaces
        /// come from XmlNames and must match the ones the node and label creators use.
        /// </summary>
        private XElement AddRootAttributes(XNamespace xsi)
        {
            return new XElement(_xmlNames.RootName,
                new XAttribute(_xmlNames.XmlnsName, _xmlNames.XmlnsNamespace),
                new XAttribute(XNamespace.Xmlns + "java", "http://www.yworks.com/xml/yfiles-common/1.0/java"),
                new XAttribute(XNamespace.Xmlns + "sys", "http://www.yworks.com/xml/yfiles-common/markup/primitives/2.0"),
                new XAttribute(XNamespace.Xmlns + "x", "http://www.yworks.com/xml/yfiles-common/markup/2.0"),
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute(_xmlNames.XmlnsYName, _xmlNames.XmlnsYNamespace),
                new XAttribute(XNamespace.Xmlns + "yed", "http://www.yworks.com/xml/yed/3"),
                new XAttribute(xsi + "schemaLocation", "http://graphml.graphdrawing.org/xmlns http://www.yworks.com/xml/schema/graphml/1.1/ygraphml.xsd")
            );
        }

        /// <summary>
        /// Recurses through CreteNode, so a group's members are added inside that group's child
        /// graph rather than here.
        /// </summary>
        private void AddNodes(XElement root, System.Collections.Generic.List<StateData> states)
        {
            foreach (StateData state in states)
            {
                XElement yNode =  CreteNode(state);
                root.Add(yNode);
            }
        }

        /// <summary>
        /// Works in two passes: first the transitions of every state at this level, then a
        /// recursive call for each group's children. Every line goes into the same root graph. For
        /// example, with state A and group G holding B, the lines of A and G come before the lines
        /// of B.
        /// </summary>
        private void AddLines(XElement root, System.Collections.Generic.List<StateData> nodes)
        {
            foreach (StateData nodeData in nodes)
            {
                AddLines(root, nodeData.Lines, nodeData);
            }
            
            foreach (StateData nodeData in nodes)
            {
                if (nodeData.IsGroup)
                {
                    AddLines(root, nodeData.SubHsmData.Nodes);
                }
            }
        }
        
        /// <summary>
        /// Group states get group graphics plus a nested graph whose id is the state ID followed by
        /// a colon (state n1 gives n1:), filled recursively with the group's own states. Other
        /// states get generic graphics and no subgraph.
        /// </summary>
        private XElement CreteNode(StateData stateData)
        {
            XElement yNode = stateData.IsGroup 
                ? _groupNodeCreator.CreateGroupNode(stateData) 
                : _genericNodeCreator.CreateGenericNode(stateData);
            
            XElement state = CreateNode(stateData.ID, stateData.IsGroup, yNode);
            if (stateData.IsGroup)
            {
                XElement childRootGraph = new XElement(_xmlNames.GraphName,
                    new XAttribute("edgedefault", "directed"),
                    new XAttribute("id", stateData.ID + ":"));
                AddNodes(childRootGraph, stateData.SubHsmData.Nodes);
                state.Add(childRootGraph);
            }
            return state;
        }
        
        /// <summary>
        /// Wraps the graphics in a state element. For groups it adds the group folder type and an
        /// empty d4 data element before the d6 graphics data, matching the keys declared in
        /// AddKeys.
        /// </summary>
        private XElement CreateNode(string id, bool isGroup, XElement yNode)
        {
            XElement state = new XElement(_xmlNames.StateName, 
                new XAttribute(_xmlNames.StateIdName, id));
            if (isGroup)
            {
                state.Add(new XAttribute("yfiles.foldertype", "group"));
                state.Add(new XElement(_xmlNames.Data, 
                    new XAttribute("key", "d4"), 
                    new XAttribute(XNamespace.Xml + "space", "preserve")));
            }
            XElement data = new XElement(_xmlNames.Data, 
                new XAttribute("key", "d6"));
            data.Add(yNode);
            state.Add(data);

            return state;
        }
		
        /// <summary>
        /// Each line carries its owning state and the transition text built by GetTransitionInner.
        /// </summary>
        private void AddLines(XElement root, System.Collections.Generic.List<TransitionData> transitions, StateData stateData)
        {
            foreach (TransitionData transitionData in transitions)
            {
                root.Add(CreateLine(transitionData.FromNode, transitionData.ToNode, stateData,  transitionData.TransitionMetaData, GetTransitionInner(transitionData)));
            }
        }

        /// <summary>
        /// The default for transitionInner applies only when the argument is omitted; AddLines
        /// always passes it.
        /// </summary>
        private XElement CreateLine(string fromNodeId, string toNodeId, StateData stateData, TransitionMetaData metaData, string transitionInner = null)
        {
            XElement line =  _lineCreator.CreateLine(fromNodeId, toNodeId, stateData, metaData, transitionInner);
            return line;
        }

        private static string GetTransitionInner(TransitionData transition)
        {
            return HSM.Utilities.HsmUtility.ConvertTransitionDataToString(transition);

        }

    }
}
