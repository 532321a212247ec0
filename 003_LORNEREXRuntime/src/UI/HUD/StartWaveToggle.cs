/*
 * Drives the HUD's wave toggle and the wave tutorials tied to it. Turning the toggle on either
 * resumes a paused battle or starts the next wave, possibly behind the second-wave tutorial.
 * Turning it off pauses the battle and shows a notice. In wave 1 outside defence, Update watches
 * for an idle player and shows the second-wave tutorial after the configured no-action period.
 * When the spawner reports a wave update, the toggle is reset to off without running its handler,
 * and the idle timer restarts.
 */
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.UI.Windows;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.TutorialSystem;
using BRAMENEX.WindowsService;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    public class StartWaveToggle : MonoBehaviour
    {
        #region --- Variables ---
        
        [SerializeField] private Toggle _toggle;
        [SerializeField] private GameplayHUDTopNotification _topNotification;
        
        private IBattle _battle;
        private ITranslator _translator;
        private IWaveController _waveController;
        private EnemySpawner _enemySpawner;
        private ITutorialController _tutorialController;
        private UnitPlacement _unitPlacement;
        private TutorialSettings _tutorialSettings;
        private IWindowsService _windowService;
        private ISoundService _soundService;
        
        /// <summary>
        /// Once true, Update does nothing more for the rest of this object's life.
        /// </summary>
        private bool _isSecondWaveTutorialShowed = false;
        private float _lastPressTime;

        #endregion

        #region --- Methods ---

        [Inject]
        private void Construct(
            TutorialSettings tutorialSettings,
            IBattle battle,
            ITranslator translator,
            IWaveController waveController,
            EnemySpawner enemySpawner,
            ITutorialController tutorialController,
            IWindowsService windowService,
            UnitPlacement unitPlacement,
            ISoundService soundService)
        {
            _tutorialSettings = tutorialSettings;
            _battle = battle;
            _translator = translator;
            _waveController = waveController;
            _enemySpawner = enemySpawner;
            _tutorialController = tutorialController;
            _windowService = windowService;
            _unitPlacement = unitPlacement;
            _soundService = soundService;
        }
        
        private void Awake()
        {
            _toggle.onValueChanged.AddListener(OnToggleSwitched);

            _enemySpawner.WaveUpdated += OnWaveComplete;
        }

        private void Update()
        {
            if (_isSecondWaveTutorialShowed)
            {
                return;
            }
            
            if (_tutorialController.IsCompleted(ETutorialStep.SecondWave))
            {
                _isSecondWaveTutorialShowed = true;
                return;
            }
            
            if (_battle.IsDefence)
            {
                return;
            }
            
            // Any touch or left click restarts the idle period. This runs before the window check,
            // so presses in the behaviour editor or menu also count.
            if (Input.touches.Length > 0 || Input.GetMouseButtonDown(0))
            {
                _lastPressTime = Time.time;
            }

            if (_windowService.IsCurrent<WindowBehaviourEditor>() || _windowService.IsCurrent<MenuWindow>())
            {
                return;
            }

            // Example: with NoActionPeriod 5 and the last press at 12 s, the tutorial can trigger
            // from 17 s on, provided it is still wave 1.
            if (Time.time - _lastPressTime < _tutorialSettings.NoActionPeriod)
            {
                return;
            }
            
            if (_waveController.Wave == 1)
            {
                _tutorialController.TryShow(ETutorialStep.SecondWave);
                
                _isSecondWaveTutorialShowed = true;
            }
        }

        private void OnDestroy()
        {
            _toggle.onValueChanged.RemoveListener(OnToggleSwitched);
                
            _enemySpawner.WaveUpdated -= OnWaveComplete;
        }

        private void OnWaveComplete()
        {
            // Setting isOn fires onValueChanged, so the listener is detached around it. Otherwise
            // the reset would take the off branch and pause the battle.
            _toggle.onValueChanged.RemoveListener(OnToggleSwitched);
            
            _toggle.isOn = false;
            
            _toggle.onValueChanged.AddListener(OnToggleSwitched);
            
            // On the last wave the unit-upgrade tutorial is offered until completed. Its callback
            // restarts the idle timer, so time spent in the tutorial does not count as idle.
            if (_waveController.IsLast && _tutorialController.IsCompleted(ETutorialStep.UnitUpgrade) == false)
            {
                _tutorialController.TryShow(ETutorialStep.UnitUpgrade, 1f, null, () =>
                {
                    _lastPressTime = Time.time;
                });
            }
            
            _lastPressTime = Time.time;
        }

        private void OnToggleSwitched(bool isOn)
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            
            if (isOn)
            {
                // While paused, turning the toggle on only resumes the battle and no new wave
                // starts.
                if (_battle.IsPause)
                {
                    _battle.ContinueBattle();
                    return;
                }
                
                _unitPlacement.StopPlacement();
                
                // When the second-wave tutorial is shown, its callback starts the wave, so
                // returning here keeps StartNextWave from running twice.
                if (TryShowSecondWaveTutor())
                {
                    return;
                }

                StartNextWave();

                TryShowFirstWaveTutor();

                // Checked after StartNextWave, so it sees the wave number that call leaves behind.
                if (_waveController.Wave == 3 && _tutorialController.IsCompleted(ETutorialStep.AbilityReady) == false)
                {
                    _tutorialController.TryShow(ETutorialStep.AbilityReady, 3f, _battle.PauseBattle, _battle.ContinueBattle);
                }
            }
            else
            {
                // Turning the toggle off during an existing pause does nothing, so the pause
                // notice is not shown again.
                if (_battle.IsPause is false)
                {
                    _topNotification.SetActive(_translator.Get("HUD.WavePause"));
                    
                    _battle.PauseBattle();
                }
            }
        }

        private void TryShowFirstWaveTutor()
        {
            if (_waveController.IsFirst is false)
            {
                return;
            }
              
            if (_tutorialController.IsCompleted(ETutorialStep.FirstWave))
            {
                return;
            }
              
            // Starting the first wave counts as finishing unit purchasing if that step is still
            // open.
            if (_tutorialController.IsCompleted(ETutorialStep.UnitPurchasing) == false)
            {
                _tutorialController.FinishStep(ETutorialStep.UnitPurchasing);
            }

            _tutorialController.TryShow(ETutorialStep.FirstWave, 1f, _battle.PauseBattle, _battle.ContinueBattle);
        }

        private bool TryShowSecondWaveTutor()
        {
            if (_waveController.Wave != 1)
            {
                return false;
            }
                
            if (_tutorialController.IsCompleted(ETutorialStep.SecondWave))
            {
                return false;
            }
            
            // Set before TryShow, so Update stops watching even if TryShow returns false and the
            // wave then starts normally.
            _isSecondWaveTutorialShowed = true;
            
            return _tutorialController.TryShow(ETutorialStep.SecondWave, 0f, null, StartNextWave);
        }

        /// <summary>
        /// Shared by the direct start and the second-wave tutorial callback, so both paths show the
        /// start notice.
        /// </summary>
        private void StartNextWave()
        {
            _topNotification.SetActive(_translator.Get("HUD.WaveStart"));
                    
            _battle.StartNextWave();
        }
        #endregion
    }
}
