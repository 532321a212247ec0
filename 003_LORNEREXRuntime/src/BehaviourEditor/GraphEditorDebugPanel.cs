/*
 * Draws, in immediate-mode GUI, a toggle for the connection debug screens and one button for each
 * value of Drawers to pick the editor's drawer type.
 */
using System;
using BRAMENEX.DebugSystem;
using RuntimeNodeEditor;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class GraphEditorDebugPanel : IDebugPanel
    {
        [Inject] private readonly IDebugConnectionScreenBuilder _screenBuilder;

        public string Name => "GraphEditor";

        public void Draw()
        {
            _screenBuilder.IsScreensEnabled = GUILayout.Toggle(_screenBuilder.IsScreensEnabled,
                "Connection screens");
            GUILayout.Space(10);
            GUILayout.Label("Select drawer type:");
            foreach (Drawers val in Enum.GetValues(typeof(Drawers)))
            {
                // The current drawer's button is tinted green. The previous GUI colour is restored
                // after each button so the tint does not carry over to the next one.
                Color bknd = GUI.color;
                GUI.color = EditorDrawerSettings.CurrentDrawer == val
                    ? Color.green
                    : Color.white;
                if (GUILayout.Button(val.ToString()))
                {
                    EditorDrawerSettings.CurrentDrawer = val;
                }

                GUI.color = bknd;
            }
        }
    }
}
