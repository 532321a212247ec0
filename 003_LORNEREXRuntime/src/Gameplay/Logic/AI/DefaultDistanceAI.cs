/*
 * Base behavior for ranged enemies. A behavior tree built in Awake and advanced by Tick alternates
 * between finding a target and closing on a firing point near it. That point, CombatPosition, sits
 * on the line from the target to this unit, at most AttackDistance from the target.
 * IsInAttackRange measures the unit against that point. The override properties expose the
 * serialized components to AIBase, and subclasses reuse them while replacing Tree.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using CleverCrow.Fluid.BTs.Tasks;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class DefaultDistanceAI : AIBase
    {
        [SerializeField] protected EnemyMovement Movement;
        [SerializeField] protected EnemyDistanceWeapon Weapon;
        [SerializeField] protected Enemy Enemy;
        [SerializeField] protected EnemyHealth Health;
        [SerializeField] protected float AttackDistance = 4f;
        /// <summary>
        /// _target shows the current Target in the inspector and is refreshed on each search pass.
        /// Tree holds the tree that Tick runs.
        /// </summary>
        [SerializeField] protected Gameplay.Logic.Characters.CharacterBase _target;  protected BehaviorTree Tree;
        
        public override Gameplay.Logic.Characters.CharacterBase User => Enemy;
        public override EnemyMovement EnemyMovement => Movement;
        public override EnemyHealth EnemyHealth => Health;
        /// <summary>
        /// Always reports the zero vector, not this unit's position.
        /// </summary>
        public override Vector3 Position => Vector3.zero;
        /// <summary>
        /// True within 0.1 of CombatPosition, which means closer than AttackDistance + 0.1 to the
        /// target. With AttackDistance 4, a unit 10 away has a point 6 away, so the check is false.
        /// A unit 3 away has its own position as the point, so the check is true.
        /// </summary>
        protected bool IsInAttackRange => (transform.position - CombatPosition).magnitude < 0.1f;
        /// <summary>
        /// Reads Target with no null check, so it is only used inside the attack branch, whose
        /// condition requires a target.
        /// </summary>
        protected Vector3 CombatPosition => Target.transform.position + Vector3.ClampMagnitude(transform.position - Target.transform.position, AttackDistance);

        protected override void Awake()
        {
            base.Awake();
            Movement.SetMovementType(EnemyMovementType.ToBase);

            Tree = new BehaviorTreeBuilder(gameObject)
                .Sequence("sequence")
                .WaitTime(PlayerUnitCheckInterval)
                .Selector("selector")
                .Sequence("sequence")
                .Condition(() => !IsAttack || Target == null)
                .Do(() =>
                {
                    FindTarget(tolerance: 1f);
                    _target = Target;
                    // Losing either the target or the attack state sends the unit to base and
                    // stops firing.
                    if (Target == null || !IsAttack)
                    {
                        Movement.SetMovementType(EnemyMovementType.ToBase);
                        Weapon.SetFiring(false, Target);
                    }

                    return TaskStatus.Success;
                })
                .End()
                .Sequence("sequence")
                .Condition(() => IsAttack && Target != null)
                .Do(() =>
                {
                    Movement.SetMovementType(EnemyMovementType.ToPosition, CombatPosition);
                    if (IsInCombatPosition(CombatPosition))
                    {
                        StartLookAt(Target.transform);
                    }

                    // Passing the range flag starts or stops firing every pass while a target is
                    // held.
                    Weapon.SetFiring(IsInAttackRange, Target);
                    return TaskStatus.Success;
                })
                .End()
                .End()
                .End()
                .Build();
        }

        /// <summary>
        /// Tree is created in Awake, so Tick relies on Awake having run first.
        /// </summary>
        public override void Tick() => Tree.Tick();
    }
}
