/*
 * Adds, detects, reads and writes metadata in a graph XML document as string pairs, using the key
 * constants below.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public interface IGraphMetaDataInjector
    {
        /// <summary>
        /// Constants on an interface can be read as IGraphMetaDataInjector.PlatformVersionKey
        /// without any implementation.
        /// </summary>
        public const string PlatformVersionKey = "platformVersion";
        public const string CreationDateKey = "creationDate";
        public const string NameKey = "name";
        public const string TargetKey = "target";

        XElement Inject(XDocument document);
        bool ContainsMetaData(XDocument document);
        bool IsMetaState(XElement element);
        Dictionary<string, string> GetMetaData(XDocument document);
        void SaveMetaData(XDocument document, Dictionary<string, string> metaData);
    }
}
