/*
 * A "Panels" tab with a toggle that writes the controller's IsActive. Unchecking it hides the
 * whole overlay, including this tab, so only the Equals key brings it back.
 */
using UnityEngine;
using Zenject;

namespace BRAMENEX.DebugSystem
{
    public sealed class PanelsDebugPanel : IDebugPanel, IInitializable
    {
        private readonly DiContainer _container;

        private IDebugPanelsController _controller;

        public string Name => "Panels";

        public PanelsDebugPanel(DiContainer container)
        {
            _container = container;
        }
        public void Initialize()
        {
            // Resolved here, not in the constructor, because the controller's constructor takes
            // this panel in its list.
            _controller = _container.Resolve<IDebugPanelsController>();
        }

        public void Draw()
        {
            // Stays null until Initialize runs.
            if (_controller == null)
            {
                return;
            }
            var value = GUILayout.Toggle(_controller.IsActive, "Is active?");
            // Writes only when the user changes the toggle.
            if (value != _controller.IsActive)
            {
                _controller.IsActive = value;
            }
        }
    }
}
