/*
 * Indexes the asset's steps by Id once, at construction. ToDictionary throws on duplicate Ids, and
 * Get returns null for a step that is not in the asset.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace LORNEREX.Runtime.TutorialSystem
{
    public sealed class TutorialStepsDatabase : ITutorialStepsDatabase
    {
        private readonly Dictionary<ETutorialStep, TutorialStepModel> _steps;

        public TutorialStepsDatabase(TutorialStepsDatabaseAsset asset)
        {
            _steps = asset.Steps.ToDictionary(x => x.Id);
        }

        public IReadOnlyDictionary<ETutorialStep, TutorialStepModel> All => _steps;
        public bool Has(ETutorialStep step) => _steps.ContainsKey(step);

        [CanBeNull]
        public TutorialStepModel Get(ETutorialStep step) => 
            Has(step) 
                ? _steps[step] 
                : null;
    }
}
