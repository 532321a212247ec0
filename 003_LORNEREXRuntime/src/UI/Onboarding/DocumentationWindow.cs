/*
 * Shows an in-game guide with a home page and an info page that hosts one content volume at a
 * time. Each topic button passes its volume object to SetVolume, which hides the home page, shows
 * the info page and that volume, and records it in _currentVolume. The back button calls
 * CloseCurrentVolume to undo this and return to the home page. _currentVolume is the only state
 * the two methods share, and closing the window does not clear it. The two toggles only add a
 * click sound, and the close button leaves through the windows service.
 */
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Onboarding
{
    public class DocumentationWindow : Window
    {
        [SerializeField] private GameObject _homePage;
        [SerializeField] private GameObject _infoPage;
        
        [SerializeField] private GameObject _interfaceVolume;
        [SerializeField] private GameObject _dronesVolume;
        [SerializeField] private GameObject _enemiesVolume;
        [SerializeField] private GameObject _basicsVolume;
        [SerializeField] private GameObject _improvementVolume;
        [SerializeField] private GameObject _advancedLevelsVolume;

        [Header("Controls")]
        [SerializeField] private Toggle _tacticsToggle;
        [SerializeField] private Toggle _programmingToggle;
        
        [SerializeField] private Button _interfaceButton;
        [SerializeField] private Button _dronesButton;
        [SerializeField] private Button _enemiesButton;
        [SerializeField] private Button _basicsButton;
        [SerializeField] private Button _improvementButton;
        [SerializeField] private Button _advancedLevelsButton;
        [SerializeField] private Button _backButton;
        [SerializeField] private Button _closeButton;

        /// <summary>
        /// Volume shown on the info page, or null while the home page is showing; set only by
        /// SetVolume and cleared only by CloseCurrentVolume.
        /// </summary>
        private GameObject _currentVolume;
        
        
        public override void Open()
        {
            base.Open();

            if (_currentVolume != null)
            {
                SetVolume(_currentVolume);
            }
        }
        
        public override void Subscribe()
        {
            _closeButton.onClick.AddListener(()=>
            {
                WindowsService.Close();
                SoundService.PlayShotSound(SoundsID.UIButtonClose);
            });
            
            // Plays the click only when the toggle turns on, so a toggle turning off makes no
            // sound.
            _tacticsToggle.onValueChanged.AddListener(value=>
            {
                if (value)
                {
                    SoundService.PlayShotSound(SoundsID.UIButtonClick);
                }
            });
            
            _programmingToggle.onValueChanged.AddListener(value=>
            {
                if (value)
                {
                    SoundService.PlayShotSound(SoundsID.UIButtonClick);
                }
            });
            
            // Topic buttons rely on SetVolume for their click sound, unlike the back and close
            // buttons, which play theirs directly.
            _interfaceButton.onClick.AddListener(
                () => 
                {
                    SetVolume(_interfaceVolume);
                });
            
            _dronesButton.onClick.AddListener(
                () =>
                {
                    SetVolume(_dronesVolume);
                });
            
            _enemiesButton.onClick.AddListener(
                () =>
                {
                    SetVolume(_enemiesVolume);
                });
            
            _basicsButton.onClick.AddListener(
                () =>
                {
                    SetVolume(_basicsVolume);
                });
            
            _improvementButton.onClick.AddListener(
                () =>
                {
                    SetVolume(_improvementVolume);
                });
            
            _advancedLevelsButton.onClick.AddListener(
                () =>
                {
                    SetVolume(_advancedLevelsVolume);
                });

            _backButton.onClick.AddListener(
                () =>
                {
                    // With no volume open, CloseCurrentVolume does nothing, but the click still
                    // plays.
                    CloseCurrentVolume();
                    SoundService.PlayShotSound(SoundsID.UIButtonClick);
                });
        }

        /// <summary>
        /// Clears runtime listeners from every button and toggle wired in Subscribe, since the
        /// lambdas cannot be removed one by one.
        /// </summary>
        public override void Unsubscribe()
        {
            _closeButton.onClick.RemoveAllListeners();
            _tacticsToggle.onValueChanged.RemoveAllListeners();
            _programmingToggle.onValueChanged.RemoveAllListeners();
            _interfaceButton.onClick.RemoveAllListeners();
            _dronesButton.onClick.RemoveAllListeners();
            _enemiesButton.onClick.RemoveAllListeners();
            _basicsButton.onClick.RemoveAllListeners();
            _improvementButton.onClick.RemoveAllListeners();
            _advancedLevelsButton.onClick.RemoveAllListeners();
            _backButton.onClick.RemoveAllListeners();
        }

        public void SetVolume(GameObject Volume)
        {
            // Choosing the volume already open returns here, so no page changes and no sound
            // plays.
            if (_currentVolume == Volume) return;
            
            // Hides the previous volume first, so switching from one topic to another does not
            // leave both volumes active; CloseCurrentVolume briefly shows the home page, which the
            // next lines hide again.
            CloseCurrentVolume();
            
            _currentVolume = Volume;

            _homePage.SetActive(false);
            _infoPage.SetActive(true);
            _currentVolume.SetActive(true);
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
        }

        private void CloseCurrentVolume()
        {
            // Returns at once when nothing is open, leaving the home and info pages as they are.
            if (_currentVolume == null) return;
            
            _currentVolume.SetActive(false);
            _infoPage.SetActive(false);
            _homePage.SetActive(true);
            _currentVolume = null;
        }
    }
}
