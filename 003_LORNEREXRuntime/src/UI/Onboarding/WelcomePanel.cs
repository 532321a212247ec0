/*
 * Shows the onboarding welcome choice. The start button opens DocumentationWindow through the
 * windows service and then closes the current panel. The skip button closes the current panel and
 * shows CompleteLaterPanel in its place. Both play the click sound first, and their listeners live
 * between Subscribe and Unsubscribe.
 */
using System;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Panels;
using BRAMENEX.WindowsService;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Onboarding
{
    public class WelcomePanel : Panel
    {
        [SerializeField] private Button _startButton;
        [SerializeField] private Button _skipButton;
        
        private IPanelsService _panelsService;
        private IWindowsService _windowsService;
        
        [Inject]
        private void Construct(IPanelsService panelsService, IWindowsService windowsService)
        {
            _panelsService = panelsService;
            _windowsService = windowsService;
        }
        
        public override void Subscribe()
        {
            base.Subscribe();
            _startButton.onClick.AddListener(()=>
            {
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
                _windowsService.Open<DocumentationWindow>();
                _panelsService.Close();
            });
            _skipButton.onClick.AddListener(() =>
            {
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
                // Closes this panel before asking for CompleteLaterPanel, the reverse of the start
                // button, which opens the window first.
                _panelsService.Close();
                _panelsService.Show<CompleteLaterPanel>();
            });
        }

        public override void Unsubscribe()
        {
            base.Unsubscribe();
            _startButton.onClick.RemoveAllListeners();
            _skipButton.onClick.RemoveAllListeners();
        }
    }
}
