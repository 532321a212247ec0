/*
 * Bombardier enemy driven by a Fluid behaviour tree built in Awake and ticked in place of the base
 * actions. Every PlayerUnitCheckInterval it either searches for the nearest visible unit when it
 * has no target, or closes on the current target. The first time it reaches range it fires the
 * distance weapon once; after that it follows at melee distance and switches the melee weapon on
 * and off with range. The approach distance widens when the tracked target is weak.
 */
using CleverCrow.Fluid.BTs.Tasks;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class BombardierDefaultAI : AIBase
    {
        [SerializeField] protected Enemy Enemy;
        [SerializeField] protected EnemyMovement Movement;
        [SerializeField] protected EnemyDistanceWeapon DistanceWeapon;
        [SerializeField] protected EnemyMeleeWeapon MeleeWeapon;
        [SerializeField] protected EnemyHealth Health;
        [SerializeField] protected float _attackDistance = 2f;
        [SerializeField] protected float _meleeAttackDistance = 2f;
        [SerializeField] protected CharacterBase _target1;

        /// <summary>
        /// Ranged approach distance actually used; starts as _attackDistance and CheckWeak may
        /// widen it.
        /// </summary>
        private float TempAttackDistance;
        /// <summary>
        /// Set after the single ranged shot; from then on CombatPosition uses melee distance and
        /// the melee branch runs.
        /// </summary>
        protected bool HasFired = false;

        public BehaviorTree Tree;

        public override CharacterBase User => Enemy;
        public override EnemyMovement EnemyMovement => Movement;
        public override EnemyHealth EnemyHealth => Health;
        public override Vector3 Position => Vector3.zero;

        /// <summary>
        /// Fixed 0.1 threshold, separate from the serialized _distanceError used by
        /// IsInCombatPosition.
        /// </summary>
        protected bool IsInAttackRange => (transform.position - CombatPosition).magnitude < 0.1f;

        /// <summary>
        /// Point on the line from the target toward this unit, at most the current attack distance
        /// from the target: with the target at the origin, this unit at (10,0,0) and distance 2 it
        /// is (2,0,0), and a unit already closer gets its own position. Needs a non-null Target.
        /// </summary>
        protected Vector3 CombatPosition
        {
            get
            {
                Vector3 direction = transform.position - Target.transform.position;
                Vector3 targetPosition = Target.transform.position
                                         + Vector3.ClampMagnitude(direction, HasFired
                                             ? _meleeAttackDistance
                                             : TempAttackDistance);
                return targetPosition;
            }
        }

        /// <summary>
        /// A tracked target below 100 health is engaged from 1.4 times the distance, so
        /// _attackDistance 2 becomes 2.8; with no tracked target the previous value stays.
        /// </summary>
        protected void CheckWeak()
        {
            if (_target1)
                TempAttackDistance = _target1.Health.Current < 100 ? _attackDistance * 1.4f : _attackDistance;
        }

        protected override void Awake()
        {
            base.Awake();
            Movement.SetMovementType(EnemyMovementType.ToBase);

            // Must be set before the tree's first pass, since CombatPosition reads it.
            TempAttackDistance = _attackDistance;

            // The wait makes each full pass run only after PlayerUnitCheckInterval; the selector
            // then runs either the search branch or the combat branch, and both report success so
            // the sequence completes.
            Tree = new BehaviorTreeBuilder(gameObject)
                .Sequence("sequence")
                    .WaitTime(PlayerUnitCheckInterval)

                    .Selector("selector")

                        .Sequence()
                            .Condition(() => !IsAttack || Target == null)
                            .Do(() =>
                            {
                                FindTarget(1);
                                _target1 = Target;
                                                        
                                // No target found: march to the base and make sure the melee
                                // weapon stops.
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
                            .Condition(() => IsAttack && Target != null)
						    .Selector()
                                
                                .Sequence()
                                .Condition(() => !HasFired)
                                .Do(() =>
                                {
                                    // The destination is refreshed on every pass, so the unit
                                    // follows a moving target.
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
                                    
                                    // Reached only when in range, so the shot happens once and the
                                    // melee branch takes over on later passes.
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
                                    // Melee only fires while within 0.1 of CombatPosition.
                                    MeleeWeapon.SetFiring(IsInAttackRange, Target);
                                    return TaskStatus.Success;
                                })
							    .End()

						    .End()
                        .End()

                    .End()
                .Build();
        }

        /// <summary>
        /// Replaces the base action loop; Update calls this each frame and the tree handles its own
        /// timing.
        /// </summary>
        public override void Tick()
        {
            Tree.Tick();
        }
    }
}
