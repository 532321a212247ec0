/*
 * Processes a graph XML document and states the minimal platform version it needs.
 */
using System;
using System.Xml.Linq;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public interface IGraphContentProcessor
    {
        void Process(XDocument root);
        Version MinimalPlatformVersion { get; }
    }
}
