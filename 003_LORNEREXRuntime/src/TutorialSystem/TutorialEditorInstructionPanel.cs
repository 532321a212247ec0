/*
 * Tutorial panel variant whose extra button hides the panel and then opens the documentation
 * window. As in the base panel, Hide runs the OnFinished callback, so the tutorial controller
 * moves on to its next sub-step. The button stays hidden until the message has finished typing.
 */
using System.Collections;
using LORNEREX.Runtime.UI.Onboarding;
using LORNEREX.Runtime.UI.Windows;
using BRAMENEX.WindowsService;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.TutorialSystem
{
    public sealed class TutorialEditorInstructionPanel : TutorialPanel
    {
        [SerializeField] private Button _instructionButton;

        private IWindowsService _windowsService;
        
        [Inject]
        private void Construct(IWindowsService windowsService)
        {
            _windowsService = windowsService;
        }
        
        public override void Open()
        {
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
            Hide();
            // Hide runs first, which invokes the panel's OnFinished before the window is
            // requested.
            StartCoroutine(ShowDocumentationWindowWithDelay());
        }

        private IEnumerator ShowDocumentationWindowWithDelay()
        {
            // Waiting one frame means the window opens after the hide has been handled, not in the
            // same frame.
            yield return null;
            _windowsService.Open<DocumentationWindow>();
        }

        protected override void OnShowAnimationFinished()
        {
            base.OnShowAnimationFinished();
            
            _instructionButton.gameObject.SetActive(true);
        }
    }
}
