/*
 * Exposes the smoke ability's state as variables: availability as 1 or 0, the remaining reload
 * time, and counts of enemies and allies in its zone; any other key yields NaN and false.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Smoke
{
    public class SmokeModule : Module, IVariableStorage
    {
        private readonly SmokeUnitAbility _ability;

        public SmokeModule(string name, SmokeUnitAbility ability, ICommand[] commands):base(name, commands)
        {
            _ability = ability;
        }
        
        public bool TryGetValue(string key, out float value)
        {
            value = float.NaN;

            switch (key)
            {
                case "Smoke.Available":
                    value = _ability.IsAvailable ? 1 : 0;
                    return true;
                
                case "Smoke.AvailableAfter":
                    value = _ability.LastTimeToReload;
                    return true;
                
                case "Smoke.RivalsInZone":
                    // CollectUnitsInZone is called before every read of a count, so each query
                    // refreshes it and reading both counts collects twice.
                    _ability.CollectUnitsInZone();
                    value = _ability.EnemyCount;
                    return true;
                
                case "Smoke.AlliesInZone":
                    _ability.CollectUnitsInZone();
                    value = _ability.AllyCount;
                    return true;
            }

            return false;
        }
    }
}
