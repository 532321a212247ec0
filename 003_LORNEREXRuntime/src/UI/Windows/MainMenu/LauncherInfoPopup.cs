/*
 * Popup asking whether to act on a launcher entry. The yes, no and close buttons all close it, and
 * yes first runs the callback passed in OpenData. Open stores the data, shows the panel, hides or
 * shows the yes button based on IsInstalled, and rebuilds the layout so its size fits the buttons.
 */
using System;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Panels;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Windows.MainMenu
{
    public sealed class LauncherInfoPopup : Panel, BRAMENEX.WindowsService.IOpener<LauncherInfoPopup.OpenData>
    {
        public sealed class OpenData
        {
            /// <summary>
            /// Called on a yes click before the popup closes, and it may be null.
            /// </summary>
            public Action OnYesClick;
            public bool IsInstalled;
        }
        
        [SerializeField] private RectTransform _rect;
        [SerializeField] private Button _yesButton;
        [SerializeField] private Button _noButton;
        [SerializeField] private Button _closeButton;
        
        private OpenData _data;
        private bool _isVisible;

        [Inject] private readonly ISoundService _soundService;
        
        void Update()
        { }
        
        public override void Subscribe()
        {
            _yesButton.onClick.AddListener(OnYesClick);
            _noButton.onClick.AddListener(OnNoClick);
            _closeButton.onClick.AddListener(OnCloseClick);
        }

        public override void Unsubscribe()
        {
            _yesButton.onClick.RemoveListener(OnYesClick);
            _noButton.onClick.RemoveListener(OnNoClick);
            _closeButton.onClick.RemoveListener(OnCloseClick);
        }
        
        public void Open(OpenData data)
        {
            // Stored before base.Open so that the click handlers and the check below see the new
            // data.
            _data = data;
            _isVisible = true;
            base.Open();
            // The yes button is hidden for an installed open and shown again otherwise.
            if (_data.IsInstalled)
            {
                _yesButton.Hide();
            }
            else
            {
                _yesButton.Show();
            }
            
            // Rebuilt immediately because the set of visible buttons just changed.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rect);
        }

        public override void Hide()
        {
            base.Hide();
            _isVisible = false;
        }

        private void OnNoClick()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            Close();
        }
        
        private void OnYesClick()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            // The data or its callback may be null, in which case the call is skipped and the
            // popup still closes.
            _data?.OnYesClick?.Invoke();
            Close();
        }
        
        private void OnCloseClick()
        {
            // The close button plays a separate close sound, unlike yes and no.
            _soundService.PlayShotSound(SoundsID.UIButtonClose);
            Close();
        }
    }
}
