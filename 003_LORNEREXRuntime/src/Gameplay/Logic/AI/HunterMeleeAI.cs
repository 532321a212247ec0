/*
 * Melee enemy whose search step runs FindTarget only when the character factory's registry lists
 * at least one player unit, and otherwise sends the unit to base. Attacking follows
 * DefaultMeleeAI: move to CombatPosition, face the target once in position, and swing while in
 * range. The factory arrives by Zenject injection and is read on every search pass.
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
    public class HunterMeleeAI : DefaultMeleeAI
    {
        /// <summary>
        /// Injected through Construct. A search pass before injection would dereference null.
        /// </summary>
        private ICharacterFactory _characterFactory;

        [Inject]
        private void Construct(ICharacterFactory characterFactory)
        {
            _characterFactory = characterFactory;
        }
        
        /// <summary>
        /// An empty registry means no search: the unit goes to base and Target is left unchanged.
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
            base.Awake();
            // base.Awake has already built a tree. The assignment below replaces it.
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
                    // The weapon stops only when there is no target and no attack in progress.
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
                    // Movement and facing are refreshed each attack pass, then melee firing
                    // follows the range flag.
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
