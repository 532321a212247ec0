/*
 * Runs the row of buy buttons. Each button is bound to a level-one unit config. Selecting a button
 * starts placement if the honey balance covers the price, and the price is deducted when the
 * placement service reports a newly placed unit. The chosen config stays in _unitConfig from the
 * start of placement until it is replaced. Honey changes refresh which buttons are interactable,
 * buttons are deactivated during defence, and clicking a button also shows UnitDefaultPanel for
 * that unit type.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Services;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
   public class UnitBuyPanel : UIElementBase
   {
      /// <summary>
      /// The 4 is only the list's initial capacity; the serialized list decides how many buttons
      /// exist.
      /// </summary>
      [SerializeField] private List<BuyUnitButton> _buttons = new List<BuyUnitButton>(4);
      [SerializeField] private UnitDefaultPanel _unitDefaultPanel;
      public IReadOnlyList<BuyUnitButton> Buttons => _buttons;
      
      private UnitPlacement _unitPlacement;
      /// <summary>
      /// Read through the saves service on every access, so it always uses the Honey object that
      /// the current game info holds.
      /// </summary>
      private Honey Honey => _savesService.GameInfo.Honey;
      private PlayerUnitConfig _unitConfig;
      
      private SavesService _savesService;
      private IUnitSelectionController _unitSelection;
      private LevelGrid _levelGrid;
      private BattleState _battleState;
      private ISoundService _soundService;
      private IStaticDataService _staticDataService;

      [Inject]
      public void Construct(UnitPlacement unitPlacement, SavesService savesService, IUnitSelectionController unitSelection, LevelGrid levelGrid, BattleState battleState, ISoundService soundService, IStaticDataService staticDataService)
      {
         _staticDataService = staticDataService;
         _unitPlacement = unitPlacement;
         _savesService = savesService;
         _unitSelection = unitSelection;
         _levelGrid = levelGrid;
         _battleState = battleState;
         _soundService = soundService;
      }

      protected override void Init()
      {
         // Each button sells the first level of one unit type, in the order of the types.
         List<PlayerUnitConfig> configs = _staticDataService.GetUnitConfigs().Where(config => config.Level == 1).OrderBy(config => config.PlayerUnitType).ToList();
         // Buttons and configs are paired up to the shorter list. For example, 4 buttons and 3
         // level-one configs leave the fourth button uninitialised.
         for (int i = 0; i < _buttons.Count && i < configs.Count; i++)
            _buttons[i].Init(configs[i]);

         // The info panel starts hidden while the buy row itself is shown.
         _unitDefaultPanel.Hide();
         Show();
      }

      protected override void SubscribeUpdates()
      {
         foreach(BuyUnitButton unitBuyButton in _buttons)
         {
            unitBuyButton.UnitSelected += OnSelected;
            // Each lambda captures its own loop variable, so a click shows that button's config.
            // UnsubscribeUpdates removes these listeners with RemoveAllListeners.
            unitBuyButton.UnitButton.onClick.AddListener(() =>
                                                           {
                                                              ShowUnitDefaultPanel(unitBuyButton);
                                                           });
         }

         _unitPlacement.OnNewUnitPlaced += FinishedPlacement;
         _battleState.StateChanged += OnBattleStateChanged;
         Honey.OnAmountChanged += OnHoneyChanged;
         // Called once right away so the buttons match the balance before any change event
         // arrives.
         OnHoneyChanged();
      }

      protected override void UnsubscribeUpdates()
      {
         foreach(BuyUnitButton b in _buttons)
         {
            b.UnitSelected -= OnSelected;
            b.UnitButton.onClick.RemoveAllListeners();
         }
         
         _unitPlacement.OnNewUnitPlaced -= FinishedPlacement;
         _battleState.StateChanged -= OnBattleStateChanged;
         Honey.OnAmountChanged -= OnHoneyChanged;
      }

      private void FinishedPlacement()
      {
         // The price is checked again at placement time. If the balance no longer covers it,
         // nothing is charged and no sound plays.
         if(!Honey.CanBuy(_unitConfig.Price))
            return;
         
         _soundService.PlayShotSound(SoundsID.PurchaseMove);
         Honey.Buy(_unitConfig.Price);
      }

      private void OnHoneyChanged()
      {
         foreach(BuyUnitButton b in _buttons)
         {
            b.UpdateInteraction(Honey);
         }
      }

      private void OnSelected(PlayerUnitConfig unitConfig)
      {
         // Any selected unit is unselected first, even when the purchase is then refused.
         _unitSelection.UnselectUnit();

         // The config is kept only when it can be afforded, so a later placement charges the
         // placed unit's price.
         if(!Honey.CanBuy(unitConfig.Price))
            return;
         
         _unitConfig = unitConfig;
         _unitPlacement.StartPlacement(_unitConfig);
         _soundService.PlayShotSound(SoundsID.Purchase);

         // The grid is shown only outside defence; during defence, placement starts without it.
         if(!_battleState.IsDefence)
         {
            _levelGrid.Show();
         }
      }

      private void OnBattleStateChanged()
      {
         foreach(BuyUnitButton b in _buttons)
         {
            // Buttons are active only outside the defence phase.
            b.SetActive(!_battleState.IsDefence);
         }
      }

      /// <summary>
      /// Fills the info panel from the clicked button's config before showing it.
      /// </summary>
      private void ShowUnitDefaultPanel(BuyUnitButton unitButton)
      {
         _unitDefaultPanel.Refresh(unitButton.UnitConfig);
         _unitDefaultPanel.Show();
      }
   }
}
