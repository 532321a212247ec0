/*
 * Runs a unit ability through a timed cycle: an optional preparation step, a wind-up of
 * _timeToActivate seconds, an active window of _activeTime seconds, then a reload of _reloadTime
 * seconds before it can be used again. One coroutine handle tracks the running phase, and a
 * private state value drives the availability properties. Subclasses supply what happens on
 * activation, deactivation and reload end. Locked fires when a cycle starts, and Unlocked fires
 * when the ability becomes ready again, either after reload or on Reset, which the robot's
 * state-machine stop and any switch to a non-defence battle state trigger.
 */
using System;
using System.Collections;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Gameplay.Services.Pools;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.Unit;
using LORNEREX.Runtime.UI.Services;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities
{
    public abstract class BaseUnitAbility : MonoBehaviour
    {
        [Header("")] 
        [SerializeField] private float _timeToActivate = 1;
        [SerializeField] private float _activeTime = 5;
        [SerializeField] private float _reloadTime = 5;
        [SerializeField] private Robot _robot;
        [SerializeField] protected SoundsID _abilitySoundId;

        /// <summary>
        /// Handle of the running activation or reload coroutine; TryActivate refuses to start while
        /// it is set.
        /// </summary>
        private Coroutine _coroutine;
        /// <summary>
        /// None means ready, InProgress covers both wind-up and active window, and Reloaded is set
        /// when the cooldown starts and cleared when it ends.
        /// </summary>
        private AbilityState _currentState;
        private IUIFactory _uiFactory;
        private IEffectsService _effectsService;
        private IWaveStatistics _waveStatistics;

        public event Action Locked;

        public event Action Unlocked;
        
        public float Cooldown => _reloadTime;
        public float Duration => _activeTime;
        /// <summary>
        /// Wind-up plus active window, e.g. the defaults give 1 + 5 = 6 seconds.
        /// </summary>
        public float CombinedDuration => _activeTime + _timeToActivate;
        
        public bool IsAvailable => _currentState == AbilityState.None;
        public bool IsInProgress => _currentState == AbilityState.InProgress;
        public bool IsReloaded => _currentState == AbilityState.Reloaded;
        /// <summary>
        /// Seconds left in the cooldown, clamped to 0.._reloadTime: with _reloadTime 5 and 2
        /// seconds since StartReloadTime it gives 3. Before any reload StartReloadTime is 0, so
        /// once Time.time passes _reloadTime this yields 0.
        /// </summary>
        public float LastTimeToReload => Mathf.Clamp(_reloadTime - (Time.time - StartReloadTime), 0, _reloadTime);

        protected LocalEventBus EventBus => _robot.EventBus;

        protected Robot Robot => _robot;
        
        protected ISoundService SoundService { get; private set; }
        /// <summary>
        /// Fraction of the whole cycle elapsed since activation: with defaults the cycle is 1 + 5 +
        /// 5 = 11 s, so 5.5 s after activation gives 0.5. It is not clamped and keeps growing past
        /// 1 after the cycle ends.
        /// </summary>
        public float LastTimeToReloadInPercent =>
            (Time.time - StartActivateTime) / (_timeToActivate + _activeTime + _reloadTime);

        public float StartReloadTime { get; private set; }
        
        public float StartActivateTime { get; private set; }

        public BattleState BattleState { get; private set; } 
        
        /// <summary>
        /// Awake subscribes through BattleState, so this injection must have run before Awake.
        /// </summary>
        [Inject]
        private void Construct(
            BattleState battleState, 
            IUIFactory uiFactory,
            ISoundService soundService, 
            IEffectsService effectsService,
            IWaveStatistics waveStatistics)
        {
            _waveStatistics = waveStatistics;
            _effectsService = effectsService;
            SoundService = soundService;
            BattleState = battleState;
            _uiFactory = uiFactory;
        }
        
        protected virtual void Awake()
        {
            // Stopping the robot's state machine returns an interrupted ability to ready.
            _robot.OnStopStateMachine += Reset;
            BattleState.StateChanged += OnBattleStateChanged;
        }

        protected virtual void OnDestroy()
        {
            _robot.OnStopStateMachine -= Reset;
            BattleState.StateChanged -= OnBattleStateChanged;
        }

        /// <summary>
        /// Ends the cycle early and goes straight into reload; it also applies during wind-up, in
        /// which case OnDeactivated runs without OnActivated having run. Does nothing while ready
        /// or reloading.
        /// </summary>
        public void Stop()
        {
            if (_currentState == AbilityState.InProgress)
            {
                // The activation coroutine must stop first, or its timer would later call
                // Deactivate again and start a second reload.
                this.SafeStopCoroutine(_coroutine);
                Deactivate();
            }
        }

        /// <summary>
        /// Cancels whatever phase is running and makes the ability ready at once, skipping the
        /// remaining cooldown; OnReloaded is not called, and Unlocked fires even if the ability was
        /// already ready.
        /// </summary>
        public void Reset()
        {
            StopAllCoroutines();
            
            if (_currentState == AbilityState.InProgress)
                OnDeactivated();

            _coroutine = null;

            _currentState = AbilityState.None;
            Unlocked?.Invoke();
        }

        protected abstract void OnActivated();
        protected abstract void OnDeactivated();
        protected abstract void OnReloaded();

        public bool TryManualActivate()
        {
            bool isActivated = TryActivate();

            if (isActivated)
                _waveStatistics.Add(_robot.Owner, UnitStats.ManualAbilityUsedNumber, 1);

            return isActivated;
        }

        public bool TryProgramActivate()
        {
            bool isActivated = TryActivate();
            
            if (isActivated)
                _waveStatistics.Add(_robot.Owner, UnitStats.ProgramAbilityUsedNumber, 1);

            return isActivated;
        }
        
        private bool TryActivate()
        {
            // Both conditions block activation: the state must be None and no phase coroutine may
            // be tracked.
            if (IsAvailable == false || _coroutine != null)
                return false;

            // StartActivateTime feeds LastTimeToReloadInPercent.
            StartActivateTime = Time.time;
            _currentState = AbilityState.InProgress;
            _coroutine = StartCoroutine(StartActivate());
            
            Locked?.Invoke();
            return true;
        }
        
        private IEnumerator StartActivate()
        {
            PrepareActivate();

            yield return new WaitForSeconds(_timeToActivate);
            OnActivated();
            yield return new WaitForSeconds(_activeTime);
            
            // Deactivate stores the reload coroutine in _coroutine and the next line clears it, so
            // during reload the handle is null; the Reloaded state is what keeps TryActivate
            // refusing.
            Deactivate();
            _coroutine = null;
        }

        private void Deactivate()
        {
            OnDeactivated();
            _coroutine = StartCoroutine(Reloading());
        }

        protected virtual void PrepareActivate()
        {
            
        }

        /// <summary>
        /// Follow-type effects also get the target so they track it while playing.
        /// </summary>
        protected void PlayVFX(EffectType type, Transform target)
        {
            VfxElement vfx = _effectsService.SpawnVfX(type, target);

            if (vfx is FollowVfxElement fvc)
                fvc.SetTarget(target);
            
            vfx.Play();
        }

        /// <summary>
        /// Sets the state and timestamp first so the reload properties read correctly from the
        /// first frame, then after the wait makes the ability ready before calling OnReloaded and
        /// Unlocked.
        /// </summary>
        private IEnumerator Reloading()
        {
            _currentState = AbilityState.Reloaded;
            StartReloadTime = Time.time;
            
            yield return new WaitForSeconds(_reloadTime);
            
            _currentState = AbilityState.None;
            _coroutine = null;

            OnReloaded();

            Unlocked?.Invoke();
        }

        /// <summary>
        /// Any battle state change that leaves defence cancels the ability and clears its cooldown.
        /// </summary>
        private void OnBattleStateChanged()
        {
            if (BattleState.IsDefence == false)
                Reset();
        }

        private enum AbilityState
        {
            None,
            InProgress,
            Reloaded
        }
    }
}
