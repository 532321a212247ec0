/*
 * Module under the overdrive name that holds its commands and answers variable lookups from the
 * ability's current state: availability as 1 or 0, and the time left on the reload.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Maximize
{
    /// <summary>
    /// Reports whether the overdrive is available and the seconds left on its reload.
    /// </summary>
    public class MaximizeModule : Module, IVariableStorage
    {
        private readonly MaximizeUnitAbility _ability;

        public MaximizeModule(MaximizeUnitAbility ability, ICommand[] commands) : base(ModuleNames.Overdrive, commands)
        {
            _ability = ability;
        }

        public bool TryGetValue(string key, out float value)
        {
            // Any key this module does not know returns false and leaves value as NaN.
            value = float.NaN;

            switch (key)
            {
                case VariableNames.Overdrive.Available:
                    // The bool becomes a float: available gives 1, otherwise 0.
                    value = _ability.IsAvailable ? 1 : 0;
                    return true;

                case VariableNames.Overdrive.AvailableAfter:
                    value = _ability.LastTimeToReload;
                    return true;
            }

            return false;
        }
    }
}
