/*
 * Drives a bombardier enemy that hunts player units with a behavior tree built in Awake. Once per
 * PlayerUnitCheckInterval, the tree either searches, when the unit is not attacking or holds no
 * target, or attacks the target it holds. An attack opens with one DistanceWeapon shot once the
 * unit is in range. That shot sets HasFired, and later passes use MeleeWeapon. Searching goes
 * through FindNewTarget, which reads the injected character factory to see whether any player unit
 * exists.
 */
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using CleverCrow.Fluid.BTs.Tasks;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class BombardierHunterAI : BombardierDefaultAI
    {
        /// <summary>
        /// Zenject sets this through Construct. FindNewTarget dereferences it, so the tree must not
        /// tick before injection has happened.
        /// </summary>
        private ICharacterFactory _characterFactory;

        [Inject]
        private void Construct(ICharacterFactory characterFactory)
        {
            _characterFactory = characterFactory;
        }
        
        /// <summary>
        /// With zero registered player units it skips FindTarget and sends the unit toward base.
        /// Target is left as it was in that case, not cleared.
        /// </summary>
        private void FindNewTarget()
        {
            if (_characterFactory.Registry.AllPlayerUnit.Count > 0)
            {
                FindTarget(tolerance: 1f);
            }
            else
            {
                Movement.SetMovementType(EnemyMovementType.ToBase);
            }
        }

        protected override void Awake()
        {
            // base.Awake runs first so the inherited setup exists. The Tree assigned below
            // replaces any tree the parent built.
            base.Awake();
            Movement.SetMovementType(EnemyMovementType.ToBase);

            // WaitTime holds the outer sequence until PlayerUnitCheckInterval passes. The selector
            // then runs the first branch whose condition holds, and every Do here returns Success,
            // so one branch acts per interval.
            Tree = new BehaviorTreeBuilder(gameObject)
                .Sequence("sequence")
                .WaitTime(PlayerUnitCheckInterval)
                .Selector("selector")
                .Sequence("sequence")
                .Condition(() => !IsAttack || Target == null)
                .Do(() =>
                {
                    FindNewTarget();
                    // _target1 mirrors Target after each search.
                    _target1 = Target;
                    if (Target == null && !IsAttack)
                    {
                        Movement.SetMovementType(EnemyMovementType.ToBase);
                        MeleeWeapon.SetFiring(false);
                    }
                    // CheckWeak runs on every search pass, whether or not a target was found.
                    CheckWeak();
                    return TaskStatus.Success;
                })
                .End()
                .Sequence("sequence")
                .Condition(() => IsAttack && Target != null)
                .Selector("selector")
                .Sequence("sequence")
                .Condition(() => !HasFired)
                .Do(() =>
                {
                    // The move order toward CombatPosition is issued on every pass, including
                    // passes that return early below because the unit is still out of range.
                    Movement.SetMovementType(EnemyMovementType.ToPosition, CombatPosition);
                    if (!IsInAttackRange)
                    {
                        StopLookAt();
                        return TaskStatus.Success;
                    }

                    if (IsInCombatPosition(CombatPosition))
                    {
                        StartLookAt(Target.transform);
                    }

                    // This is the only distance shot. Setting HasFired routes later passes to the
                    // melee sequence, and this class never clears it.
                    DistanceWeapon.Fire(Target);
                    HasFired = true;
                    return TaskStatus.Success;
                })
                .End()
                .Sequence("sequence")
                .Condition(() => HasFired)
                .Do(() =>
                {
                    Movement.SetMovementType(EnemyMovementType.ToPosition, CombatPosition);
                    if (IsInCombatPosition(CombatPosition))
                    {
                        StartLookAt(Target.transform);
                    }
                    // The range flag both starts and stops melee firing, so drifting out of range
                    // halts the attack with no separate call.
                    MeleeWeapon.SetFiring(IsInAttackRange, Target);
                    return TaskStatus.Success;
                })
                .End()
                .End()
                .End()
                .End()
                .Build();
        }
    }
}
