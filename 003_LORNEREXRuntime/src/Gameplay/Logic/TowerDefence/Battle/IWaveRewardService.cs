using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    /// <summary>
    /// The service responsible for calculating the reward for completing a wave
    /// </summary>
    public interface IWaveRewardService
    {
        /// <summary>
        /// Honey collected from wave rewards, before any reduction.
        /// </summary>
        public uint Honey { get; }

        /// <summary>
        /// A multiplier for calculating rewards.  
        /// Increases for some items in the inventory.
        /// </summary>
        public float HoneyMultiplier { get; set; }

        /// <summary>
        /// Honey reduction multiplier at level defeat
        /// Used, for example, to impose a penalty after defeat in the infinite wave
        /// </summary>
        public uint HoneyReduction { get; set; }

        /// <summary>
        /// Calculates wave reward
        /// </summary>
        public void GiveReward(BearID bear);
        
        /// <summary>
        /// Resets reduction after a level defeat
        /// Used, for example, to reset the penalty after being defeated in an infinite wave
        /// </summary>
        public void ResetReduction();
    }
}
