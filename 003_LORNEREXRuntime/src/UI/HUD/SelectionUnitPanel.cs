/*
 * Shows the details of the player unit chosen by the selection controller outside the defence
 * phase, and lets the player sell it, upgrade it, open the behaviour editor or pick a default
 * behaviour for it. Selection events drive the panel. A selected unit fills every text, icon and
 * price through Refresh, and its robot's behaviour-change event keeps the behaviour name up to
 * date until the unit is unselected. The button handlers act on whatever unit the controller has
 * selected at click time rather than on a stored copy, so a unit must still be selected while the
 * panel is visible. SubscribeUpdates wires the events and UnsubscribeUpdates undoes them, and any
 * battle state change hides the panel.
 */
using System;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.StateMachine;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.Services;
using LORNEREX.Runtime.UI.Panels;
using LORNEREX.Runtime.TutorialSystem;
using BRAMENEX.IconsService;
using BRAMENEX.WindowsService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
   public class SelectionUnitPanel : UIElementBase
   {
      public Canvas PanelCanvas => _canvas;

      [SerializeField] private TextMeshProUGUI _textUnitName;
      [SerializeField] private TextMeshProUGUI _tooltipUnitName;
      [SerializeField] private TextMeshProUGUI _textUnitDescription;
      [SerializeField] private TextMeshProUGUI _textAbilityName;
      [SerializeField] private TextMeshProUGUI _textAbilityDescription;
      [SerializeField] private TextMeshProUGUI _textUnitSellPrice;
      [SerializeField] private GameObject _maxLevelObject;
      [SerializeField] private TextMeshProUGUI _textUnitUpgradePrice;
      [SerializeField] private RectTransform _tooltipRect;
      [SerializeField] private TextMeshProUGUI _hpValue;
      
      [Header("Behaviour")]
      [SerializeField] private Button _defaultBehaviourButton;
      [SerializeField] private TextMeshProUGUI _behaviourName;

      /// <summary>
      /// Alpha used to dim the upgrade button image, the price text and the honey icon when the
      /// unit cannot be upgraded. The default 0.5 halves their opacity while the RGB stays white.
      /// </summary>
      [Header("")] [SerializeField] private float _inactiveAlpha = 0.5f;
      
      [SerializeField] private Image _iconAbility;
      [SerializeField] private Image _honeyUpgradeIcon;
      [SerializeField] private Image _upgradeButtonImage;
      
      
      [Header("")]
      [SerializeField] private Button _sellButton;
      [SerializeField] private Button _upgradeButton;
      [SerializeField] private Button _editorButton;
      
      [field: SerializeField] public CanvasGroup CanvasGroup { get; private set; }

      /// <summary>
      /// Holds UpdateBehaviour while subscribed and a no-op delegate after unsubscribing. The value
      /// is read when the default-scheme panel is opened, so each opening gets whichever delegate
      /// is current at that moment.
      /// </summary>
      private Action<string> _onBehaviourUpdate;
      private BattleState _battleState;
      private IWindowsService _windowService;
      private ITranslator _translator;
      private ISoundService _soundService;
      private IIconsProvider _iconsProvider;
      private IUnitUpgradeController _unitUpgradeController;
      private IUnitSellController _unitSellController;
      private IUnitSelectionController _unitSelectionController;
      private ITutorialController _tutorialController;
      private LevelGrid _levelGrid;
      private PlayerLevelGridHUD _levelGridHUD;
      private IBattle _battle;
      private IDefaultBehavioursDatabase _behaviourDatabase;
      private IPanelsService _panelsService;

      private readonly bool _checkInputIsActive = false;

      /// <summary>
      /// Zenject calls this injection method. It only stores the services, and SubscribeUpdates
      /// depends on these fields being set before it runs.
      /// </summary>
      [Inject]
      public void Construct(IWindowsService windowService, ITranslator translator, ISoundService soundService, IIconsProvider iconsProvider, IUnitSelectionController unitSelectionController, IUnitUpgradeController unitUpgradeController, IUnitSellController unitSellController, ITutorialController tutorialController,
         BattleState battleState, LevelGrid levelGrid, PlayerLevelGridHUD levelGridHUD, IBattle battle, IDefaultBehavioursDatabase behaviourDatabase, IPanelsService panelsService)
      {
         _windowService = windowService;
         _translator = translator;
         _soundService = soundService;
         _iconsProvider = iconsProvider;
         _unitUpgradeController = unitUpgradeController;
         _unitSellController = unitSellController;
         _unitSelectionController = unitSelectionController;
         _tutorialController = tutorialController;

         _battleState = battleState;

         _levelGrid = levelGrid;
         _levelGridHUD = levelGridHUD;
         _battle = battle;
         _behaviourDatabase = behaviourDatabase;
         _panelsService = panelsService;
      }

      protected override void Init(){ }

      protected override void SubscribeUpdates()
      {
         _battleState.StateChanged += OnBattleStateChanged;
         _unitSelectionController.UnitSelected += OnUnitSelected;
         _unitSelectionController.UnitUnselected += OnUnitUnselected;
         // The battle's OnSetPreviousWave event goes through TryHideUIInDefence, so the panel and
         // grid close unless the battle is in defence.
         _battle.OnSetPreviousWave += TryHideUIInDefence;

         // Assigned here rather than in a field initializer so that UnsubscribeUpdates can replace
         // it with a no-op and a later subscribe can restore it.
         _onBehaviourUpdate = UpdateBehaviour;
         _sellButton.onClick.AddListener(OnSellUnit);
         _upgradeButton.onClick.AddListener(OnUpgradeUnit);
         _editorButton.onClick.AddListener(OnOpenEditor);
         // The lambda reads the selected unit at click time. The unit's type picks the schemes to
         // offer and its robot's SavePath marks the current choice, so a unit must be selected
         // when this button is clicked.
         _defaultBehaviourButton.onClick.AddListener(() =>
                                                     {
                                                        _panelsService.Show<DefaultSchemePanel, DefaultSchemePanel.OpenModel>(new DefaultSchemePanel.OpenModel
                                                        {
                                                           UnitType = _unitSelectionController.SelectedUnit.Type,
                                                           OnDefaultUpdate = _onBehaviourUpdate,
                                                           SelectedSavePath = _unitSelectionController.SelectedUnit.Robot.SavePath
                                                        });
                                                     });
      }

      protected override void UnsubscribeUpdates()
      {
         _battleState.StateChanged -= OnBattleStateChanged;
         _unitSelectionController.UnitSelected -= OnUnitSelected;
         _unitSelectionController.UnitUnselected -= OnUnitUnselected;
         _battle.OnSetPreviousWave -= TryHideUIInDefence;

         // A no-op delegate rather than null keeps the field callable without a null check.
         _onBehaviourUpdate = _ => { };
         _sellButton.onClick.RemoveListener(OnSellUnit);
         _upgradeButton.onClick.RemoveListener(OnUpgradeUnit);
         _editorButton.onClick.RemoveListener(OnOpenEditor);
         // RemoveAllListeners is needed because the anonymous lambda added in SubscribeUpdates has
         // no reference to remove it by. It also clears any other listeners on this button.
         _defaultBehaviourButton.onClick.RemoveAllListeners();
      }

      /// <summary>
      /// Clears the grid and both kinds of grid highlight so nothing tied to the selected unit
      /// stays on the field when the panel closes.
      /// </summary>
      private void HideGrid()
      {
         _levelGrid.Hide();
         _levelGridHUD.HideHighlight();
         _levelGridHUD.HideDistanceHighlight(false);
      }

      /// <summary>
      /// Closes the panel and the grid together. Sell and unselect go through here, while a battle
      /// state change hides only the panel.
      /// </summary>
      private void HideUI()
      {
         Hide();
         HideGrid();
      }

      /// <summary>
      /// Fills every field from the unit's type and current state. It runs on selection and again
      /// after each upgrade attempt, so the prices and the max-level marker follow the unit's
      /// current level.
      /// </summary>
      private void Refresh(PlayerUnit unit)
      {
         PlayerUnitType type = unit.Type;

         string unitName = _translator.GetUnitName(type);
         _textUnitName.text = unitName;
         _textUnitDescription.text = _translator.GetUnitDescription(type);
         _textAbilityName.text = _translator.GetUnitAbilityName(type);
         _textAbilityDescription.text = _translator.GetUnitAbilityDescription(type);
         _iconAbility.sprite = _iconsProvider.GetUnitAbilityIcon(type);
         
         //<UPGRADE>
         bool maxLevel = _unitUpgradeController.IsMaxLevel(unit);
         // At max level the price text is blanked and the max-level object replaces the honey
         // icon. Below max level the controller's upgrade price is shown.
         _textUnitUpgradePrice.text = maxLevel ? 
                                          string.Empty : 
                                          _unitUpgradeController.GetUpgradePrice(unit).ToString();

         _maxLevelObject.SetActive(maxLevel);
         _honeyUpgradeIcon.SetActive(!maxLevel);

         // Upgradability is checked separately from max level, so a unit below max level can still
         // show its price while its button is disabled and dimmed.
         bool isUpgradable = _unitUpgradeController.IsUpgradable(unit);
        _upgradeButton.interactable = isUpgradable;
         // Example: with _inactiveAlpha at 0.5, the button image, price and icon are drawn at RGBA
         // (1,1,1,0.5), while an upgradable unit gets opaque white.
         Color color = isUpgradable ? Color.white : new Color(1,1,1, _inactiveAlpha);
         _upgradeButtonImage.color = color;
         _textUnitUpgradePrice.color = color;
         _honeyUpgradeIcon.color = color;
         //<SELL>
         _textUnitSellPrice.text = $"+{_unitSellController.GetSellPrice(unit)}";
         //<TOOLTIP>
         _tooltipUnitName.text = unitName;
         // The name is set through DisplayHsmName, the same method that handles the robot's
         // OnHsmChanged event, so both paths write the label the same way.
         DisplayHsmName(unit.Robot.Hsm.Name);
         
         // Health is shown as current over maximum, for example 35/50.
         _hpValue.text = $"{unit.Health.Current}/{unit.Health.MaxHP}";

         // Forces an immediate layout pass on the tooltip so its size matches the new texts in
         // this frame.
         LayoutRebuilder.ForceRebuildLayoutImmediate(_tooltipRect);
      }

      private void DisplayHsmName(string name)
      {
         _behaviourName.text = name;
      }

      private void OnBattleStateChanged() => Hide();

      private void OnUnitSelected(Vector3 position, PlayerUnit unit)
      {
         // During defence, UnitActionPanel shows selections instead, so this panel ignores them. A
         // null unit is ignored as well.
         if(_battleState.IsDefence || unit == null)
            return;
         _soundService.PlayShotSound(SoundsID.UnitSelect);
         
         Refresh(unit);
         // Subscribed after Refresh so that behaviour changes made while the unit is selected
         // update the label. OnUnitUnselected removes this handler only when it receives the same
         // unit.
         unit.Robot.OnHsmChanged += DisplayHsmName;
         Show();
      }

      private void OnUnitUnselected(PlayerUnit unit)
      {
         // A null unit skips the unsubscribe but still reaches the hide logic.
         if(unit != null)
            unit.Robot.OnHsmChanged -= DisplayHsmName;
         
         TryHideUIInDefence();
      }

      /// <summary>
      /// In defence the panel is left as it is. Otherwise both the panel and the grid close.
      /// </summary>
      private void TryHideUIInDefence()
      {
         if(_battleState.IsDefence)
            return;
         
         HideUI();
      }

      private void OnSellUnit()
      {
         // Sells the unit selected at click time, then closes the panel and the grid.
         _unitSellController.Sell(_unitSelectionController.SelectedUnit);
         _soundService.PlayShotSound(SoundsID.UnitSell);
         
         HideUI();
      }

      private void OnUpgradeUnit()
      {
         // The level-up sound plays only on success, but Refresh runs either way so the prices and
         // button state show the controller's current answers for the unit.
         if(_unitUpgradeController.TryUpgradeWithSelect(_unitSelectionController.SelectedUnit))
         {
            _soundService.PlayShotSound(SoundsID.LevelUp);
         }
         
         Refresh(_unitSelectionController.SelectedUnit);
      }

      private void OnOpenEditor()
      {
         _soundService.PlayShotSound(SoundsID.UIButtonClick);

         // Until the Programming step is completed, opening the editor is handed to the tutorial
         // as its beforePanelOpen callback instead of happening directly. Three Programming
         // sub-steps are marked finished, and the method returns early.
         if(!_tutorialController.IsCompleted(ETutorialStep.Programming))
         {
            _tutorialController.TryShow(ETutorialStep.Programming, beforePanelOpen: () =>
                                                                           {
                                                                              _windowService.Open<WindowBehaviourEditor>();
                                                                           });
            
            _tutorialController.FinishStep(ETutorialStep.ProgrammingSelectUnit);
            _tutorialController.FinishStep(ETutorialStep.ProgrammingThisIsEditor);
            _tutorialController.FinishStep(ETutorialStep.ProgrammingEditorInstruction);
            return;
         }
         
         // Once the Programming step is complete, the editor opens directly and the
         // editor-instruction step is offered if it is still incomplete.
         _windowService.Open<WindowBehaviourEditor>();
         if(!_tutorialController.IsCompleted(ETutorialStep.ProgrammingEditorInstruction))
         {
            _tutorialController.TryShow(ETutorialStep.ProgrammingEditorInstruction);
         }
      }

      /// <summary>
      /// Callback from DefaultSchemePanel with the chosen path. A behaviour saved at that path is
      /// applied with false and the path; if none is found, the type's default is applied with true
      /// and the database's default path. It acts on the unit selected when the callback fires.
      /// </summary>
      private void UpdateBehaviour(string path)
      {
         PlayerUnit unit = _unitSelectionController.SelectedUnit;
         if(_behaviourDatabase.TryGetSavedBehaviour(path, out var data))
         {
            unit.Robot.SetHsm(data, false, path);
            return;
         }
         
         var defaultData = _behaviourDatabase.GetDefault(unit.Type);
         unit.Robot.SetHsm(defaultData, true, _behaviourDatabase.DefaultPath);
      }
   }
}
