/*
 * Shows information about a unit type picked in the buy panel before any unit of it exists. The
 * name, texts, ability icon and maximum HP come from the config and translator, and the player can
 * choose the default behaviour saved for that type. Every Refresh rereads the behaviour name,
 * while the other fields are rebuilt only when the type changes. A blocker button is shown and
 * hidden together with the panel and hides it when clicked. The panel also hides on any battle
 * state change and in every frame where a unit is selected.
 */
using System;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.StateMachine;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.Panels;
using LORNEREX.Runtime.UI.Services;
using BRAMENEX.IconsService;
using BRAMENEX.WindowsService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    public class UnitDefaultPanel : UIElementBase
    {
      [SerializeField] private TextMeshProUGUI _textUnitName;
      [SerializeField] private TextMeshProUGUI _tooltipUnitName;
      [SerializeField] private TextMeshProUGUI _textUnitDescription;
      [SerializeField] private TextMeshProUGUI _textAbilityName;
      [SerializeField] private TextMeshProUGUI _textAbilityDescription;
      [SerializeField] private Image _iconAbility;
      [SerializeField] private RectTransform _tooltipRect;
      [SerializeField] private TMP_Text _hpValue;
      [SerializeField] private Button _blockerButton;

      [Header("Behaviour")]
      [SerializeField] private Button _defaultBehaviourButton;
      [SerializeField] private TextMeshProUGUI _behaviourName;
      
      /// <summary>
      /// The type currently displayed. Refresh compares against it to skip rebuilding the texts
      /// when the type is unchanged.
      /// </summary>
      private PlayerUnitType _unitType;
      /// <summary>
      /// Points at UpdateBehaviour while subscribed and at a no-op after unsubscribing. It is read
      /// each time the scheme panel opens.
      /// </summary>
      private Action<string> _onBehaviourUpdate;
      private readonly Action _select;
      
      private readonly bool _hover;
      
      private BattleState _battleState;
      private ITranslator _translator;
      private IUnitSelectionController _unitSelectionController;
      private IIconsProvider _iconsProvider;
      private IPanelsService _panelsService;
      private IDefaultBehavioursDatabase _behaviourDatabase;

      [Inject]
      private void Construct(BattleState battleState, ITranslator translator, IUnitSelectionController unitSelectionController, IIconsProvider iconsProvider, IPanelsService panelsService, IDefaultBehavioursDatabase behaviourDatabase)
      {
         _battleState = battleState;
         _translator = translator;
         _unitSelectionController = unitSelectionController;
         _iconsProvider = iconsProvider;
         _panelsService = panelsService;
         _behaviourDatabase = behaviourDatabase;
      }

      protected override void Init(){ }

      protected override void SubscribeUpdates()
      {
         // The scheme panel receives the displayed type and the path currently saved as its
         // default, and reports the new choice through _onBehaviourUpdate.
         _defaultBehaviourButton.onClick.AddListener(() =>
                                                     {
                                                        _panelsService.Show<DefaultSchemePanel, DefaultSchemePanel.OpenModel>(new DefaultSchemePanel.OpenModel
                                                        {
                                                           UnitType = _unitType,
                                                           OnDefaultUpdate = _onBehaviourUpdate,
                                                           SelectedSavePath = _behaviourDatabase.GetBehaviourPath(_unitType)
                                                        });
                                                     });
         
         // Hide is this class's override, so state changes and blocker clicks also deactivate the
         // blocker.
         _battleState.StateChanged += Hide;
         _blockerButton.onClick.AddListener(Hide);

         _onBehaviourUpdate = UpdateBehaviour;
      }

      protected override void UnsubscribeUpdates()
      {
         // RemoveAllListeners is needed because the lambda above cannot be removed by reference.
         _defaultBehaviourButton.onClick.RemoveAllListeners();
         _battleState.StateChanged -= Hide;
         _blockerButton.onClick.RemoveListener(Hide);

         _onBehaviourUpdate = _ => { };
      }

      /// <summary>
      /// Closes the panel in any frame where a placed unit is selected, so it gives way to the
      /// panels that show selected units.
      /// </summary>
      private void Update()
      {
         if(_unitSelectionController.SelectedUnit != null)
         {
            Hide();
         }
      }

      public void Refresh(PlayerUnitConfig unit)
      {
         // Read before the early return because the saved default can change while the same type
         // stays displayed.
         _behaviourName.text = _behaviourDatabase.GetBehaviourName(unit.PlayerUnitType);
         
         if(_unitType == unit.PlayerUnitType)
            return;

         _unitType = unit.PlayerUnitType;

         string unitName = _translator.GetUnitName(_unitType);
         _textUnitName.text = unitName;
         _tooltipUnitName.text = unitName;
         _textUnitDescription.text = _translator.GetUnitDescription(_unitType);
         _textAbilityName.text = _translator.GetUnitAbilityName(_unitType);
         _textAbilityDescription.text = _translator.GetUnitAbilityDescription(_unitType);
         _iconAbility.sprite = _iconsProvider.GetUnitAbilityIcon(_unitType);
         
         // No unit exists yet, so the config's maximum HP is shown on both sides, for example
         // 120/120.
         _hpValue.text = $"{unit.MaxHP}/{unit.MaxHP}";

         // Rebuilds the tooltip layout immediately so it fits the new texts in this frame.
         LayoutRebuilder.ForceRebuildLayoutImmediate(_tooltipRect);
      }

      /// <summary>
      /// Show and Hide extend the base versions to keep the blocker's active state matched to the
      /// panel's.
      /// </summary>
      public override void Show()
      {
         base.Show();
         _blockerButton.gameObject.SetActive(true);
      }

      public override void Hide()
      {
         base.Hide();
         _blockerButton.gameObject.SetActive(false);
      }

      /// <summary>
      /// Stores the chosen path as this type's default, then rereads the name from the database so
      /// the label shows what was saved.
      /// </summary>
      private void UpdateBehaviour(string path)
      {
         _behaviourDatabase.SaveDefaultBehaviour(_unitType,path);
         _behaviourName.text = _behaviourDatabase.GetBehaviourName(_unitType);
      }
    }
}
