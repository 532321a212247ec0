/*
 * ScriptableObject holding the tutorial step list edited in the inspector. TutorialStepsDatabase
 * reads Steps when it is constructed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.TutorialSystem
{
    [CreateAssetMenu(menuName = "Dev/Databases/TutorialStepsDatabaseAsset", fileName = "TutorialStepsDatabaseAsset")]
    public sealed class TutorialStepsDatabaseAsset : ScriptableObject
    {
        [SerializeField] private TutorialStepModel[] _steps;

        public IReadOnlyCollection<TutorialStepModel> Steps => _steps;
    }
}
