/*
 * Draws a scaled debug overlay: a row of buttons, one per panel, and the selected panel's contents
 * in a box below them. Initialize creates or reuses a single static GUI provider and points it at
 * this controller, which then draws on each OnGUI call from the provider. Tick toggles visibility
 * with the Equals key. Dispose detaches the provider but leaves it alive for a later controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace BRAMENEX.DebugSystem
{
    public interface IDebugPanelsController
    {
        bool IsActive { get; set; }
    }

    public sealed class DebugPanelsController : IInitializable, ITickable, IDebugPanelsController, IDisposable
    {
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// The layout is authored at this size and scaled to the screen; a 1600x960 screen gives a
        /// scale of (2, 2).
        /// </summary>
        public static Vector2 DesignSize = new Vector2Int(800, 480);
        public const float PanelWidth = 380;

        /// <summary>
        /// Static so a later controller's Initialize reuses this provider instead of creating
        /// another.
        /// </summary>
        private static DebugGUIProvider _provider;

        private readonly List<IDebugPanel> _panels;

        private IDebugPanel _activePanel;

        /// <summary>
        /// The screen size the matrix was built for; null until the first OnGUI, so the first call
        /// always builds it.
        /// </summary>
        private Vector2? _matrixCalculatedSize;
        private Matrix4x4 _trsMatrix;

        public DebugPanelsController(List<IDebugPanel> panels)
        {
            _panels = panels;
        }

        public void Initialize()
        {
            if (_provider == null)
            {
                _provider = new GameObject(nameof(DebugGUIProvider)).AddComponent<DebugGUIProvider>();
            }
            _provider.Init(this);
        }

        public void OnGUI()
        {
            if (!IsActive)
            {
                return;
            }
            // Saved and restored at the end so the scaling doesn't leak into other OnGUI drawing.
            var guiDefaultMatrix = GUI.matrix;
            CalculateTRSMatrix();
            GUI.matrix = _trsMatrix;

            GUILayout.BeginVertical(GUILayout.Width(DesignSize.x));
            GUILayout.Space(10);
            GUILayout.BeginHorizontal();
            GUILayout.Space(10);
            foreach (var panel in _panels)
            {
                var backgroundColor = GUI.color;
                if (panel == _activePanel)
                {
                    GUI.color = Color.green;
                }


                if (GUILayout.Button(panel.Name, GUILayout.Width(125), GUILayout.Height(25)))
                {
                    // Clicking the selected panel's button deselects it, and clicking any other
                    // button selects that panel.
                    _activePanel = _activePanel != panel ? panel : null;
                }

                // Restores the tint so only the selected button is green.
                GUI.color = backgroundColor;
                GUILayout.Space(10);
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(10);
            
            GUILayout.BeginHorizontal();
            GUILayout.Space(10);
            if (_activePanel != null)
            {
                GUILayout.BeginVertical("box", GUILayout.MaxWidth(PanelWidth));
                _activePanel?.Draw();
                GUILayout.EndVertical();
            }
            GUILayout.EndHorizontal();
            
            GUILayout.EndVertical();

            GUI.matrix = guiDefaultMatrix;
        }

        private void CalculateTRSMatrix()
        {
            var w = Screen.width;
            var h = Screen.height;

            var realSize = new Vector2(w, h);
            // The matrix is rebuilt only when the screen size changes.
            if (_matrixCalculatedSize == realSize)
            {
                return;
            }
            _matrixCalculatedSize = realSize;
            // The scale can differ per axis: a 1920x1080 screen gives x = 2.4 and y = 2.25, so the
            // layout stretches to fill the screen.
            var scale = new Vector3(realSize.x / DesignSize.x, realSize.y / DesignSize.y, 1.0f);
            _trsMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
        }

        public void Tick()
        {
            if (Input.GetKeyDown(KeyCode.Equals))
            {
                IsActive = !IsActive;
            }
        }
        
        public void Dispose()
        {
            if (_provider != null)
            {
                _provider.ResetController();
            }
        }
    }
}
