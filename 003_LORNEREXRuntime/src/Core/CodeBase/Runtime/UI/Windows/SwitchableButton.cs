/*
 * A button with two alternative visual states, released and clicked. It forwards Unity clicks as a
 * Clicked event, while the owner chooses which view is shown through ShowReleaseView and
 * ShowClickedView.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows
{
    public class SwitchableButton : MonoBehaviour
    {
        [SerializeField] private Button _clickButton;
        [SerializeField] private GameObject _releaseView;
        [SerializeField] private GameObject _clickedView;

        public event Action Clicked;

        /// <summary>
        /// The listener is added in Awake and removed in OnDestroy, so clicks are forwarded for the
        /// object's whole lifetime, not only while it is enabled.
        /// </summary>
        private void Awake()
        {
            _clickButton.onClick.AddListener(NotifyAboutClick);
        }

        private void OnDestroy()
        {
            _clickButton.onClick.RemoveListener(NotifyAboutClick);
        }

        public void ShowReleaseView()
        {
            ChangeView(isClicked: false);
        }

        public void ShowClickedView()
        {
            ChangeView(isClicked: true);
        }

        private void NotifyAboutClick()
        {
            Clicked?.Invoke();
        }

        /// <summary>
        /// Exactly one of the two views is active after each call.
        /// </summary>
        private void ChangeView(bool isClicked)
        {
            _releaseView.SetActive(!isClicked);
            _clickedView.SetActive(isClicked); 
        }
    }
}
