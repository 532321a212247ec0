/*
 * Shows and cycles the battle's game speed from a single HUD button. A click asks the speed
 * service to increase the speed, but only during the defence phase while the battle isn't paused.
 * The button swaps its sprite whenever the service reports a speed change, and it is switched on
 * or off whenever the battle state changes. The services are injected through Construct and used
 * from Awake onward, which subscribes to their events and the click; OnDestroy removes those
 * subscriptions again.
 */
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    public class GameSpeedButton : MonoBehaviour
    {
        [SerializeField] private Button _gameSpeedButton;
        [SerializeField] private Image _gameSpeedButtonView;
        
        [SerializeField] private Sprite _normalGameSpeedSprite;
        [SerializeField] private Sprite _doubleGameSpeedSprite;
        [SerializeField] private Sprite _quadrupleGameSpeedSprite;

        private IGameSpeedService _gameSpeedService;
        private IBattle _battle;
        private ISoundService _soundService;

        [Inject]
        public void Construct(IGameSpeedService gameSpeedService, IBattle battle, ISoundService soundService)
        {
            _soundService = soundService;
            _battle = battle;
            _gameSpeedService = gameSpeedService;
        }

        private void Awake()
        {
            _battle.Changed += OnBattleStateChange;
            _gameSpeedService.Changed += OnGameSpeedChange;
            _gameSpeedButton.onClick.AddListener(TryChangeGameSpeed);
        }

        private void OnDestroy()
        {
            _battle.Changed -= OnBattleStateChange;
            _gameSpeedService.Changed -= OnGameSpeedChange;
            _gameSpeedButton.onClick.RemoveListener(TryChangeGameSpeed);
        }

        /// <summary>
        /// Clicks outside the defence phase or during a pause do nothing and play no click sound.
        /// </summary>
        private void TryChangeGameSpeed()
        {
            if (_battle.IsDefence && !_battle.IsPause)
            {
                _gameSpeedService.IncreaseSpeed();
                _soundService.PlayShotSound(SoundsID.UIButtonClick);
            }
        }

        /// <summary>
        /// Maps each of the three speed values to its sprite. Any other value leaves the current
        /// sprite in place, and nothing is shown until the service raises its first Changed event.
        /// </summary>
        private void OnGameSpeedChange()
        {
            switch (_gameSpeedService.CurrentSpeed)
            {
                case SpeedType.Normal:
                    _gameSpeedButtonView.sprite = _normalGameSpeedSprite;
                    break;
                case SpeedType.Double:
                    _gameSpeedButtonView.sprite = _doubleGameSpeedSprite;
                    break;
                case SpeedType.Quadruple:
                    _gameSpeedButtonView.sprite = _quadrupleGameSpeedSprite;
                    break;
            }
        }

        private void OnBattleStateChange()
        {
            // Sets the Button component's enabled flag rather than interactable, so outside the
            // defence phase the button stops reacting to clicks.
            _gameSpeedButton.enabled = _battle.IsDefence;
        }
    }
}
