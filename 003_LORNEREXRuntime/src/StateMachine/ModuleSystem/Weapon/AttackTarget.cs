/*
 * Long-running command named "Activate" that calls AttackEnemy on every module update while the
 * shared target is alive, and reports done once the target is null or dead.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Weapon
{
    public class AttackTarget: ICommand
    {
        public string Name { get; }
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; private set; }

        private readonly BasePlayerUnitAttack _attack;
        private readonly IRobotVariables _variables;

        /// <summary>
        /// Read afresh each frame, so a new TargetUnit keeps the command running and a cleared one
        /// ends it.
        /// </summary>
        private CharacterBase TargetUnit => _variables.TargetUnit;

        public AttackTarget(BasePlayerUnitAttack attack, IRobotVariables variables)
        {
            Name = "Activate";
            _attack = attack;
            _variables = variables;
        }

        public void OnUpdate(float deltaTime)
        {
            if (TargetUnit == null || TargetUnit.Death.IsDead)
            {            
                IsDone = true;
                return;
            }
            _attack.AttackEnemy();
        }

        public void OnStart(string parameter)
        {
            IsDone = false;
        }
    }
}
