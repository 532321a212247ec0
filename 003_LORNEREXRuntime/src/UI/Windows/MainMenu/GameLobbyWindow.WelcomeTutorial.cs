using LORNEREX.Runtime.TutorialSystem;

namespace LORNEREX.Runtime.UI.Windows.MainMenu
{
    public sealed partial class GameLobbyWindow
    {
        /// <summary>
        /// Greets a new player in the lobby with the first tutorial step, told by the bear just
        /// set on the tutorial controller; runs when the lobby opens or after the intro video.
        /// </summary>
        private void ShowWelcomeTutorial()
        {
            if (_tutorialController.IsCompleted(ETutorialStep.Welcome))
                return;

            _tutorialController.TryShow(ETutorialStep.Welcome);
        }
    }
}
