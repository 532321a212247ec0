/*
 * Shows a tutorial step through a single method, with an optional delay and callbacks before the
 * panel opens and on completion.
 */
using System;

namespace LORNEREX.Runtime.TutorialSystem
{
    public interface IDebugTutorialController
    {
        void ShowStepUnchecked(
            ETutorialStep step,
            float delay = 0,
            Action beforePanelOpen = null,
            Action onCompleted = null);
    }
}
