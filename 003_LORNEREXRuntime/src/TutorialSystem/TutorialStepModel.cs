/*
 * Serializable data for a tutorial step and its message sub-steps, edited inside the database
 * asset.
 */
using System;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using UnityEngine;

namespace LORNEREX.Runtime.TutorialSystem
{
    [Serializable]
    public sealed class TutorialStepModel
    {
        public ETutorialStep Id;
        /// <summary>
        /// Shown in array order, one panel each. An empty array only logs an error.
        /// </summary>
        public TutorialMessageModel[] SubSteps;

        /// <summary>
        /// When set, TryShow refuses this step until that step is completed.
        /// </summary>
        public NullableValue<ETutorialStep> PreviousStep;

        /// <summary>
        /// When false, TryShow records the step as finished without showing it.
        /// </summary>
        public bool IsActive = true;
    }

    [Serializable]
    public sealed class TutorialMessageModel
    {
        [Tooltip("Поcтавь в None если не нужен спрайт медведя.")]
        public NullableValue<BearID> NarratorOverride;
        
        [Tooltip("Если не пустое - заменяет имя рассказчика")]
        public string NarratorNameLocalizationKeyOverride;
        
        [Tooltip("По умолчанию (если строка пустая) используется ключ на основе Id шага тутора. Например \"Tutorial.Welcome\"")]
        public string KeyOverride;

        [Tooltip("По умолчанию (если строка пустая) используется ключ на основе Id шага тутора. Например \"Tutorial.Welcome.Audio\"")]
        public string AudioKeyOverride;
        
        /// <summary>
        /// Takes precedence over UseFeedbackPanel when both are set.
        /// </summary>
        public bool UseEditorPanel;
        public bool UseFeedbackPanel;
    }
}
