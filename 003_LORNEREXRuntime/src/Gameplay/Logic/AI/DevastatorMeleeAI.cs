/*
 * Melee enemy that keeps the DefaultMeleeAI attack step but picks its search method from health.
 * At or below _criticalHealth it uses FindTarget, and above it uses PlayerUnitAheadCheck. Awake
 * replaces the parent's tree with this one, and the inherited Tick runs it once per frame call.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using CleverCrow.Fluid.BTs.Tasks;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class DevastatorMeleeAI : DefaultMeleeAI
    {
        /// <summary>
        /// Inclusive critical threshold. With 20, Current 20 or lower selects FindTarget and
        /// anything above selects PlayerUnitAheadCheck.
        /// </summary>
        [SerializeField] private float _criticalHealth;
        
        protected override void Awake()
        {
            // DefaultMeleeAI.Awake builds a tree that is overwritten a few lines down, so changes
            // to the parent's tree do not reach this class.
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
                    // Resets to base only when both conditions hold: no target and no attack in
                    // progress.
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
                    // Same reset rule as the critical branch, after PlayerUnitAheadCheck instead
                    // of FindTarget.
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
                    // Each attack pass re-aims movement at CombatPosition, so the goal tracks a
                    // moving target.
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
