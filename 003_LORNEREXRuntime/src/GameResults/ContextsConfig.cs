using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.GameResults
{
    /// <summary>
    /// Backend context ids of the activities the game stores: per bear (wave records), per level and
    /// bear (player records), per level and unit type (unit records) and per common name.
    /// </summary>
    [CreateAssetMenu(menuName = "Dev/Settings/ContextsConfig", fileName = "ContextsConfig")]
    public sealed class ContextsConfig : ScriptableObject
    {
        public List<WaveContext> WaveContexts = new List<WaveContext>();
        public List<BearContext> BearContexts = new List<BearContext>();
        public List<UnitContext> UnitContexts = new List<UnitContext>();
        public List<CommonContext> CommonContexts = new List<CommonContext>();
    }
}
