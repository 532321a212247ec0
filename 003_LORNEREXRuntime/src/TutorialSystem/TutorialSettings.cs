/*
 * ScriptableObject asset holding the tutorial configuration. The controller reads DefaultNarrator
 * when no bear is chosen and no override applies, and the panel reads AnimationSettings in Start.
 */
using LORNEREX.Runtime.Meta;
using UnityEngine;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.TutorialSystem
{
    [CreateAssetMenu(menuName = "Dev/Settings/TutorialSettings", fileName = "TutorialSettings")]
    public sealed class TutorialSettings : ScriptableObject
    {
        [field: Tooltip("Время бездействия для показа шага SecondWave в секундах")] 
        [field: SerializeField] public float NoActionPeriod { get; private set; } = 3;
        
        [field: SerializeField] public BearID DefaultNarrator { get; private set; }
        [field: SerializeField] public BearGender DefaultGender { get; private set; }
        
        [field: SerializeField] public string EditorInstructionsLink { get; private set; }
        [field: SerializeField] public TutorialPanelAnimationSettings AnimationSettings { get; private set; }
    }
}
