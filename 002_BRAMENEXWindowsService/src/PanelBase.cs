/*
 * Base for panel prefabs: the service calls Subscribe and Hide once at startup, Open when the
 * panel is shown, Hide when it is closed, and Unsubscribe on dispose.
 */
using BRAMENEX.WindowsService;
using UnityEngine;
using Zenject;

namespace BRAMENEX.WindowsService
{
    public abstract class PanelBase : MonoBehaviour
    {
        [Inject]
        protected IPanelsService PanelsService;
        [Inject]
        protected IWindowsService WindowsService;

        public virtual void Subscribe()
        {
        }

        public virtual void Unsubscribe()
        {
        }

        public virtual void Open()
        {
        }

        /// <summary>
        /// Pops the service's top panel, whichever panel that is, then hides this instance.
        /// </summary>
        public void Close()
        {
            PanelsService.Close();
            Hide();
        }

        public virtual void Hide()
        {
        }
    }
}
