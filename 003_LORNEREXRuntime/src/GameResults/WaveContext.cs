/*
 * Serializable record linking a bear to a context id.
 */
using System;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.GameResults
{
    [Serializable]
    public class WaveContext
    {
        public BearID Bear;
        public string ContextId;
    }
}
