/*
 * Holds a character's hit points and defence. It raises OnCurrentHPChanged when HP changes and
 * OnDamageTaken after each accepted hit. ApplyDamage acts only during a defence battle, and only
 * while play is interactive and unpaused.
 */
using System;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public abstract class CharacterHealth : MonoBehaviour
    {
        [SerializeField] private float _maxHP;
        [SerializeField] private float _defence;
        [SerializeField] private float _currentHP;

        [Inject]
        private readonly PauseService _pauseService;

        [Inject]
        private readonly IBattle _battle;

        private float _damageTaken;

        public float Current
        {
            // Reads are rounded with Math.Round's default round-to-even rule, so 0.4 or 0.5 HP
            // reads as 0 and counts as dead in CharacterDeath.Check.
            get => (float)Math.Round(_currentHP);
            set
            {
                if (MathExtension.IsEqual(_currentHP, value))
                    return;

                _currentHP = value;

                OnCurrentHPChanged?.Invoke();
            }
        }

        public bool UnKillable { get; set; }

        public float DamageTaken
        {
            get => _damageTaken;
            protected set
            {
                // The setter adds instead of replacing, so DamageTaken is a running total of
                // requested damage.
                _damageTaken += value; 
                OnDamageTaken?.Invoke();
            }
        }

        public float Defence => _defence;
        public float HpPercent => Current / MaxHP;

        public float MaxHP
        {
            get => _maxHP;
            set => _maxHP = value;
        }

        public event Action OnCurrentHPChanged;
        public event Action OnDamageTaken;

        private void Awake()
        {
            // A serialized HP of 0 is treated as unset and filled to MaxHP.
            if (_currentHP == 0)
                ResetHealth();
        }

        public void ResetHealth() => Current = _maxHP;

        public void Init(float maxHP, float defence)
        {
            // Current is assigned first, so the change event fires while MaxHP and Defence still
            // hold their old values.
            Current = maxHP;
            _maxHP = maxHP;
            _defence = defence;
        }

        public float ApplyDamage(float damage)
        {
            if (!_battle.IsDefence)
                return 0;
            
            if (Current.IsZero() || UnKillable || !_pauseService.CanInteract || _pauseService.IsPaused)
                return 0;

            float prevValue = _currentHP;
            // The upper bound MaxHP + Defence lets a negative damage heal above MaxHP by up to
            // Defence. Example: HP 50 and damage 70 clamp to 0, so the method returns 50 while
            // DamageTaken grows by 70.
            Current = Mathf.Clamp(_currentHP - damage, 0, MaxHP + Defence);
            float damageReal = prevValue - _currentHP;

            DamageTaken = damage;
            
            return damageReal;
        }
    }
}
