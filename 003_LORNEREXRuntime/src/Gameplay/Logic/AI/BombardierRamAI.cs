/*
 * Runs a ramming bombardier enemy on a behavior tree that, once per PlayerUnitCheckInterval,
 * either looks for a target or attacks the one it holds. The way it looks depends on health. At or
 * below _criticalHealth it calls FindTarget; above it, it calls PlayerUnitAheadCheck. An attack
 * fires DistanceWeapon once in range, then switches to MeleeWeapon, tracked by HasFired. Unlike
 * the hunter variant, neither attack sequence sets a movement type, so the unit keeps whatever
 * movement the search step or inherited code left.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using CleverCrow.Fluid.BTs.Tasks;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class BombardierRamAI : BombardierDefaultAI
    {
        /// <summary>
        /// Health threshold that picks the search method, where equality counts as critical. With
        /// 30, Current 30 runs FindTarget and Current 31 runs PlayerUnitAheadCheck.
        /// </summary>
        [SerializeField] private float _criticalHealth;
        
        protected override void Awake()
        {
            base.Awake();
            Movement.SetMovementType(EnemyMovementType.ToBase);

            // This replaces any tree base.Awake built. The two health conditions are opposite
            // comparisons on the same values, so one search leaf runs per search pass.
            Tree = new BehaviorTreeBuilder(gameObject)
                .Sequence("sequence")
                .WaitTime(PlayerUnitCheckInterval)
                .Selector("selector")
                .Sequence("sequence")
                .Condition(() => !IsAttack || Target == null)
                .Selector("selector")
                .Sequence("sequence")
                .Condition(() => Health.Current <= _criticalHealth)
                .Do(() =>
                {
                    FindTarget(tolerance: 1f);
                    _target1 = Target;
                    // Only a missing target together with no attack in progress sends the unit
                    // back to base and stops melee firing.
                    if (Target == null && !IsAttack)
                    {
                        Movement.SetMovementType(EnemyMovementType.ToBase);
                        MeleeWeapon.SetFiring(false);
                    }
                    CheckWeak();
                    return TaskStatus.Success;
                })
                .End()
                .Sequence("sequence")
                .Condition(() => Health.Current > _criticalHealth)
                .Do(() =>
                {
                    // The healthy branch uses PlayerUnitAheadCheck in place of FindTarget. The
                    // rest of the step matches the critical branch.
                    PlayerUnitAheadCheck(1f);
                    _target1 = Target;
                    if (Target == null && !IsAttack)
                    {
                        Movement.SetMovementType(EnemyMovementType.ToBase);
                        MeleeWeapon.SetFiring(false);
                    }
                    CheckWeak();
                    return TaskStatus.Success;
                })
                .End()
                .End()
                .End()
                .Sequence("sequence")
                .Condition(() => IsAttack && Target != null)
                .Selector("selector")
                .Sequence("sequence")
                .Condition(() => !HasFired)
                .Do(() =>
                {
                    // Out of range, the pass ends without firing and HasFired stays false, so the
                    // shot is tried again on the next interval.
                    if (!IsInAttackRange)
                    {
                        StopLookAt();
                        return TaskStatus.Success;
                    }
                    
                    if (IsInCombatPosition(CombatPosition))
                    {
                        StartLookAt(Target.transform);
                    }
                    DistanceWeapon.Fire(Target);
                    // After the single distance shot, every later pass with a held target goes to
                    // the melee sequence below.
                    HasFired = true;
                    return TaskStatus.Success;
                })
                .End()
                .Sequence("sequence")
                .Condition(() => HasFired)
                .Do(() =>
                {
                    if (IsInCombatPosition(CombatPosition))
                    {
                        StartLookAt(Target.transform);
                    }
                    // Passing IsInAttackRange starts melee firing in range and stops it out of
                    // range.
                    MeleeWeapon.SetFiring(IsInAttackRange, Target);
                    return TaskStatus.Success;
                })
                .End()
                .End()
                .End()
                .End()
                .End()
                .Build();
        }
    }
}
