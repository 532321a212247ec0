/*
 * Area buff for a robot's unit. While active, it adds a fire-rate modifier under
 * FireRateBuffKeys.Loading to each allied PlayerUnit within _range, removes it as they leave, and
 * plays a looping sound attached to this object. Activate buffs units already in range by checking
 * distance; later arrivals come in through trigger events. Deactivate strips every modifier and
 * clears the list. Leaving the defence phase of BattleState deactivates it, and while it runs each
 * frame adds time to the owner's wave statistics.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Animations;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{ 
    [RequireComponent(typeof(SphereCollider))]
    public class UnitLoading : MonoBehaviour
    {
        [SerializeField] private float _range = 1;
        [SerializeField] private SphereCollider _collider;
        [SerializeField] private Robot _robot;
        [SerializeField] private float _fireRateMultiply;
        [SerializeField] private GameObject _vfx;
        [SerializeField] private UnitAnimation _animation;
        [SerializeField] private SoundsID _effectSoundId;

        private bool _isActive;
        private BattleState _battleState;
        /// <summary>
        /// Units currently carrying the modifier; Deactivate uses this list to remove exactly those
        /// modifiers.
        /// </summary>
        private readonly List<PlayerUnit> _buffedUnits = new ();
        private TargetUnitRangeScanner _eventInvoker;
        private IReadOnlyList<PlayerUnit> PlayerUnits => _robot.PlayerUnits;
        private ISoundService _soundService;
        private IWaveStatistics _waveStatistics;

        public int AllyCount => _buffedUnits.Count;

        [Inject]
        private void Construct(BattleState battleState, ISoundService soundService, IWaveStatistics waveStatistics)
        {
            _soundService = soundService;
            _battleState = battleState;
            _waveStatistics = waveStatistics;
        }

        private void OnBattleStateChanged()
        {
            // Any state change that leaves defence ends the buff.
            if (!_battleState.IsDefence)
                Deactivate();
        }

        private void Awake()
        {
            _vfx.SetActive(false);
            _battleState.StateChanged += OnBattleStateChanged;
            _eventInvoker = new TargetUnitRangeScanner(
                _robot,
                transform,
                _range,
                "Charger.TargetEnteredZone",
                "Charger.TargetLeftZone"
            );
        }

        private void OnDestroy()
        {
            _battleState.StateChanged -= OnBattleStateChanged;
        }

        public void Activate()
        {
            if (_isActive)
                return;

            _animation.PlaySecondAttack(true);
            _vfx.SetActive(true);
            _isActive = true;

            // Units already inside the zone raise no trigger enter, so activation checks distance
            // directly against the robot's PlayerUnits.
            foreach (var playerUnit in PlayerUnits)
            {
                if (Vector3.Distance(playerUnit.transform.position, transform.position) <= _range)
                {
                    AddBuff(playerUnit);
                    // Because of the playing check, only the first buffed unit actually starts the
                    // loop.
                    StartPlaySFX();
                }
            }
        }

        private void Update()
        {
            _eventInvoker.UpdateTimer();
            
            // Adds (count − 1) × deltaTime: three buffed units at deltaTime 0.02 add 0.04 seconds.
            // With one or no buffed unit nothing is recorded.
            if(_isActive && _buffedUnits.Count > 1)
            {
                var timeSpentUnderAbility = (_buffedUnits.Count - 1) * Time.deltaTime;
                _waveStatistics.Add(_robot.Owner, UnitStats.UnitsSpentTimeUnderAbility, timeSpentUnderAbility);
            }
        }

        public void Deactivate()
        {
            if (!_isActive)
                return;

            _animation.PlaySecondAttack(false);
            _vfx.SetActive(false);
            _isActive = false;

            foreach (var buffedUnit in _buffedUnits)
            {
                // Destroyed units compare equal to null in Unity and are skipped.
                if (buffedUnit == null)
                    continue;

                buffedUnit.PlayerUnitAttack.FireRate.RemoveModifier(FireRateBuffKeys.Loading);
            }

            _buffedUnits.Clear();
            StopLoopingSfx();
        }

        private void OnTriggerEnter(Collider other)
        {
            // The component is looked up on the collider's own GameObject, and nothing happens
            // while the buff is inactive.
            if (!other.TryGetComponent(out PlayerUnit playerUnit))
                return;

            if (!_isActive)
                return;

            AddBuff(playerUnit);
            StartPlaySFX();
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent(out PlayerUnit playerUnit) && _isActive && _buffedUnits.Contains(playerUnit))
            {
                RemoveBuff(playerUnit);
                _buffedUnits.Remove(playerUnit);
            }

            // The sound stops once no buffed unit remains, whether or not the buff is active.
            if (_buffedUnits.Count == 0)
                StopLoopingSfx();
        }

        private void AddBuff(PlayerUnit playerUnit)
        {
            _buffedUnits.Add(playerUnit);
            // The modifier carries _fireRateMultiply and the robot's owner; removing it needs only
            // the key.
            playerUnit.PlayerUnitAttack.FireRate.AddModifier(FireRateBuffKeys.Loading, _fireRateMultiply, _robot.Owner);
        }

        private void RemoveBuff(PlayerUnit playerUnit)
        {
            if (!_buffedUnits.Contains(playerUnit))
                return;

            _buffedUnits.Remove(playerUnit);
            playerUnit.PlayerUnitAttack.FireRate.RemoveModifier(FireRateBuffKeys.Loading);
        }

        private void StartPlaySFX()
        {
            // Checking first keeps a single loop per sound id on this object.
            if (!_soundService.IsLoopingPlaying(_effectSoundId, gameObject))
                _soundService.TryPlayLoopingAttachedToObject(_effectSoundId, gameObject, out _);
        }

        private void StopLoopingSfx()
        {
            if (_soundService.IsLoopingPlaying(_effectSoundId, gameObject))
                _soundService.StopLoopingAttachedToObject(_effectSoundId, gameObject);
        }

        public bool TargetInRange()
        {
            // Expects _robot.TargetUnit to be set, and measures distance from this object against
            // _range.
            return Vector3.Distance(transform.position, _robot.TargetUnit.transform.position) <= _range;
        }
    }
}
