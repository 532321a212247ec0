/*
 * Soft currency used for tower-defence purchases. It starts at a given amount, reports whether a
 * price is affordable, subtracts on Buy and adds on Sell.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Currency;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence
{
    [Serializable]
    public class Honey : SoftCurrency
    {
        public Honey(uint honeyCount)
        {
            SetAmount(honeyCount);
        }

        public override string Name => "Honey";

        public bool CanBuy(uint price)
        {
            return Amount >= price;
        }

        /// <summary>
        /// Buy does not call CanBuy, so checking affordability is left to the caller.
        /// </summary>
        public void Buy(uint price)
        {
            SpendAmount(price);
        }

        public void Sell(uint price)
        {
            AddAmount(price);
        }
    }
}
