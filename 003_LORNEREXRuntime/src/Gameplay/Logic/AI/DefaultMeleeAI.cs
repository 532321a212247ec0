/*
 * Base behavior for melee enemies. It mirrors the ranged base but drives an EnemyMeleeWeapon.
 * Awake builds a behavior tree that waits PlayerUnitCheckInterval, then either searches with
 * FindTarget or moves to CombatPosition and fires while in range. Tick advances that tree.
 * Subclasses reuse the serialized components and replace Tree in their own Awake.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using CleverCrow.Fluid.BTs.Tasks;
using CleverCrow.Fluid.BTs.Trees;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.AI
{
    public class DefaultMeleeAI : AIBase
    {
        [SerializeField] protected EnemyMovement Movement;
        [SerializeField] protected EnemyMeleeWeapon Weapon;
        [SerializeField] protected Enemy Enemy;
        [SerializeField] protected EnemyHealth Health;
        [SerializeField] protected float AttackDistance = 4f;
        /// <summary>
        /// _target mirrors Target in the inspector after each search. Tree is built in Awake and is
        /// what Tick runs.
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
        /// Holds only when the unit is under AttackDistance + 0.1 from the target. With
        /// AttackDistance 4, a unit 4.05 away is 0.05 from its point, so the check is true. At 4.2
        /// away it is 0.2 from the point, so the check is false.
        /// </summary>
        protected bool IsInAttackRange => (transform.position - CombatPosition).magnitude < 0.1f;
        /// <summary>
        /// Dereferences Target, so it is valid only where the attack condition has already
        /// confirmed a target.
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
                    // Either no target or no attack resets movement to base and stops the melee
                    // weapon.
                    if (Target == null || !IsAttack)
                    {
                        Movement.SetMovementType(EnemyMovementType.ToBase);
                        Weapon.SetFiring(false);
                    }

                    return TaskStatus.Success;
                })
                .End()
                .Sequence("sequence")
                .Condition(() => IsAttack && Target != null)
                .Do(() =>
                {
                    // The movement goal is recomputed each pass, so it follows a moving target.
                    Movement.SetMovementType(EnemyMovementType.ToPosition, CombatPosition);
                    if (IsInCombatPosition(CombatPosition))
                    {
                        StartLookAt(Target.transform);
                    }

                    // Passing the range flag starts or stops melee firing on every attack pass.
                    Weapon.SetFiring(IsInAttackRange, Target);
                    return TaskStatus.Success;
                })
                .End()
                .End()
                .End()
                .Build();
        }
        
        /// <summary>
        /// Tick depends on Awake having assigned Tree.
        /// </summary>
        public override void Tick() => Tree.Tick();
    }
}
