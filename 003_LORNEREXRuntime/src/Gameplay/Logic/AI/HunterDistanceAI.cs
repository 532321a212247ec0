/*
 * Ranged enemy whose search step first asks the injected character factory whether any player unit
 * is registered. It runs FindTarget only when at least one exists, and otherwise heads to base.
 * The attack step is the same as DefaultDistanceAI's: move to CombatPosition, face the target once
 * in position, and fire while in range. Injection must have happened before the first search pass.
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
    public class HunterDistanceAI : DefaultDistanceAI
    {
        /// <summary>
        /// Set through Zenject method injection. FindNewTarget dereferences it on every search
        /// pass.
        /// </summary>
        private ICharacterFactory _characterFactory;

        [Inject]
        private void Construct(ICharacterFactory characterFactory)
        {
            _characterFactory = characterFactory;
        }
        
        /// <summary>
        /// A count of zero skips FindTarget and orders movement to base. Target keeps whatever
        /// value it had, and the tree's conditions decide from there.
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
            // The parent's tree is built here and then replaced by the assignment below.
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
                    FindNewTarget();
                    // Only no target together with no attack stops the weapon. Movement to base
                    // may also already have been set inside FindNewTarget.
                    if (Target == null && !IsAttack)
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
                    // The movement goal is recomputed on each attack pass, so it follows the
                    // target.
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
