/*
 * Runs a three-phase routine, one step per fixed update, until a phase ends it: walk from the hide
 * point to a start position, fight enemies until a timer reaches AttackDuration, then walk back
 * while ramming nearby enemies. The flags _isMovingToField, _isAttacking and _isExitingField
 * select the phase, and each loop step runs at most one branch. StartBehavior subscribes to the
 * battle-state change and the animator's attack-ended event. FinishBehavior removes both, resets
 * the run state, places the bear at the hide point and raises BehaviorEnd. _isAttackInProcess is
 * set when a swing starts and cleared by the animator event, which keeps targets from being
 * switched mid-swing.
 */
using System;
using System.Collections;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Effects;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.CoroutineRunnerService;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class MyWayOutAbilityAI
    {
        /// <summary>
        /// BearMoveSpeed is sent to the animator while walking. MovePrecision is the distance, in
        /// world units, at which a destination counts as reached.
        /// </summary>
        private const float BearMoveSpeed = 3f;
        private const float MovePrecision = 0.1f;
        private const float LerpRotationCoefficient = 0.3f;
        private readonly Transform _bear;
        private readonly AbilityMovement _movement;
        private readonly AbilityAttack _attack;
        private readonly AbilityRam _ramAttack;
        private readonly BearAbilityAnimator _bearAbilityAnimator;
        private readonly BattleState _battleState;
        private readonly BearAnimatorAttackHandler _bearAnimatorAttackHandler;
        private readonly BearEffects _bearEffects;
        private readonly ICoroutineRunner _coroutineRunner;
        private readonly ISoundService _soundService;
        private readonly MyWayOutAbilityAIEnemySearcher _enemySearcher;
        private Coroutine _behaviourCoroutine;

        private Enemy _mainTarget;
        private Enemy _additionalTarget;
        private Enemy _attackTarget;
        /// <summary>
        /// Running total of Time.deltaTime during the attack phase. Its exact value 0 marks the
        /// first attack step.
        /// </summary>
        private float _attackTimer;
        private bool _isBehaviorActive;
        private bool _isAttacking;
        private bool _isMovingToField;
        private bool _isExitingField;
        private bool _isRamAnimationEnable;
        /// <summary>
        /// True from AttackTarget until the animator's OnAttackEnded calls OnAttackEnd.
        /// </summary>
        private bool _isAttackInProcess;
        private readonly Vector3 _startAttackPos = new Vector3(27.26f, 0f, -5.4f);
        private readonly Vector3 _hidePos = new Vector3(27.26f, 0f, -13.4f);
        private readonly SoundsID[] _attackSounds = { SoundsID.MyWayOut1, SoundsID.MyWayOut2 };

        public event Action AttackStarted;
        public event Action AttackEnded;
        public event Action BehaviorEnd;

        public float AttackDuration { get; set; }
        public float IdleWaitTime { get; set; }

        public MyWayOutAbilityAI(Transform bear, AbilityMovement movement, AbilityAttack attack, AbilityRam ramAttack,
            ICoroutineRunner coroutineRunner, BearAbilityAnimator bearAbilityAnimator, BattleState battleState,
            BearAnimatorAttackHandler bearAnimatorAttackHandler, BearEffects bearEffects, ISoundService soundService,
            MyWayOutAbilityAIEnemySearcher enemySearcher)
        {
            _enemySearcher = enemySearcher;
            _bearEffects = bearEffects;
            _bearAnimatorAttackHandler = bearAnimatorAttackHandler;
            _battleState = battleState;
            _bearAbilityAnimator = bearAbilityAnimator;
            _ramAttack = ramAttack;
            _coroutineRunner = coroutineRunner;
            _bear = bear;
            _movement = movement;
            _attack = attack;
            _soundService = soundService;
        }

        public void StartBehavior()
        {
            // Guard against a second start. Without it the event handlers would be subscribed
            // twice.
            if (_isBehaviorActive)
                return;

            _battleState.StateChanged += Hide;
            _bearAnimatorAttackHandler.OnAttackEnded += OnAttackEnd;

            _isBehaviorActive = true;
            _isAttacking = true;
            _isMovingToField = true;
            // Zeroing the timer makes AttackStarted fire on the first attack step.
            _attackTimer = 0f;

            // Stops any leftover coroutine so that two loops never drive the same bear.
            if (_behaviourCoroutine != null)
                _coroutineRunner.StopCoroutine(_behaviourCoroutine);

            _behaviourCoroutine = _coroutineRunner.StartCoroutine(UpdateBehaviour());
        }

        /// <summary>
        /// Bound to StateChanged, so any battle-state change ends the run at once. It skips the
        /// walk back and the ram phase.
        /// </summary>
        public void Hide()
        {
            _movement.SetOnField(false);
            _bearEffects.HideAllEffects();
            FinishBehavior();
        }

        /// <summary>
        /// Only halts the coroutine. Flags, subscriptions and IsLocked in the owner stay as they
        /// are.
        /// </summary>
        public void StopBehavior() => _coroutineRunner.StopCoroutine(_behaviourCoroutine);

        /// <summary>
        /// The loop ends when FinishBehavior clears _isBehaviorActive. FinishBehavior also stops
        /// this coroutine itself.
        /// </summary>
        private IEnumerator UpdateBehaviour()
        {
            while (_isBehaviorActive)
            {
                if (_isMovingToField)
                {
                    ExecuteMoveToFieldBehavior();
                }
                else if (_isAttacking)
                {
                    // Time.deltaTime is added after each attack step, once for each fixed-update
                    // wait, and that running total is compared with AttackDuration.
                    ExecuteAttackBehavior();
                    _attackTimer += Time.deltaTime;
                }
                else if (_isExitingField)
                {
                    ExecuteHideBehavior();
                }

                // Steps are paced by fixed updates, but the timer adds Time.deltaTime. Inside a
                // fixed-update callback that property returns the fixed timestep.
                yield return new WaitForFixedUpdate();
            }
        }

        private void ExecuteMoveToFieldBehavior()
        {
            // Walks until within 0.1 units of the start point. On arrival it stops the walk
            // animation, marks the bear as on the field and hands over to the attack phase.
            if (Vector3.Distance(_bear.position, _startAttackPos) > MovePrecision)
            {
                _bearAbilityAnimator.Move(BearMoveSpeed);
                _movement.MoveTowards(_startAttackPos);
            }
            else
            {
                _bearAbilityAnimator.StopMove();
                _movement.SetOnField(true);
                _isMovingToField = false;
            }
        }

        private void ExecuteAttackBehavior()
        {
            // Picks a new main target when the current one is missing, unkillable or at zero
            // health. It does this only between swings and when no valid attack target is locked.
            // It passes the remaining time: with AttackDuration 10 and a timer of 4, the searcher
            // gets 6.
            if (_mainTarget == null || _mainTarget.EnemyHealth.UnKillable || _mainTarget.EnemyHealth.Current <= 0)
            {
                if (!_isAttackInProcess)
                {
                    if (_attackTarget == null || _attackTarget.EnemyHealth.UnKillable)
                        _mainTarget = _enemySearcher.FindNearestEnemyToBearAndBase(AttackDuration - _attackTimer);
                }
            }

            // A locked attack target comes first. The bear turns smoothly toward it during a
            // swing, strikes when in range and off cooldown, and otherwise chases it.
            if (_attackTarget != null && !_attackTarget.EnemyHealth.UnKillable)
            {
                if (_bearAbilityAnimator.IsAttacking && _isAttackInProcess)
                    _movement.LerpLookAt(_attackTarget.transform.position, LerpRotationCoefficient);
                else if (_attack.IsInRange(_bear, _attackTarget.transform) && _attack.IsCanAttack())
                    AttackTarget(_attackTarget);
                else
                    FollowTarget(_attackTarget);
            }
            else if (_mainTarget != null)
            {
                // The main target is struck only when no swing is running. Once struck it becomes
                // the locked attack target, and its death event later clears the lock.
                if (!_bearAbilityAnimator.IsAttacking && !_isAttackInProcess && _attack.IsInRange(_bear, _mainTarget.transform) &&
                    _attack.IsCanAttack())
                {
                    AttackTarget(_mainTarget);
                    _attackTarget = _mainTarget;

                    if (_mainTarget != null)
                        _mainTarget.OnDeadAction += OnTargetDead;

                    _movement.FollowTarget(_mainTarget.transform);
                }
                else
                {
                    // While the main target is out of reach, look for a killable enemy that is
                    // inside the search radius and strictly closer than the main target.
                    _additionalTarget = _enemySearcher.FindAdditionalTarget(_mainTarget, _bear);

                    if (_additionalTarget != null)
                    {
                        if (!_bearAbilityAnimator.IsAttacking && !_isAttackInProcess &&
                            _attack.IsInRange(_bear, _additionalTarget.transform) && _attack.IsCanAttack())
                        {
                            AttackTarget(_additionalTarget);
                            _attackTarget = _additionalTarget;

                            if (_additionalTarget != null)
                                _additionalTarget.OnDeadAction += OnTargetDead;
                        }

                        // The bear heads for the additional target even on steps where it cannot
                        // strike yet.
                        _movement.FollowTarget(_additionalTarget.transform);
                    }
                    else
                    {
                        // With no closer enemy, the bear chases the main target, but not during a
                        // swing.
                        if (!_bearAbilityAnimator.IsAttacking && !_isAttackInProcess)
                            FollowTarget(_mainTarget);
                    }
                }
            }

            // Exact float test. It holds on the first attack step after a start, because the timer
            // is increased only after this method returns.
            if (_attackTimer == 0f)
                AttackStarted?.Invoke();

            // Ends the attack phase. The next loop step runs ExecuteHideBehavior, because
            // _isExitingField is now set and _isAttacking is cleared.
            if (_attackTimer >= AttackDuration)
            {
                _isAttacking = false;
                _isExitingField = true;
                _movement.SetOnField(false);
                _soundService.PlayShotSound(SoundsID.BatteryLow, _bear.position);

                AttackEnded?.Invoke();
            }
        }

        private void FollowTarget(Enemy target) => _movement.FollowTarget(target.transform);

        private void AttackTarget(Enemy target)
        {
            _isAttackInProcess = true;
            // The integer overload of Random.Range excludes its upper bound, so this picks index 0
            // or 1 of the two sounds.
            int soundIndex = Random.Range(0, _attackSounds.Length);
            _soundService.PlayShotSound(_attackSounds[soundIndex], _bear.position);
            _attack.Attack(target);
            // Snaps the rotation at the start of a swing. Later steps in the swing use LerpLookAt
            // instead.
            _movement.LookAt(target.transform.position);
        }

        private void ExecuteHideBehavior()
        {
            if (Vector3.Distance(_bear.position, _hidePos) > MovePrecision)
            {
                // On the way back, the bear rams the nearest killable enemy whenever the ram
                // cooldown and range allow. That enemy is stored as _mainTarget without a death
                // subscription.
                if (_ramAttack.IsCanAttack())
                {
                    _mainTarget = _enemySearcher.FindNearestEnemyToBear(_bear);

                    if (_mainTarget != null)
                        if (_ramAttack.IsInRange(_bear, _mainTarget.transform))
                            _ramAttack.Attack(_mainTarget);
                }

                // The flag makes the ram animation switch on only once per walk back.
                if (!_isRamAnimationEnable)
                {
                    _bearAbilityAnimator.UpdateRamEnable(true);
                    _isRamAnimationEnable = true;
                }

                _movement.MoveTowards(_hidePos, LerpRotationCoefficient);
            }
            else
            {
                // The bear has arrived at the hide point, so the run ends.
                FinishBehavior();
            }
        }

        /// <summary>
        /// Reached either on arrival at the hide point or through Hide. _isAttacking and
        /// _isMovingToField are not cleared here, and StartBehavior sets them again on the next
        /// run.
        /// </summary>
        private void FinishBehavior()
        {
            _battleState.StateChanged -= Hide;
            _bearAnimatorAttackHandler.OnAttackEnded -= OnAttackEnd;
            _attackTimer = 0f;
            _isBehaviorActive = false;
            _isExitingField = false;
            _isAttackInProcess = false;
            _bearAbilityAnimator.StopMove();
            _bearAbilityAnimator.UpdateRamEnable(false);
            _isRamAnimationEnable = false;
            // Teleporting covers runs that Hide cut short somewhere on the field.
            _bear.position = _hidePos;

            if (_behaviourCoroutine != null)
            {
                _coroutineRunner.StopCoroutine(_behaviourCoroutine);
                _behaviourCoroutine = null;
            }

            // Only the current main target is unsubscribed here. Other targets unsubscribe when
            // OnTargetDead runs for them.
            if (_mainTarget != null)
                _mainTarget.OnDeadAction -= OnTargetDead;

            BehaviorEnd?.Invoke();
        }

        private void OnAttackEnd() => _isAttackInProcess = false;

        /// <summary>
        /// The main target is dropped only during an active attack phase. Any other dead enemy is
        /// simply unsubscribed. The locked attack target is cleared in either case, so the next
        /// step picks a new one.
        /// </summary>
        private void OnTargetDead(Enemy enemy)
        {
            if (_mainTarget == enemy && _isBehaviorActive && _isAttacking)
                _mainTarget = null;
            else if (enemy != null)
                enemy.OnDeadAction -= OnTargetDead;

            if (enemy != null && enemy == _attackTarget)
                _attackTarget = null;
        }
    }
}
