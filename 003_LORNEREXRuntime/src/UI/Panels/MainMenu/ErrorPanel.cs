/*
 * Modal that shows an error message passed as its open data and hides on either of its two
 * buttons; the buttons differ only in the sound they play.
 */
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using TMPro;
using UnityEngine;

namespace LORNEREX.Runtime.UI.Panels.MainMenu
{
    public sealed class ErrorPanel : Panel<string>
    {
        [SerializeField] 
        private TMP_Text _text;
        [SerializeField]
        private UnityEngine.UI.Button _closeButton;
        [SerializeField]
        private UnityEngine.UI.Button _cancelButton;

        public override void Subscribe()
        {
            _closeButton.onClick.AddListener(OnCloseClick);
            _cancelButton.onClick.AddListener(OnCancelClick);
        }

        public override void Unsubscribe()
        {
            _closeButton.onClick.RemoveAllListeners();
            _cancelButton.onClick.RemoveAllListeners();
        }

        public override void Open()
        {
            // The text is set before base.Open enables the canvas and raises Opened, so the
            // message is in place when the panel appears.
            _text.text = OpenData;
            
            base.Open();
        }

        /// <summary>
        /// Both buttons end in Hide, which disables the canvas and raises Closed.
        /// </summary>
        private void OnCancelClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            Hide();
        }

        private void OnCloseClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClose);
            Hide();
        }
    }
}
