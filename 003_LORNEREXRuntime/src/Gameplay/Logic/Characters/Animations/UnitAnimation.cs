/*
 * Drives a unit's Animator from gameplay: attack and ability triggers, a second attack flag, an
 * attack speed multiplier, and a moving flag taken from the NavMeshAgent's velocity. An attack
 * runs in two steps. PlayAttack stores a callback and fires the trigger, and later the clip's
 * animation event calls OnAttack, which runs that callback once. Sound requests raised by clips
 * are forwarded to listeners through OnPlayedSound.
 */
using UnityEngine;
using UnityEngine.AI;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Music.Services;
using Zenject;
using System;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Animations
{
    public class UnitAnimation : MonoBehaviour
    {
        /// <summary>
        /// Velocity magnitude, in units per second. Above it the moving flag turns on and below it
        /// the flag turns off, so a speed of exactly 0.2 keeps the current state.
        /// </summary>
        private const float Threshold = 0.2f;
        
        [SerializeField] 
        private string _movingKey = "Wheels";
        [SerializeField] 
        private string _attackKey = "Attack";
        [SerializeField] 
        private string _secondAttackKey = "Attack2";
        [SerializeField]
        private string _abilityKey = "Ability";
        [SerializeField]
        private string _attackSpeedCoefficientKey = "AttackSpeedCoefficient";
        
        [SerializeField]
        protected Animator _animator;
        [SerializeField]
        private NavMeshAgent _agent;

        private bool _isMoving;

        private int _movingKeyHash;
        private int _attackKeyHash;
        private int _secondAttackKeyHash;
        private int _abilityKeyHash;
        private int _attackSpeedCoefficientHash;

        private Action _savedAttackCallback;

        public event Action<SoundsID> OnPlayedSound;

        /// <summary>
        /// Parameter names are hashed once here, so changing the key strings after Awake does not
        /// change which parameters are set.
        /// </summary>
        protected virtual void Awake()
        {
            _movingKeyHash = Animator.StringToHash(_movingKey);
            _attackKeyHash = Animator.StringToHash(_attackKey);
            _secondAttackKeyHash = Animator.StringToHash(_secondAttackKey);
            _abilityKeyHash = Animator.StringToHash(_abilityKey);
            _attackSpeedCoefficientHash = Animator.StringToHash(_attackSpeedCoefficientKey);
        }

        /// <summary>
        /// Only one callback is held. A second PlayAttack before the animation event replaces the
        /// first callback, which then never runs.
        /// </summary>
        public void PlayAttack(Action onAttackCallback = null)
        {
            _savedAttackCallback = onAttackCallback;
            _animator.SetTrigger(_attackKeyHash);
        }
        
        public void PlaySecondAttack(bool value)
        {
            _animator.SetBool(_secondAttackKeyHash, value);
        }

        public void PlayAbilityAsTrigger()
        {
            _animator.SetTrigger(_abilityKeyHash);
        }

        // method for animation event
        public void OnAttack()
        {
            // The callback is cleared after it runs, so a repeated event from the clip with no new
            // PlayAttack in between does nothing.
            _savedAttackCallback?.Invoke();
            _savedAttackCallback = null;
        }

        // method for animation event
        public void OnPlaySound(SoundsID key)
        {
            OnPlayedSound?.Invoke(key);
        }

        public void SetAttackAnimationSpeedCoefficient(float coefficient)
        {
            _animator.SetFloat(_attackSpeedCoefficientHash, coefficient);
        }

        /// <summary>
        /// Keeps the moving flag in step with the agent and writes it to the Animator only when it
        /// changes. The checks short-circuit, so isStopped and velocity are read only on an agent
        /// that is active and enabled.
        /// </summary>
        private void Update()
        {
            if (!_isMoving && _agent.isActiveAndEnabled && !_agent.isStopped)
            {
                if (_agent.velocity.magnitude > Threshold)
                {
                    _isMoving = true;
                    _animator.SetBool(_movingKeyHash, _isMoving);
                }
            }

            if (_isMoving)
            {
                if (!_agent.isActiveAndEnabled || _agent.isStopped || (_agent.velocity.magnitude < Threshold)) 
                {
                    // If the agent component itself was disabled, the flag stays as it was. An
                    // agent that is inactive only because its GameObject is off still clears the
                    // flag.
                    if (_agent.enabled == true) // if enabled and stopped
                    {
                        _isMoving = false;
                        _animator.SetBool(_movingKeyHash, _isMoving);
                    }
                }
            }
        }
    }
}
