using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;
using BRAMENEX.AssetManagementService;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// Hands out the level's ability instances (one per id, as the level installer binds them)
    /// and records the ones in use in the registry.
    /// </summary>
    public class AbilityFactory : FactoryBase<AbilityRegistry>, IAbilityFactory
    {
        private readonly Dictionary<ActiveAbilityID, ActiveAbilityBase> _activeAbilities;
        private readonly Dictionary<PassiveAbilityID, PassiveAbilityBase> _passiveAbilities;
        private readonly Dictionary<ToolID, ToolAbilityBase> _tools;

        public AbilityFactory(List<ActiveAbilityBase> activeAbilities, List<PassiveAbilityBase> passiveAbilities,
            List<ToolAbilityBase> tools)
        {
            _activeAbilities = activeAbilities.ToDictionary(ability => ability.ID);
            _passiveAbilities = passiveAbilities.ToDictionary(ability => ability.ID);
            _tools = tools.ToDictionary(ability => ability.ID);
        }

        /// <summary>
        /// Returns null, with a warning, for an id no ability is bound for; the same holds for the
        /// passive and tool overloads.
        /// </summary>
        public ActiveAbilityBase CreateActive(ActiveAbilityID id)
        {
            if (_activeAbilities.TryGetValue(id, out ActiveAbilityBase ability) == false)
                return Missing<ActiveAbilityBase>(id);

            Registry.Register(ability);
            return ability;
        }

        public PassiveAbilityBase CreatePassive(PassiveAbilityID id)
        {
            if (_passiveAbilities.TryGetValue(id, out PassiveAbilityBase ability) == false)
                return Missing<PassiveAbilityBase>(id);

            Registry.Register(ability);
            return ability;
        }

        public ToolAbilityBase CreateTool(ToolID id)
        {
            if (_tools.TryGetValue(id, out ToolAbilityBase ability) == false)
                return Missing<ToolAbilityBase>(id);

            Registry.Register(ability);
            return ability;
        }

        public void InitAbilities(IAssetProvider assetProvider)
        {
            foreach (AbilityBase ability in Registry.All)
                ability.Init(assetProvider);
        }

        private static T Missing<T>(object id) where T : AbilityBase
        {
            LogService.Log<AbilityFactory>($"No {typeof(T).Name} is bound for {id}", LogLevel.Warn);
            return null;
        }
    }
}
