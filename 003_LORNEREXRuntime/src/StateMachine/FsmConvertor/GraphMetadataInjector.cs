using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    /// <summary>
    /// Keeps a save's meta data (platform version, creation date, name, target unit) in a node of
    /// the top-level graph with the id "metadata", one data element per key. The readers skip that
    /// node, so it never becomes a state.
    /// </summary>
    public class GraphMetadataInjector : IGraphMetaDataInjector
    {
        private const string MetaStateId = "metadata";
        private const string KeyAttribute = "key";

        private readonly XmlNames _xmlNames;

        public GraphMetadataInjector(XmlNames xmlNames)
        {
            _xmlNames = xmlNames;
        }

        /// <summary>
        /// A document that already holds the node gets no second one; the existing node is
        /// returned.
        /// </summary>
        public XElement Inject(XDocument document)
        {
            XElement metaState = FindMetaState(document);
            if (metaState != null)
                return metaState;

            metaState = new XElement(_xmlNames.StateName, new XAttribute(_xmlNames.StateIdName, MetaStateId));
            XElement graph = document.Root.Element(_xmlNames.GraphName) ?? document.Root;
            graph.AddFirst(metaState);
            return metaState;
        }

        public bool ContainsMetaData(XDocument document)
        {
            return FindMetaState(document) != null;
        }

        public bool IsMetaState(XElement element)
        {
            return element.Name == _xmlNames.StateName
                   && element.Attribute(_xmlNames.StateIdName)?.Value == MetaStateId;
        }

        /// <summary>
        /// Empty for a document without meta data.
        /// </summary>
        public Dictionary<string, string> GetMetaData(XDocument document)
        {
            var metaData = new Dictionary<string, string>();
            XElement metaState = FindMetaState(document);
            if (metaState == null)
                return metaData;

            foreach (XElement data in metaState.Elements(_xmlNames.Data))
            {
                string key = data.Attribute(KeyAttribute)?.Value;
                if (!string.IsNullOrEmpty(key))
                    metaData[key] = data.Value;
            }

            return metaData;
        }

        /// <summary>
        /// Replaces all stored values with the given ones, adding the node when it is missing.
        /// </summary>
        public void SaveMetaData(XDocument document, Dictionary<string, string> metaData)
        {
            XElement metaState = Inject(document);
            metaState.Elements(_xmlNames.Data).Remove();

            foreach (var (key, value) in metaData)
            {
                metaState.Add(new XElement(_xmlNames.Data, new XAttribute(KeyAttribute, key), value ?? string.Empty));
            }
        }

        private XElement FindMetaState(XDocument document)
        {
            XElement root = document?.Root;
            if (root == null)
                return null;

            XElement graph = root.Element(_xmlNames.GraphName) ?? root;
            return graph.Elements(_xmlNames.StateName).FirstOrDefault(IsMetaState);
        }
    }
}
