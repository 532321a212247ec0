/*
 * Turns the tutorial panel into a variant with an extra instruction button that opens a feedback
 * page for the signed-in player. The button is hidden when the panel opens and only appears once
 * the message has finished typing.
 */
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.TutorialSystem
{
    public sealed class GiveFeedbackTutorialPanel : TutorialPanel
    {
        [SerializeField] private Button _instructionButton;
        
        [Inject] private readonly BackendUrlSettings _urlSettings;
        [Inject] private readonly IBackendAuthorizationController _backendAuthorizationController;
        
        public override void Open()
        {
            // Hidden before base.Open starts the typing animation, so the button cannot be pressed
            // mid-animation.
            _instructionButton.gameObject.SetActive(false);

            base.Open();
        }

        public override void Subscribe()
        {
            base.Subscribe();

            _instructionButton.onClick.AddListener(OnInstructionButtonClick);
        }

        public override void Unsubscribe()
        {
            base.Unsubscribe();

            _instructionButton.onClick.RemoveAllListeners();
        }

        private void OnInstructionButtonClick()
        {
            // Without authorization there is no user id, so the button falls back to the ordinary
            // action: the first press skips the typing and a later press hides the panel.
            if (!_backendAuthorizationController.IsAuthorized)
            {
                OnActionClick();
                return;
            }

            var playerId = _backendAuthorizationController.UserData.UserId;

            // The player id is placed into the URL by the backend settings, and the page opens
            // through the platform's URL handler.
            Application.OpenURL(_urlSettings.GetUrlForFeedbackSend(playerId));
        }

        protected override void OnShowAnimationFinished()
        {
            base.OnShowAnimationFinished();
            
            _instructionButton.gameObject.SetActive(true);
        }
    }
}
