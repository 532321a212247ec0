/*
 * Serializable record linking a bear and a level to a context id.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.GameResults
{
    [Serializable]
    public sealed class BearContext
    {
        public int Level;
        public BearID Bear;
        public string ContextId;
    }
}
