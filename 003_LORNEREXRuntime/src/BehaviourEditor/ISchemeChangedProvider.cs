/*
 * Tracks one changed flag for the scheme, set and cleared explicitly, with an event for flag
 * changes.
 */
using System;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface ISchemeChangedProvider
    {
        event Action OnFlagChanged;
        
        bool IsSchemeChanged { get; }
        void SetChangedFlag();
        void ClearChangedFlag();
    }
}
