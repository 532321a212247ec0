/*
 * Timing values in seconds for the tutorial panel's typing animation. The defaults apply until
 * they are changed in the inspector.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.TutorialSystem
{
    [Serializable]
    public sealed class TutorialPanelAnimationSettings
    {
        [field: SerializeField] public float TimeToEnableSkipButton { get; private set; } = 0.5f;
        [field: SerializeField] public float CharacterWaitTime { get; private set; } = 0.01f;
        [field: SerializeField] public float PunctuationWaitTime { get; private set; } = 0.1f;
        /// <summary>
        /// Used after '?'. PunctuationWaitTime applies after '.' and '!'.
        /// </summary>
        [field: SerializeField] public float QuestionWaitTime { get; private set; } = 0.3f;
    }
}
