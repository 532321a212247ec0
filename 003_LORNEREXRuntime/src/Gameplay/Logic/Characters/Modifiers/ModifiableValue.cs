/*
 * Float stat whose result is the base value multiplied by every active modifier. Each modifier is
 * keyed by an enum value and stored with the character that applied it, and adding or removing one
 * recalculates the result at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers
{
    [Serializable]
    public class ModifiableValue<TKey> where TKey : Enum
    {
        [SerializeField] 
        private float _value;
        [SerializeField]
        private float _resultValue;
        public float Value => _resultValue;
        
        private readonly Dictionary<TKey, float> _buffs = new();
        private readonly Dictionary<TKey, CharacterBase> _buffsOwners = new();
        
        public ModifiableValue(float value)
        {
            _value = value;
            _resultValue = value;
        }
        
        public void AddModifier(TKey key, float value, CharacterBase buffOwner)
        {
            // TryAdd keeps the first value stored for a key, so adding an existing key again
            // changes nothing except running the recalculation.
            _buffs.TryAdd(key, value);
            _buffsOwners.TryAdd(key, buffOwner);
            CalculateValue();
        }

        public bool HasModifier(TKey key)
        {
            return _buffs.ContainsKey(key);
        }

        public CharacterBase GetBuffOwner(TKey key)
        {
            // Throws KeyNotFoundException for a key that has no modifier; check HasModifier first.
            return _buffsOwners[key];
        }
        
        public void RemoveModifier(TKey key)
        {
            _buffs.Remove(key);
            _buffsOwners.Remove(key);
            CalculateValue();
        }

        private void CalculateValue()
        {
            // A base of 2 with modifiers 0.5 and 1.5 gives 2 * 0.5 * 1.5 = 1.5; with no modifiers
            // the result equals the base.
            _resultValue = _value;
            foreach (var buffValue in _buffs.Values)
            {
                _resultValue *= buffValue;
            }
        }
    }
}
