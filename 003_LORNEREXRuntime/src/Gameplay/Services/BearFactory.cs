/*
 * Assembles a Bear from its static data and the given gender. It then adds every active ability,
 * passive and tool that the bear service lists for that bear. Each one comes from the ability
 * factory and is given its static data at the bear's level. Afterwards the registered abilities
 * are initialised with the asset provider, and the bear is kept both in the registry and with the
 * cache service.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Meta;
using BRAMENEX.AssetManagementService;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// Builds a bear with the abilities and tools its profile has unlocked, set up for the bear's
    /// level from static data.
    /// </summary>
    public class BearFactory : FactoryBase<BearRegistry>, IBearFactory
    {
        private readonly IStaticDataService _staticDataService;
        private readonly IBearService _bearService;
        private readonly IAbilityFactory _abilityFactory;
        private readonly IAssetProvider _assetProvider;
        private readonly ICacheService _cacheService;

        public BearFactory(IStaticDataService staticDataService, IBearService bearService,
            IAbilityFactory abilityFactory, IAssetProvider assetProvider, ICacheService cacheService)
        {
            _staticDataService = staticDataService;
            _bearService = bearService;
            _abilityFactory = abilityFactory;
            _assetProvider = assetProvider;
            _cacheService = cacheService;
        }

        /// <summary>
        /// Ids without static data or without a bound ability are skipped with a warning.
        /// </summary>
        public Bear Create(BearID id, BearGender gender)
        {
            var bear = new Bear(_staticDataService.Bears[id], gender);
            var info = _bearService.GetInfo(id);

            foreach (ActiveAbilityID abilityId in info.ActiveAbilities)
            {
                ActiveAbilityBase ability = _abilityFactory.CreateActive(abilityId);
                // The ability is taken from the factory before its static data is checked. An
                // ability that has a binding but no data is therefore already recorded in the
                // ability registry, even though it is skipped here and never added to the bear.
                if (ability == null || !_staticDataService.ActiveAbilities.TryGetValue(abilityId, out var data))
                {
                    Skip(id, abilityId);
                    continue;
                }

                // Each ability receives its own static data together with the level stored in the
                // bear's profile info.
                ability.InjectData(data, info.Level);
                bear.AddAbility(ability);
            }

            foreach (PassiveAbilityID abilityId in info.PassiveAbilities)
            {
                PassiveAbilityBase ability = _abilityFactory.CreatePassive(abilityId);
                if (ability == null || !_staticDataService.PassiveAbilities.TryGetValue(abilityId, out var data))
                {
                    Skip(id, abilityId);
                    continue;
                }

                ability.InjectData(data, info.Level);
                bear.AddAbility(ability);
            }

            foreach (ToolID toolId in info.Tools)
            {
                ToolAbilityBase tool = _abilityFactory.CreateTool(toolId);
                if (tool == null || !_staticDataService.Tools.TryGetValue(toolId, out var data))
                {
                    Skip(id, toolId);
                    continue;
                }

                tool.InjectData(data, info.Level);
                bear.AddAbility(tool);
            }

            // Runs once, after all three loops, so the abilities above already hold their data
            // when they are initialised. It initialises everything in the ability registry, not
            // only this bear's abilities.
            _abilityFactory.InitAbilities(_assetProvider);
            Registry.Register(bear);
            // The bear's abilities are cleaned up when the level's game loop exits.
            _cacheService.Register(bear);
            return bear;
        }

        /// <summary>
        /// Takes the id as object so one helper serves active, passive and tool ids; the id is only
        /// formatted into the warning.
        /// </summary>
        private static void Skip(BearID bear, object abilityId) =>
            LogService.Log<BearFactory>($"Bear {bear}: ability {abilityId} has no static data or binding", LogLevel.Warn);
    }
}
