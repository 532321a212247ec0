/*
 * Ramming enemy built on BombardierDefaultAI that searches only with PlayerUnitAheadCheck, once
 * per PlayerUnitCheckInterval, and handles units that carry either weapon. Both weapon references
 * are null-checked. When DistanceWeapon is present, its attack sequence always succeeds and the
 * melee sequence is never reached. No step in this tree sets movement while attacking, so the unit
 * keeps the movement left by the search step or inherited code.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using CleverCrow.Fluid.BTs.Tasks;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class RamAI : BombardierDefaultAI
    {
        [SerializeField] private float _criticalHealth;
        
        protected override void Awake()
        {
            base.Awake();
            Movement.SetMovementType(EnemyMovementType.ToBase);

            // The search selector holds a single sequence. The attack selector tries
            // DistanceWeapon first and falls through to MeleeWeapon only when no distance weapon
            // is assigned.
            Tree = new BehaviorTreeBuilder(gameObject)
                .Sequence("sequence")
                .WaitTime(PlayerUnitCheckInterval)
                .Selector("selector")
                .Sequence("sequence")
                .Condition(() => !IsAttack || Target == null)
                .Selector("selector")
                .Sequence("sequence")
                .Do(() =>
                {
                    PlayerUnitAheadCheck(1f);
                    // _target1 mirrors Target after each search.
                    _target1 = Target;
                    if (Target == null && !IsAttack)
                    {
                        Movement.SetMovementType(EnemyMovementType.ToBase);
                        // Either weapon may be absent, so each one is stopped only if it exists.
                        if (MeleeWeapon != null)
                        {
                            MeleeWeapon.SetFiring(false);
                        }

                        if (DistanceWeapon != null)
                        {
                            DistanceWeapon.SetFiring(false);
                        }
                    }
                    return TaskStatus.Success;
                })
                .End()
                .End()
                .End()
                .Sequence("sequence")
                .Condition(() => IsAttack && Target != null)
                .Selector("selector")
                .Sequence("sequence")
                .Condition(() => DistanceWeapon != null)
                .Do(() =>
                {
                    // Out of range, the unit stops facing the target and the distance weapon stops
                    // firing.
                    if (!IsInAttackRange)
                    {
                        StopLookAt();
                        DistanceWeapon.SetFiring(false);
                        return TaskStatus.Success;
                    }

                    if (IsInCombatPosition(CombatPosition))
                    {
                        StartLookAt(Target.transform);
                    }
                    // IsInAttackRange is always true at this point, since the out-of-range case
                    // returned above, so this call starts firing.
                    DistanceWeapon.SetFiring(IsInAttackRange, Target);
                    return TaskStatus.Success;
                })
                .End()
                .Sequence("sequence")
                .Condition(() => MeleeWeapon != null)
                .Do(() =>
                {
                    // With no distance weapon, the melee weapon gets the same handling: stop
                    // outside range, and fire inside it.
                    if (!IsInAttackRange)
                    {
                        StopLookAt();
                        MeleeWeapon.SetFiring(false);
                        return TaskStatus.Success;
                    }

                    if (IsInCombatPosition(CombatPosition))
                    {
                        StartLookAt(Target.transform);
                    }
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
