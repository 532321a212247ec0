/*
 * Module that exposes the repair ability's state as variables: availability as 1 or 0, and the
 * time left on the reload. Unlike the overdrive module, it takes its name from its creator.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Repair
{
    /// <summary>
    /// Reports whether the repair is available and the seconds left on its reload.
    /// </summary>
    public class RepairModule : Module, IVariableStorage
    {
        private readonly RepairUnitAbility _ability;

        public RepairModule(string name, RepairUnitAbility ability, ICommand[] commands) : base(name, commands)
        {
            _ability = ability;
        }

        public bool TryGetValue(string key, out float value)
        {
            // Unknown keys return false and leave value as NaN.
            value = float.NaN;

            switch (key)
            {
                case VariableNames.Repair.Available:
                    value = _ability.IsAvailable ? 1 : 0;
                    return true;

                case VariableNames.Repair.AvailableAfter:
                    // LastTimeToReload is passed on unchanged as the remaining-time value.
                    value = _ability.LastTimeToReload;
                    return true;
            }

            return false;
        }
    }
}
