/*
 * Tracks an unsigned amount of one soft currency. It raises OnAmountChanged on each set, add or
 * successful spend, and logs each operation at the GameplayInfo level.
 */
using System;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Gameplay.Logic.Currency
{
    [Serializable]
    public class SoftCurrency : ISoftCurrency
    {
        public event Action OnAmountChanged;

        public virtual string Name { get; private set; }
        public uint Amount { get; private set; }

        public SoftCurrency()
        {
            Amount = 0;
        }

        public void SetAmount(uint amount)
        {
            // Zeroing the value directly and then adding means only one change event fires,
            // carrying the final value. Example: with 10 held, SetAmount(3) leaves 3.
            Amount = 0;
            ChangeAmount((int)amount);
            LogService.Log<SoftCurrency>($"Валюте {Name} задано значение {amount}", LogLevel.GameplayInfo);
        }

        public void AddAmount(uint amount)
        {
            ChangeAmount((int)amount);
            LogService.Log<SoftCurrency>($"Валюте {Name} добавлено {amount}, общее количество валюты: {Amount}",
                LogLevel.GameplayInfo);
        }

        public bool SpendAmount(uint amount)
        {
            // A spend larger than the balance changes nothing and returns false, so this path
            // never takes Amount below zero.
            if (amount > Amount)
            {
                LogService.Log<SoftCurrency>(
                    $"Валюта {Name} не может быть потрачена в количестве {amount}, так как общее количество валюты: {Amount}",
                    LogLevel.GameplayInfo);
                return false;
            }
            
            ChangeAmount(-(int)amount);
            LogService.Log<SoftCurrency>($"Валюта {Name} потрачена в количестве {amount}, общее количество валюты: {Amount}",
                LogLevel.GameplayInfo);

            return true;
        }

        private void ChangeAmount(int amount)
        {
            Amount = (uint)(Amount + amount);
            OnAmountChanged?.Invoke();
        }
    }
}
