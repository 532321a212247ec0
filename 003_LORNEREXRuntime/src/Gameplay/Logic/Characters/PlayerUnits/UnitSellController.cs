/*
 * Sells a player unit for honey. The price is the config's Price, or on tutorial levels a tutorial
 * override that falls back to Price when absent. Sell ignores null, credits the price through the
 * saved Honey, kills the unit and clears the current selection.
 */
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public sealed class UnitSellController : IUnitSellController
    {
        private readonly IBattle _battle;
        private readonly IUnitSelectionController _unitSelectionController;
        private readonly SavesService _savesService;
        
        private Logic.TowerDefence.Honey Honey => _savesService.GameInfo.Honey;
        
        UnitSellController(SavesService savesService, IBattle battle, 
            IUnitSelectionController unitSelectionController)
        {
            _battle = battle;
            _unitSelectionController = unitSelectionController;
            _savesService = savesService;
        }
        
        public uint GetSellPrice(PlayerUnit unit)
        {
            if (_battle.IsTutorialLevel)
                return unit.Config.TutorOverrideSellPrice?.GetValueOrDefault(unit.Config.Price) ?? unit.Config.Price;
            return unit.Config.Price;
        }

        public void Sell(PlayerUnit unit)
        {
            if(unit == null)
                return;
            
            var price = GetSellPrice(unit);
            // The price is credited before the unit is removed, and Honey is read from the current
            // save on each access.
            Honey.Sell(price);
            
            unit.Dead();
            _unitSelectionController.UnselectUnit();
        }
    }
}
