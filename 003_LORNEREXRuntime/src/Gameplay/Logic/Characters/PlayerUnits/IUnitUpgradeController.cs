/*
 * Upgrade checks and the upgrade price for a player unit, plus TryUpgradeWithSelect, which returns
 * a bool.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public interface IUnitUpgradeController
    {
        bool IsUpgradable(PlayerUnit unit);
        bool IsMaxLevel(PlayerUnit unit);
        bool TryUpgradeWithSelect(PlayerUnit unit);
        uint GetUpgradePrice(PlayerUnit unit);
    }
}
