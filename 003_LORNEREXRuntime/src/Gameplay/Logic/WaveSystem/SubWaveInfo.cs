/*
 * One step of a wave: the characters it lists, an IsInfinite flag, and the time before the next
 * sub-wave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.WaveSystem
{
    [Serializable]
    public class SubWaveInfo
    {
        [SerializeField] public bool IsInfinite;
        [SerializeField] [NonReorderable] public List<WaveCharacter> CharactersList = new List<WaveCharacter>();
        [SerializeField] public float TimeToNextSubWave;
    }
}
