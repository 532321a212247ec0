/*
 * Reward amount stored as soft currency, set at construction and lowered by Reduce.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Currency;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence
{
    [Serializable]
    public class Reward : SoftCurrency
    {
        public override string Name => "Reward";

        public Reward(uint reward)
        {
            SetAmount(reward);
        }

        /// <summary>
        /// Caps delta at Amount: with Amount 5 and delta 8, only 5 is spent and the amount ends at
        /// 0.
        /// </summary>
        public void Reduce(uint delta) =>
            SpendAmount(delta < Amount ? delta : Amount);
    }
}
