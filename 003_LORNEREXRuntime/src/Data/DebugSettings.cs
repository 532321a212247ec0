/*
 * Serializable debug flags; LoadOnlineData can be set only from the inspector and is read-only to
 * code.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Data
{
    [System.Serializable]
    public sealed class DebugSettings
    {
        [field: SerializeField, Header("Если включено, то в редакторе список игр и новостей будет подгружаться с сервера")]
        public bool LoadOnlineData { get; private set; }
    }
}
