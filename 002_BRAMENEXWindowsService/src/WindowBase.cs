/*
 * Base for window prefabs: the service calls Subscribe and Hide once at startup, Open when the
 * window is opened, Hide when it is closed, and Unsubscribe on dispose.
 */
using BRAMENEX.WindowsService;
using UnityEngine;
using Zenject;

namespace BRAMENEX.WindowsService
{
    public abstract class WindowBase : MonoBehaviour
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
        /// Pops the service's top window, whichever window that is, then hides this instance.
        /// </summary>
        public void Close()
        {
            WindowsService.Close();
            Hide();
        }
        
        public virtual void Hide()
        {
        }
    }
}
