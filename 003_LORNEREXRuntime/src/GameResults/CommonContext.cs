/*
 * Serializable pair of a name and a context id; in the Odin inspector, Name is picked from a
 * dropdown filled by CommonContextConstantNames.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace LORNEREX.Runtime.GameResults
{
    [Serializable]
    public sealed class CommonContext
    {
        [ValueDropdown(nameof(NameOptions))]
        public string Name;
        public string ContextId;

        private static List<string> NameOptions()
        {
            return CommonContextConstantNames.GetAllNameOptions();
        }
    }
}
