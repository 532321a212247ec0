/*
 * Tracks tutorial progress per step. TryShow returns a bool and takes the same optional delay and
 * callbacks as the debug controller, and FinishStep closes a step. Start and finish events carry
 * the step, and progress can be reset wholesale or per step.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.TutorialSystem
{
    public interface ITutorialController
    {
        event Action<ETutorialStep> OnStepStarted;
        event Action<ETutorialStep> OnStepFinished;

        bool IsCompleted(ETutorialStep step);
        bool TryShow(ETutorialStep step,
            float delay = 0,
            Action beforePanelOpen = null,
            Action onCompleted = null);

        void FinishStep(ETutorialStep step);
        void ResetProgress();
        void ResetStep(ETutorialStep step);
        void GetBear(BearGender gender, BearID bear);
    }
}
