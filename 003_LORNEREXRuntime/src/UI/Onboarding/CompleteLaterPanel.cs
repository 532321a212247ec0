/*
 * Closes the current panel from its close button: a click plays the button sound and asks the
 * injected panels service to close, with the listener added in Subscribe and cleared in
 * Unsubscribe.
 */
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Panels;
using BRAMENEX.WindowsService;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Onboarding
{
    public class CompleteLaterPanel : Panel
    {
        [SerializeField] private Button _closeButton;

        private IPanelsService _panelsService;
        
        [Inject]
        private void Construct(IPanelsService panelsService)
        {
            _panelsService = panelsService;
        }
        
        public override void Subscribe()
        {
            base.Subscribe();
            _closeButton.onClick.AddListener(() =>
            {
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
                _panelsService.Close();
            });
        }

        public override void Unsubscribe()
        {
            base.Unsubscribe();
            // Clears every runtime listener on the button, including the lambda added in
            // Subscribe, which cannot be removed by reference.
            _closeButton.onClick.RemoveAllListeners();
        }
    }
}
