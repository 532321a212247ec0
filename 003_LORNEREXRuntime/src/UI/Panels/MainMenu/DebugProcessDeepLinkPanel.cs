/*
 * Debug panel where a link can be typed and replayed as if the app had received it. Pressing
 * continue takes the text, clears the field, fires Application's static deepLinkActivated event by
 * name through DebugEventsHelper, and closes the panel.
 */
using LORNEREX.Runtime.Debug.Helpers;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Panels.MainMenu
{
    public sealed class DebugProcessDeepLinkPanel : Panel
    {
        [SerializeField] 
        private TMP_InputField _linkField;
        [SerializeField]
        private Button _continueButton;
        
        private ITalentAuthorizationController _talentAuthorizationController;

        [Inject]
        private void Inject(ITalentAuthorizationController talentAuthorizationController)
        {
            _talentAuthorizationController = talentAuthorizationController;
        }

        public override void Subscribe()
        {
            _continueButton.onClick.AddListener(OnContinueClicked);
        }

        public override void Unsubscribe()
        {
            _continueButton.onClick.RemoveAllListeners();
        }
        
        private void BeforeOpenDeeplink()
        {
            if (Application.isEditor == false)
                return;
            
            PanelsService.Show<DebugProcessDeepLinkPanel>();
        }
        
        private void OnContinueClicked()
        {
            var link = _linkField.text;
            // Cleared before firing, so the field is empty the next time the panel opens.
            _linkField.text = string.Empty;
            
            // Listeners receive the raw text, which is an empty string if nothing was typed.
            DebugEventsHelper.FireStaticEvent(typeof(Application), "deepLinkActivated", new object[] { link });
            Close();
        }
    }
}
