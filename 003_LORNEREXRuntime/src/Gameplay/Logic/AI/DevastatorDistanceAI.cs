/*
 * Ranged enemy that keeps the DefaultDistanceAI attack step but chooses how to search from its
 * health. At or below _criticalHealth it calls FindTarget, and above it calls
 * PlayerUnitAheadCheck. The tree built in Awake replaces the one the parent built, so only this
 * tree is ticked.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using CleverCrow.Fluid.BTs.Tasks;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class DevastatorDistanceAI : DefaultDistanceAI
    {
        /// <summary>
        /// Threshold compared with Health.Current, inclusive on the critical side. With 50, Current
        /// 50 runs FindTarget and Current 50.5 runs PlayerUnitAheadCheck.
        /// </summary>
        [SerializeField] private float _criticalHealth;
        
        protected override void Awake()
        {
            // The parent's Awake builds its own tree and sets movement first. The assignment to
            // Tree below discards that tree.
            base.Awake();
            Movement.SetMovementType(EnemyMovementType.ToBase);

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
                    // Only a missing target together with no attack in progress sends the unit
                    // home and stops the weapon. A search that leaves a target but no attack
                    // changes nothing here.
                    if (Target == null && !IsAttack)
                    {
                        Movement.SetMovementType(EnemyMovementType.ToBase);
                        Weapon.SetFiring(false);
                    }
                    return TaskStatus.Success;
                })
                .End()
                .Sequence("sequence")
                .Condition(() => Health.Current > _criticalHealth)
                .Do(() =>
                {
                    // The healthy branch searches with PlayerUnitAheadCheck and then applies the
                    // same reset rule.
                    PlayerUnitAheadCheck(1f);
                    if (Target == null && !IsAttack)
                    {
                        Movement.SetMovementType(EnemyMovementType.ToBase);
                        Weapon.SetFiring(false);
                    }
                    return TaskStatus.Success;
                })
                .End()
                .End()
                .End()
                .Sequence("sequence")
                .Condition(() => IsAttack && Target != null)
                .Do(() =>
                {
                    // The attack step matches the parent's. The unit moves to CombatPosition,
                    // faces the target once in position, and fires while in range.
                    Movement.SetMovementType(EnemyMovementType.ToPosition, CombatPosition);
                    if (IsInCombatPosition(CombatPosition))
                    {
                        StartLookAt(Target.transform);
                    }

                    Weapon.SetFiring(IsInAttackRange, Target);
                    return TaskStatus.Success;
                })
                .End()
                .End()
                .End()
                .Build();
        }
    }
}
