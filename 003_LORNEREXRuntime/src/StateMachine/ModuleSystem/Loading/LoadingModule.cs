using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Loading
{
    /// <summary>
    /// Reports how many allies the charging aura buffs and whether the robot's target is inside
    /// the aura.
    /// </summary>
    public class LoadingModule : Module, IVariableStorage
    {
        private readonly UnitLoading _loading;

        public LoadingModule(UnitLoading loading, ICommand[] commands) : base(ModuleNames.Charger, commands)
        {
            _loading = loading;
        }

        /// <summary>
        /// A unit without the aura reads 0 for both.
        /// </summary>
        public bool TryGetValue(string key, out float value)
        {
            value = float.NaN;

            switch (key)
            {
                case VariableNames.Charger.AllyCount:
                    value = _loading != null ? _loading.AllyCount : 0;
                    return true;

                case VariableNames.Charger.TargetInZone:
                    value = HasTarget() && _loading.TargetInRange() ? 1 : 0;
                    return true;
            }

            return false;
        }

        /// <summary>
        /// UnitLoading.TargetInRange needs a target, so it is asked only when the owning robot has
        /// one.
        /// </summary>
        private bool HasTarget()
        {
            var owner = _loading != null ? _loading.GetComponentInParent<PlayerUnit>() : null;
            return owner != null && owner.Robot != null && owner.Robot.TargetUnit != null;
        }
    }
}
