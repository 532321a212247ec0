/*
 * Bombardier variant whose target search depends on its own health. Awake first runs the base
 * Awake, which builds the default tree, then replaces Tree with one whose combat branch is the
 * same ranged-then-melee sequence. While health is above _criticalHealth it only looks for units
 * in a sphere cast ahead of it; at or below that value it searches all visible units within Reach
 * like the default bombardier.
 */
using UnityEngine;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using CleverCrow.Fluid.BTs.Tasks;
using CleverCrow.Fluid.BTs.Trees;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class BombardierDevastatorAI : BombardierDefaultAI
    {
        /// <summary>
        /// Health threshold for switching search modes: with 50, an enemy on 40 health looks all
        /// around while one on 60 only looks ahead.
        /// </summary>
        [SerializeField] private float _criticalHealth;

        protected override void Awake()
        {
            // Builds and assigns the default tree, which the assignment below then replaces.
            base.Awake();
            Movement.SetMovementType(EnemyMovementType.ToBase);

            // Same timing as the default tree: one search or combat step per
            // PlayerUnitCheckInterval.
            Tree = new BehaviorTreeBuilder(gameObject)
                .Sequence("sequence")
                   .WaitTime(PlayerUnitCheckInterval)
                    .Selector("selector")
                        .Sequence()
                            .Condition(() => !IsAttack || Target == null)
                            .Selector("selector")
                                .Sequence()
                                    .Condition(() => Health.Current <= _criticalHealth)
                                    .Do(() =>
                                    {
                                        // Damaged: any visible unit within Reach, nearest first
                                        // with a tolerance of 1.
                                        FindTarget(1);
                                        _target1 = Target;
                                    
                                        // Either search can leave no target; the unit then keeps
                                        // marching and stops melee.
                                        if (Target == null && !IsAttack)
                                        {
                                            Movement.SetMovementType(EnemyMovementType.ToBase);
                                            MeleeWeapon.SetFiring(false);
                                        }

                                        CheckWeak();
                                        return TaskStatus.Success;
                                    })
                                .End()
                                .Sequence()
                                    .Condition(() => Health.Current > _criticalHealth)
                                    .Do(() =>
                                    {
                                        // Healthy: only units in the sphere cast ahead, so it
                                        // ignores units beside or behind it while marching.
                                        PlayerUnitAheadCheck(1);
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

                        .Sequence()
                            .Condition(() => IsAttack && Target != null)
						    .Selector()
                                
                                .Sequence()
                                    .Condition(() => !HasFired)
                                    .Do(() =>
                                    {
                                        // Re-aims the approach each pass toward the point at
                                        // attack distance from the target.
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
                                    
                                        // Single ranged shot once in range; HasFired then routes
                                        // later passes to melee.
                                        DistanceWeapon.Fire(Target);
                                        HasFired = true;

                                        return TaskStatus.Success;
                                    })
                                .End()

                                .Sequence()
                                    .Condition(() => HasFired)
                                    .Do(() =>
                                    {
                                        Movement.SetMovementType(EnemyMovementType.ToPosition, CombatPosition);
                                        if (IsInCombatPosition(CombatPosition))
                                        {
                                            StartLookAt(Target.transform);
                                        }

                                        // Melee toggles with IsInAttackRange, so it stops when the
                                        // target moves away.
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
