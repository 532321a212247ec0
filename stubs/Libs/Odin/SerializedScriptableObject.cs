// Stand-in for Sirenix Odin Inspector: SerializedScriptableObject and the inspector attributes the game uses. Not the real library.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// A ScriptableObject whose Dictionary (and other non-Unity) fields are serialized. Here it adds nothing:
    /// its fields are plain fields, filled by the stand-in data loader like any ScriptableObject's.
    /// </summary>
    public abstract class SerializedScriptableObject : UnityEngine.ScriptableObject
    {
    }

    /// <summary>Inspector-only: offers a dropdown of values from the named member. No runtime effect.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = true)]
    public sealed class ValueDropdownAttribute : Attribute
    {
        public string ValuesGetter;

        public ValueDropdownAttribute(string valuesGetter)
        {
            ValuesGetter = valuesGetter;
        }
    }
}
