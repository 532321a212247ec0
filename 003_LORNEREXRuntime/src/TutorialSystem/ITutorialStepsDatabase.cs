/*
 * Read-only store of TutorialStepModel entries keyed by ETutorialStep, with Has for membership and
 * Get for a single entry.
 */
using System.Collections.Generic;

namespace LORNEREX.Runtime.TutorialSystem
{
    public interface ITutorialStepsDatabase
    {
        IReadOnlyDictionary<ETutorialStep, TutorialStepModel> All { get; }
        bool Has(ETutorialStep step);
        TutorialStepModel Get(ETutorialStep step);
    }
}
