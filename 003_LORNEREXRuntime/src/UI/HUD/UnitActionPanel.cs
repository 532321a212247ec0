/*
 * Shows the selected player unit's name, description, ability, behaviour name and health during
 * the defence phase, while SelectionUnitPanel covers selection outside defence. On selection it
 * refreshes and subscribes to the unit's HP-changed event. It keeps that unit in _lastUnit so the
 * handler can refresh it and the subscription can be removed on unselection. Every frame it hides
 * itself if no unit is selected, and any battle state change hides it too.
 */
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
   public class UnitActionPanel : UIElementBase
   {
      [SerializeField] private TextMeshProUGUI _textUnitName;
      [SerializeField] private TextMeshProUGUI _tooltipUnitName;
      [SerializeField] private TextMeshProUGUI _behaviourName;
      [SerializeField] private TextMeshProUGUI _textUnitDescription;
      [SerializeField] private TextMeshProUGUI _textAbilityName;
      [SerializeField] private TextMeshProUGUI _textAbilityDescription;
      [SerializeField] private RectTransform _tooltipRect;
      
      [Header("HealthBar")]
      [SerializeField] private TMP_Text _hpValue;
      [SerializeField] private Image _hpFiller;
      [SerializeField] private RectTransform _hpFillerBullet;
      [SerializeField] private RectTransform _hpProgressParent;

      private BattleState _battleState;
      private ITranslator _translator;
      private IUnitSelectionController _unitSelectionController;

      /// <summary>
      /// The unit whose HP event this panel is subscribed to; null when no unit is tracked.
      /// </summary>
      private PlayerUnit _lastUnit;

      [Inject]
      private void Construct(BattleState battleState, ITranslator translator, IUnitSelectionController unitSelectionController)
      {
         _battleState = battleState;
         _translator = translator;
         _unitSelectionController = unitSelectionController;
      }

      protected override void Init(){ }

      protected override void SubscribeUpdates()
      {
         _battleState.StateChanged += OnBattleStateChanged;
         _unitSelectionController.UnitSelected += OnUnitSelected;
         _unitSelectionController.UnitUnselected += OnUnitUnselected;
      }

      protected override void UnsubscribeUpdates()
      {
         _battleState.StateChanged -= OnBattleStateChanged;
         _unitSelectionController.UnitSelected -= OnUnitSelected;
         _unitSelectionController.UnitUnselected -= OnUnitUnselected;
      }

      /// <summary>
      /// Polls every frame and hides the panel whenever the controller has no selected unit,
      /// independent of the selection events.
      /// </summary>
      private void Update()
      {
         if(_unitSelectionController.SelectedUnit == null)
         {
            Hide();
         }
      }

      private void Refresh(PlayerUnit unit)
      {
         PlayerUnitType type = unit.Type;

         string unitName = _translator.GetUnitName(type);
         _textUnitName.text = unitName;
         _tooltipUnitName.text = unitName;
         _textUnitDescription.text = _translator.GetUnitDescription(type);
         _textAbilityName.text = _translator.GetUnitAbilityName(type);
         _textAbilityDescription.text = _translator.GetUnitAbilityDescription(type);
         
         _behaviourName.text = unit.Robot.Hsm.Name;
         
         _hpValue.text = $"{unit.Health.Current}/{unit.Health.MaxHP}";
         _hpFiller.fillAmount = unit.Health.HpPercent;
         Vector3 pos = _hpFillerBullet.anchoredPosition;
         // Moves the bullet marker along the bar: HpPercent times the parent width, keeping its y
         // and z. For example, 0.4 on a 200-unit-wide bar puts it at x = 80.
         float value = unit.Health.HpPercent * _hpProgressParent.rect.width;
         _hpFillerBullet.anchoredPosition = new Vector3(value, pos.y, pos.z);

         // Rebuilds the tooltip layout at once so its size fits the new texts in this frame.
         LayoutRebuilder.ForceRebuildLayoutImmediate(_tooltipRect);
      }

      private void OnBattleStateChanged() => Hide();

      private void OnUnitUnselected(PlayerUnit unit)
      {
         // Outside defence, unselection is left to SelectionUnitPanel.
         if(!_battleState.IsDefence)
            return;
         
         // Health is checked as well before removing the handler added in OnUnitSelected.
         if(_lastUnit != null && _lastUnit.Health != null)
            _lastUnit.Health.OnCurrentHPChanged -= OnHpChanged;
         
         _lastUnit = null;
         Hide();
      }

      private void OnHpChanged()
      {
         if(_lastUnit != null)
            Refresh(_lastUnit);
      }

      private void OnUnitSelected(Vector3 position, PlayerUnit unit)
      {
         if(!_battleState.IsDefence)
            return;
         
         Refresh(unit);
         _lastUnit = unit;
         // Refresh runs before subscribing so the panel is filled immediately. After that, each HP
         // change refreshes it again.
         unit.Health.OnCurrentHPChanged += OnHpChanged;
         Show();
      }
   }
}
