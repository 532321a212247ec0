/*
 * Serializable border colours for icon blocks: the default colour for commands plus separate
 * colours for Entry, other events and Exit.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
    [Serializable]
    public sealed class IconsEditorSettings
    {
        [field: SerializeField]
        public Color DefaultBorderColor { get; set; }
        
        [field: SerializeField]
        public Color EnterBorderColor { get; set; }
        
        [field: SerializeField]
        public Color EventBorderColor { get; set; }
        
        [field: SerializeField]
        public Color ExitBorderColor { get; set; }
    }
}
