/*
 * A HUD button that fires one active ability of the current bear and shows its duration and
 * cooldown. Pressing an unlocked ability shows AbilityUsagePanel, uses the ability, counts it in
 * the wave statistics, plays sounds, disables the button and starts VisualLockerAndUnlocker. That
 * coroutine fills a shadow over the ability's duration, then drains it over the rest of the
 * cooldown while TextCounter shows whole seconds, and finally re-enables the button. Battle state
 * changes override this: entering defence enables the button and clears the visuals, and leaving
 * defence resets the bear's abilities and disables the button.
 */
using System.Collections;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.TutorialSystem;
using LORNEREX.Runtime.UI.Elements;
using LORNEREX.Runtime.UI.Panels;
using BRAMENEX.WindowsService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    public class UseBearAbilityButton : UIButtonBase
    {
        #region --- Variables ---
        
        [SerializeField] private Image _iconAbility;
        [SerializeField] private Image _imageShadow;
        [SerializeField] private Image _imageCounterShadow;
        [SerializeField] private TextMeshProUGUI _textCounter;
        
        private IBearController _bearController;
        private IPanelsService _panelsService;
        private IBattle _battle;
        /// <summary>
        /// Set by SetAbility. SubscribeUpdates and UnsubscribeUpdates dereference it, so SetAbility
        /// must run before either of them.
        /// </summary>
        private ActiveAbilityBase _ability;
        private BattleState _battleState;
        private readonly EnemySpawner _enemySpawner;
        private ITutorialController _tutorialController;
        private ISoundService _soundService;
        
        private float _cooldown;
        /// <summary>
        /// Written on press, lock and unlock. Within this class it is read only by
        /// OnAbilityUnlocked.
        /// </summary>
        private float _cooldownTimer;
        private float _abilityStartTime;
        private IWaveStatistics _waveStatistics;
        
        #endregion

        #region --- Methods ---
        
        [Inject]
        private void Construct(
            IBattle battle,
            IPanelsService panelService,
            IBearController bearController,
            BattleState battleState,
            ITutorialController tutorialController,
            ISoundService soundService,
            IWaveStatistics waveStatistics)
        {
            _waveStatistics = waveStatistics;
            _battle = battle;
            _panelsService = panelService;
            _bearController = bearController;
            _battleState = battleState;
            _tutorialController = tutorialController;
            _soundService = soundService;
        }

        protected override void Init()
        {
        }

        protected override void SubscribeUpdates()
        {
            base.SubscribeUpdates();

            _ability.Locked += OnAbilityLocked;
            _ability.Unlocked += OnAbilityUnlocked;
            
            _battleState.StateChanged += OnBattleStateChanged;

            _tutorialController.OnStepStarted += OnTutorialStepStarted;
        }

        protected override void UnsubscribeUpdates()
        {
            base.UnsubscribeUpdates();

            _ability.Locked -= OnAbilityLocked;
            _ability.Unlocked -= OnAbilityUnlocked;
            
            _battleState.StateChanged -= OnBattleStateChanged;

            _tutorialController.OnStepStarted -= OnTutorialStepStarted;
        }

        protected override void OnPressed()
        {
            base.OnPressed();

            // base.OnPressed still runs for a locked ability; only the ability-specific work below
            // is skipped.
            if (_ability.IsLocked) return;
            
            _cooldownTimer = _cooldown;
            _abilityStartTime = Time.time;
            
            _panelsService.Show<AbilityUsagePanel>();
            _bearController.CurrentBear.UseAbility(_ability.ID);
            _waveStatistics.Add(PlayerStats.AbilityUsedNumber, 1);
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            // The click sound always plays, and the activation sound plays as well unless the
            // ability has SoundsID.None.
            if (_ability.ActivationSoundId != SoundsID.None) _soundService.PlayShotSound(_ability.ActivationSoundId);
            
            StartCoroutine(VisualLockerAndUnlocker());
            Disable();
        }

        public void SetAbility(ActiveAbilityBase ability, Sprite icon)
        {
            _iconAbility.sprite = icon;
            _cooldown = ability.Cooldown;
            _ability = ability;
        }

        private IEnumerator VisualLockerAndUnlocker()
        {
            _imageShadow.fillAmount = 0.0f;

            // Both loops also end as soon as the battle leaves defence. The button then stays
            // disabled, because the Enable at the end is skipped.
            while (_abilityStartTime + _ability.Duration > Time.time && _battleState.IsDefence)
            {
                // Example: a Duration of 4 and 1 s since the press gives a fill of 0.25.
                float percentage = ((Time.time - _abilityStartTime) / _ability.Duration);
                _imageShadow.fillAmount = percentage;
                yield return null;
            }

            _imageShadow.fillAmount = 1f;
            float elapsedTime = 0.0f;

            // The duration counts toward the cooldown. Example: Cooldown 10 and Duration 4 leave 6
            // s of drain after the effect ends.
            float remainingCooldown = _ability.Cooldown - _ability.Duration;
            
            // Runs alongside the drain loop below and is not awaited.
            StartCoroutine(TextCounter(remainingCooldown));

            while (elapsedTime < remainingCooldown && _battleState.IsDefence)
            {
                float fillAmount = 1f - (elapsedTime / remainingCooldown);
                _imageShadow.fillAmount = fillAmount;
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            _imageShadow.fillAmount = 0f;
            _textCounter.text = "";

            if (_battleState.IsDefence)
            {
                Enable();
            }
        }
        

        private IEnumerator TextCounter(float cooldown)
        {
             _imageCounterShadow.enabled = true;

            while (cooldown > 0.0f && _battleState.IsDefence)
            {
                // Rounding up shows 3 for 2.5 s left and never shows 0 while time remains.
                int roundedCooldown = Mathf.CeilToInt(cooldown);
                _textCounter.text = roundedCooldown.ToString();
                cooldown -= Time.deltaTime;
                yield return null;
            }

            _textCounter.text = "";
            _imageCounterShadow.enabled = false;
        }

        private void OnBattleStateChanged()
        {
            // Entering defence clears any half-finished shadow and counter left by coroutines that
            // ended early.
            if (_battleState.IsDefence)
            {
                Enable();

                _imageShadow.fillAmount = 0;
                _textCounter.text = "";
                _imageCounterShadow.enabled = false;
            }
            else
            {
                // Every button handles this event, so ResetAbilities runs once per button each
                // time defence ends.
                _bearController.CurrentBear.ResetAbilities();
                
                Disable();
            }
        }

        private void OnAbilityLocked()
        {
            Disable();
            
            _cooldownTimer = _ability.Cooldown;
        }

        private void OnTutorialStepStarted(ETutorialStep step)
        {
            if (step == ETutorialStep.AbilityReady)
            {
                // Activates the button's GameObject for the ability tutorial, whatever the battle
                // state.
                gameObject.SetActive(true);
            }
        }

        private void OnAbilityUnlocked()
        {
            // The AbilityFinished tutorial is offered on every unlock until that step is
            // completed, with PauseBattle and ContinueBattle handed to TryShow.
            if (_tutorialController.IsCompleted(ETutorialStep.AbilityFinished) is false)
            {
                _tutorialController.TryShow(ETutorialStep.AbilityFinished, 0f, _battle.PauseBattle, _battle.ContinueBattle);
            }
            
            // A timer still above zero is kept; it is rearmed to the full cooldown only when it is
            // zero or below.
            if (_cooldownTimer > 0f)
            {
                return;
            }
            
            _cooldownTimer = _ability.Cooldown;
        }
        #endregion
    }
}
