using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Gameplay.Logic;
using BRAMENEX.AssetManagementService;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// Builds ability instances; the registry comes through IFactory.
    /// </summary>
    public interface IAbilityFactory: IFactory<AbilityRegistry>
    {
        /// <summary>
        /// There is one create method for each kind of ability, with its own id enum.
        /// </summary>
        ActiveAbilityBase CreateActive(ActiveAbilityID id);
        PassiveAbilityBase CreatePassive(PassiveAbilityID id);
        ToolAbilityBase CreateTool(ToolID id);
        
        /// <summary>
        /// Прогружает только тот Ability View-префаб, что нужен для способностей активных в моменте
        /// </summary>
        void InitAbilities(IAssetProvider assetProvider);
    }
}
