using System;
using LORNEREX.Runtime.Sounds;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Panels.MainMenu
{
    /// <summary>
    /// Spinner shown while a request runs. Cancel only reports to the opener, which closes the
    /// panel itself once its request has ended.
    /// </summary>
    public sealed class LoadingPanel : Panel<LoadingPanel.OpenModel>
    {
        public sealed class OpenModel
        {
            /// <summary>
            /// Localisation term of the message; empty shows no message.
            /// </summary>
            public string MessageTerm;
            /// <summary>
            /// Null hides the cancel button.
            /// </summary>
            public Action OnCancel;
        }

        [SerializeField] private TMP_Text _message;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private RectTransform _spinner;
        [SerializeField] private float _spinSpeed = 270f;

        public override void Subscribe()
        {
            _cancelButton.onClick.AddListener(OnCancelClick);
        }

        public override void Unsubscribe()
        {
            _cancelButton.onClick.RemoveListener(OnCancelClick);
        }

        public override void Open()
        {
            bool hasMessage = string.IsNullOrEmpty(OpenData?.MessageTerm) == false;
            _message.text = hasMessage ? Translator.Get(OpenData.MessageTerm) : string.Empty;
            _message.gameObject.SetActive(hasMessage);

            _cancelButton.gameObject.SetActive(OpenData?.OnCancel != null);
            _cancelButton.interactable = true;

            base.Open();
        }

        /// <summary>
        /// Unscaled time keeps the spinner turning while the game is paused.
        /// </summary>
        private void Update()
        {
            if (Canvas == null || Canvas.enabled == false)
                return;

            _spinner.Rotate(0f, 0f, -_spinSpeed * Time.unscaledDeltaTime);
        }

        private void OnCancelClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClose);
            // Cancelling once is enough; the opener closes the panel when its request stops.
            _cancelButton.interactable = false;
            OpenData?.OnCancel?.Invoke();
        }
    }
}
