/*
 * Gives a unit's sell price as a uint and sells the unit.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public interface IUnitSellController
    {
        uint GetSellPrice(PlayerUnit unit);
        void Sell(PlayerUnit unit);
    }
}
