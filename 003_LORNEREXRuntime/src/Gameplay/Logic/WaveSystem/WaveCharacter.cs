/*
 * One enemy entry in a sub-wave: its type, integer placement with Y defaulting to 14, per-entry
 * stat overrides, and a reward reduction defaulting to 1.
 */
using System;
using LORNEREX.Runtime.Gameplay.Factories;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.WaveSystem
{
    [Serializable]
    public class WaveCharacter
    {
        [SerializeField] public EnemyName Character;
        [SerializeField] public int PositionX;
        [SerializeField] public int PositionY = 14;
        [SerializeField] public WaveCharacterOverrides ValueOverrides = new WaveCharacterOverrides();
        [SerializeField] public uint RewardReduction = 1;
    }
}
