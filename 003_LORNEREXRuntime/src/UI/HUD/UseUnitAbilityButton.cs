/*
 * A HUD button that triggers the selected player unit's ability during defence. Selecting a unit
 * in defence binds the button to it. WarmUp subscribes to the unit's lock, unlock and death events
 * and sets the icon, and CleanUp undoes that and disables the button. Each frame, Update shows a
 * growing fill while the ability runs and a countdown with a shrinking fill while it reloads, and
 * it enables the button once the ability is ready. Pressing tries a manual activation and plays a
 * click sound only when it succeeds.
 */
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Elements;
using BRAMENEX.IconsService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    using Gameplay.Logic.Characters.PlayerUnits;
    using Gameplay.Logic.TowerDefence.Battle;
    using Gameplay.Services;

    public class UseUnitAbilityButton : UIButtonBase
    {
        [SerializeField]
        private Image _iconAbility;

        [SerializeField]
        private Image _imageShadow;

        [SerializeField]
        private Image _imageCounterShadow;

        [SerializeField]
        private TextMeshProUGUI _textCounter;

        private IBattle _battle;
        private IIconsProvider _iconsProvider;
        private BattleState _battleState;
        private readonly EnemySpawner _enemySpawner;
        private IUnitSelectionController _unitSelection;
        /// <summary>
        /// The unit the button is bound to, or null when none is bound. CleanUp disables the button
        /// whenever this is cleared.
        /// </summary>
        private PlayerUnit _selectedUnit;
        private ISoundService _soundService;


        [Inject]
        private void Construct(
            IBattle battle,
            IIconsProvider iconsProvider,
            IUnitSelectionController unitSelection,
            BattleState battleState,
            ISoundService soundService)
        {
            _battle = battle;
            _iconsProvider = iconsProvider;
            _unitSelection = unitSelection;
            _battleState = battleState;
            _soundService = soundService;
        }


        /// <summary>
        /// Starts disabled until a unit is bound.
        /// </summary>
        protected override void Init() => Disable();


        protected override void SubscribeUpdates()
        {
            base.SubscribeUpdates();

            _unitSelection.UnitSelected += OnUnitSelected;
            _battleState.StateChanged += OnBattleStateChanged;
        }


        protected override void UnsubscribeUpdates()
        {
            base.UnsubscribeUpdates();

            _unitSelection.UnitSelected -= OnUnitSelected;
            _battleState.StateChanged -= OnBattleStateChanged;

            // Unbinds the current unit so its ability and death events no longer call into this
            // button.
            CleanUp();
        }


        /// <summary>
        /// The click sound plays only when TryManualActivate returns true.
        /// </summary>
        protected override void OnPressed()
        {
            base.OnPressed();

            if (_selectedUnit.Ability.TryManualActivate())
            {
                _soundService.PlayShotSound(SoundsID.UIButtonClick);
            }
        }


        /// <summary>
        /// Outside defence or without a bound unit, the view is frozen. Otherwise the ability's
        /// state is checked in the order running, reloading, ready.
        /// </summary>
        private void Update()
        {
            if (_selectedUnit == null || !_battleState.IsDefence)
            {
                return;
            }

            if (_selectedUnit.Ability.IsInProgress)
            {
                // progress for ability duration
                DisableTimerView();
                // Once the combined duration has passed, the fill stays at its last value until
                // the ability leaves the running state.
                if (_selectedUnit.Ability.StartActivateTime + _selectedUnit.Ability.CombinedDuration >
                    Time.time)
                {
                    // The fill grows from 0 to 1 over the run. For example, starting at 10 s with
                    // a combined duration of 4 s, at 11 s the fill is 0.25.
                    var fillProgress = (Time.time - _selectedUnit.Ability.StartActivateTime) /
                        _selectedUnit.Ability.CombinedDuration;
                    _imageShadow.fillAmount = fillProgress;
                }
            }
            else if (_selectedUnit.Ability.IsReloaded)
            {
                // progress for ability cooldown
                _imageCounterShadow.enabled = true;
                if (_selectedUnit.Ability.StartReloadTime + _selectedUnit.Ability.Cooldown >
                    Time.time)
                {
                    // Counts down to zero. For example, with a cooldown of 8 s started at 20 s, at
                    // 25.3 s timeLeft is 2.7, the text shows "3" and the fill is 0.3375.
                    var timeLeft = _selectedUnit.Ability.Cooldown - (Time.time - _selectedUnit.Ability.StartReloadTime);
                    _textCounter.text = Mathf.CeilToInt(timeLeft).ToString();
                    _imageShadow.fillAmount = timeLeft / _selectedUnit.Ability.Cooldown;
                }
            }
            else
            {
                // ready to use ability
                _imageShadow.fillAmount = 0f;
                DisableTimerView();
                // Called on every frame while the ability is ready, not only once.
                Enable();
            }
        }


        private void DisableTimerView()
        {
            _textCounter.text = "";
            _imageCounterShadow.enabled = false;
        }


        /// <summary>
        /// The icon comes from the unit's type. The button starts enabled only if the ability is
        /// available, and later lock and unlock events switch it.
        /// </summary>
        private void WarmUp(PlayerUnit unit)
        {
            _selectedUnit = unit;
            _imageShadow.fillAmount = 0f;
            _iconAbility.sprite = _iconsProvider.GetUnitAbilityIcon(_selectedUnit.Type);
            DisableTimerView();
            _selectedUnit.Ability.Locked += OnAbilityLocked;
            _selectedUnit.Ability.Unlocked += OnAbilityUnlocked;
            _selectedUnit.Death.OnDead += OnSelectedUnitDead;

            if (_selectedUnit.Ability.IsAvailable)
            {
                Enable();
            }
            else
            {
                Disable();
            }
        }


        /// <summary>
        /// Unsubscribes from the old unit before clearing the reference. Rebinding depends on this
        /// order, or the previous unit's events would keep toggling the button.
        /// </summary>
        private void CleanUp()
        {
            StopAllCoroutines();

            if (_selectedUnit != null)
            {
                _selectedUnit.Ability.Locked -= OnAbilityLocked;
                _selectedUnit.Ability.Unlocked -= OnAbilityUnlocked;
                _selectedUnit.Death.OnDead -= OnSelectedUnitDead;
            }

            _selectedUnit = null;
            Disable();
        }


        private void OnAbilityLocked() => Disable();


        private void OnAbilityUnlocked() => Enable();


        /// <summary>
        /// Ignored outside defence. Selecting the already bound unit again changes nothing, and a
        /// different unit is unbound and rebound.
        /// </summary>
        private void OnUnitSelected(Vector3 pos, PlayerUnit unit)
        {
            if (!_battleState.IsDefence)
            {
                return;
            }

            if (_selectedUnit == null)
            {
                WarmUp(unit);
                return;
            }

            if (_selectedUnit != unit)
            {
                CleanUp();
                WarmUp(unit);
            }
        }


        /// <summary>
        /// Unbinds when the battle leaves defence. This check reads IsDefence from _battle, not
        /// from _battleState.
        /// </summary>
        private void OnBattleStateChanged()
        {
            if (!_battle.IsDefence)
            {
                CleanUp();
            }
        }


        private void OnSelectedUnitDead() => CleanUp();
    }
}
