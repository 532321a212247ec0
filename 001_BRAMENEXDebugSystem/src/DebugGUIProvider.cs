/*
 * Keeps one GameObject alive across scenes and forwards Unity's OnGUI to the controller last given
 * to Init.
 */
using UnityEngine;

namespace BRAMENEX.DebugSystem
{
    public sealed class DebugGUIProvider : MonoBehaviour
    {
        private DebugPanelsController _controller;

        public void Init(DebugPanelsController controller)
        {
            _controller = controller;
        }

        public void ResetController()
        {
            _controller = null;
        }

        private void Start()
        {
            // Lets the static provider outlive scene loads so later controllers can re-target it.
            DontDestroyOnLoad(this);
        }

        private void OnGUI()
        {
            _controller?.OnGUI();
        }
    }
}
