using System;

namespace LORNEREX.Runtime.Gameplay.Logic.Currency
{
    /// <summary>
    /// A named currency held as a uint, with set, add and spend calls, where spending returns a
    /// bool, plus an OnAmountChanged event.
    /// </summary>
    public interface ISoftCurrency
    {
        string Name { get; }
        uint Amount { get; }
        event Action OnAmountChanged;

        void SetAmount(uint amount);
        void AddAmount(uint amount);
        bool SpendAmount(uint amount);
    }
}
