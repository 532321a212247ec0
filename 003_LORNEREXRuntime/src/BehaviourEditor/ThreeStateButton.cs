/*
 * Switches a tab button between default, active and disabled looks. Each setter turns on exactly
 * one of the three state objects and turns the other two off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class ThreeStateButton : MonoBehaviour
    {
        [field: SerializeField]
        public Button Button { get; private set; }

        [SerializeField]
        private GameObject _defaultState;

        [SerializeField]
        private GameObject _activeState;

        [SerializeField]
        private GameObject _disabledState;

        public void SetDefault()
        {
            _defaultState.SetActive(true);
            _activeState.SetActive(false);
            _disabledState.SetActive(false);
        }

        public void SetActiveState()
        {
            _defaultState.SetActive(false);
            _activeState.SetActive(true);
            _disabledState.SetActive(false);
        }

        /// <summary>
        /// Changes only which state object is shown; the Button component itself is not touched.
        /// </summary>
        public void SetDisabled()
        {
            _defaultState.SetActive(false);
            _activeState.SetActive(false);
            _disabledState.SetActive(true);
        }
    }
}
