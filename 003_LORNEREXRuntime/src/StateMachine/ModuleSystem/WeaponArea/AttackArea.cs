/*
 * Long-running command named "Activate" for the area weapon: OnStart captures the shared target,
 * and each update re-aims at that unit's current position and attacks until it is null or dead.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.WeaponArea
{
    public class AttackArea : ICommand
    {
        public string Name { get; }
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; private set; }

        private readonly IPlayerUnitAttackArea _attack;
        private readonly IRobotVariables _variables;

        private Gameplay.Logic.Characters.CharacterBase _targetUnit;

        public AttackArea(IPlayerUnitAttackArea attack, IRobotVariables variables)
        {
            Name = "Activate";

            _attack = attack;
            _variables = variables;
        }
        
        public void OnUpdate(float deltaTime)
        {
            if (_targetUnit == null || _targetUnit.Death.IsDead)
            {
                IsDone = true;
                return;
            }
            _attack.SetTarget(_targetUnit.transform.position);
            _attack.AttackEnemy();
        }

        public void OnStart(string parameter)
        {
            // The target is captured once, so later changes to TargetUnit, including ResetTarget,
            // neither redirect nor end a running area attack.
            _targetUnit = _variables.TargetUnit;
            IsDone = false;
        }
    }
}
