/*
 * Builds the UI parents at Awake: a root object named UI with Windows and Panels children, exposed
 * as transforms. Both properties stay null until Awake runs, and the services read them in
 * Initialize.
 */
using UnityEngine;

namespace BRAMENEX.WindowsService
{
    public sealed class UiParentProvider : MonoBehaviour
    {
        public Transform WindowsParent { get; private set; }
        public Transform PanelsParent { get; private set; }
        private GameObject _uiParent;
        private GameObject _windowsParent;
        private GameObject _panelsParent;

        private void Awake()
        {
            _uiParent = new GameObject("UI");
            _windowsParent = new GameObject("Windows");
            WindowsParent = _windowsParent.transform;
            WindowsParent.SetParent(_uiParent.transform);
            _panelsParent = new GameObject("Panels");
            PanelsParent = _panelsParent.transform;
            PanelsParent.SetParent(_uiParent.transform);
        }
    }
}
