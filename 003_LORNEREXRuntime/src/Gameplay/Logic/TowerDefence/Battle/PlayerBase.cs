/*
 * Keeps the player base's health between zero and the configured maximum, copies every change into
 * the current saved game info, and raises events when the base is damaged, destroyed or reached by
 * an enemy. Init must be called after injection: it hooks the save mirror and restores health from
 * the save.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.LogService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public class PlayerBase : MonoBehaviour
    {
        [SerializeField]
        private List<Vector3> _sparkPoints;

        [SerializeField]
        private int _maxBaseHealth;

        [SerializeField]
        private int _baseHealth;

        private bool _isAlive;

        public event Action OnBaseDestroyed;
        public event Action OnHealthChanged;
        public event Action OnEnemyNearToBase;
        public event Action OnBaseDamaged;

        public int BaseHealth => _baseHealth;
        public int MaxHealth => _maxBaseHealth;
        /// <summary>
        /// Destroyed means exactly zero health, which the clamp in ChangeBaseHealth can reach but
        /// never go below.
        /// </summary>
        public bool IsBaseDestroyed => _baseHealth == 0;

        private SavesService _savesService;
        private IEffectsService _effectsService;
        private IWaveController _waveController;
        private ISoundService _soundService;

        [Inject]
        private void Construct(SavesService savesService, IEffectsService effectsService, IWaveController waveController, ISoundService soundService)
        {
            _soundService = soundService;
            _effectsService = effectsService;
            _savesService = savesService;
            _waveController = waveController;
        }

        public void Init()
        {
            OnHealthChanged += HealthChanged;
            RestartBase();
        }

        private void OnDestroy()
        {
            OnHealthChanged -= HealthChanged;
        }

        private void HealthChanged()
        {
            _savesService.GameInfo.PlayerBaseHealth = _baseHealth;
        }

        public void SetupBase(int health)
        {
            // A saved health of zero is treated as a fresh base, so a destroyed base reloads at
            // full health. Values above the maximum are not clamped here.
            if (health == 0)
            {
                health = _maxBaseHealth;
            }

            _isAlive = true;
            _baseHealth = health;

            LogService.Log<PlayerBase>($"Здоровье базы задано {_baseHealth}", LogLevel.GameplayInfo);
            OnHealthChanged?.Invoke();
        }

        public void RestartBase()
        {
            SetupBase(_savesService.GameInfo.PlayerBaseHealth);
        }

        public void ResetBase()
        {
            SetupBase(_maxBaseHealth);
        }

        public void DealDamageToBase(int damage)
        {
            // After destruction, further damage is ignored until SetupBase revives the base.
            if (!_isAlive)
            {
                return;
            }

            ChangeBaseHealth(-damage);
            OnBaseDamaged?.Invoke();

            if (_baseHealth == 0)
            {
                _isAlive = false;
                OnBaseDestroyed?.Invoke();
            }
        }

        private void ChangeBaseHealth(int delta)
        {
            // For example, 10 health with a maximum of 20 and a delta of -15 gives 0, and a delta
            // of +15 gives 20.
            _baseHealth = Math.Clamp(_baseHealth + delta, 0, _maxBaseHealth);

            if (delta < 0)
            {
                foreach (Vector3 sparkPoint in _sparkPoints)
                {
                    _effectsService.SpawnVfX(EffectType.HitOnBase, sparkPoint, Quaternion.identity).Play();
                }
            }

            // The sound and the change event run for every change, including a heal or a zero
            // delta; only sparks need a negative delta.
            _soundService.PlayShotSound(SoundsID.BaseAttacked, transform.position);
            LogService.Log<PlayerBase>($"Здоровье базы изменено на {delta}, теперь оно составляет {_baseHealth}",
                LogLevel.GameplayInfo);
            OnHealthChanged?.Invoke();
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only colliders attached to a rigidbody that carries an Enemy raise the event.
            if (other.attachedRigidbody.TryGetComponent(out Enemy enemy))
            {
                OnEnemyNearToBase?.Invoke();
            }
        }
    }
}
