/*
 * Asset of tunable behaviour editor values: base node editor settings, icon settings, the info
 * node prefab and numeric limits used by the editor classes.
 */
using RuntimeNodeEditor;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
    [CreateAssetMenu(menuName = "Menu/BehaviourEditorSettings", fileName = nameof(BehaviourEditorSettings))]
    public sealed class BehaviourEditorSettings : ScriptableObject
    {
        public NodeEditorSettings BaseEditorSettings;

        [Header("Icons")]
        public IconsEditorSettings IconsSettings;

        [Header("Prefabs")]
        public EditorNodeView InfoNodePrefab;
        public float OffsetSize = 50f;
        public float SchemeMarginInEditor = 200f;
        /// <summary>
        /// Caps nesting depth. EditorNodeParentSwitchController rejects a parent when the parent's
        /// level plus the dragged subtree's deepest level reaches this value.
        /// </summary>
        public ushort MaxHierarchyLevel = 4;
        public ushort NodeNameMaxLength = 30;
        public ushort SaveNameMaxLength = 30;
        public ushort ParamMaxLength = 4;
        public float ConnectionDragRadius = 50f;
        public float ConnectionStartDragThreshold = 5f;

        [Header("Statistics")]
        public float MaxTimeBetweenActiveClicks = 30f;
    }
}
