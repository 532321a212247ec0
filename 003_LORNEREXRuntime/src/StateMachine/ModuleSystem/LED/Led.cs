using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.LED
{
    /// <summary>
    /// The robot's signal lamp: its renderer's emission shows the lit colour scaled by brightness,
    /// or black while off.
    /// </summary>
    public class Led : MonoBehaviour
    {
        private static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");

        [SerializeField] private Renderer _renderer;

        public bool IsOn { get; private set; }
        public Color Color { get; private set; } = Color.black;

        /// <summary>
        /// Brightness runs from 0 (dark) to 1 (full colour).
        /// </summary>
        public void Show(Color color, float brightness)
        {
            IsOn = true;
            Color = color * Mathf.Clamp01(brightness);
            Apply();
        }

        public void Hide()
        {
            IsOn = false;
            Color = Color.black;
            Apply();
        }

        private void Apply()
        {
            if (_renderer != null)
                _renderer.material.SetColor(EmissionColorId, Color);
        }
    }
}
