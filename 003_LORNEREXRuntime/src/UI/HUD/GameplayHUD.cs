/*
 * Drives the in-battle HUD: base health, honey, wave, level, enemy count and wave honey bonus
 * texts, the previous-wave button, tutorial prompts and the win or lose result window. Services
 * arrive through Construct, and an external caller must then call Initialize, which looks up the
 * PlayerBase and subscribes to events on the battle, spawner, saves, registry, unit placement,
 * selection, translator and behaviour-editor window. Most of those events lead back to Refresh,
 * which rebuilds every text from the saves and wave services. OnDestroy removes the same
 * subscriptions and relies on the PlayerBase that Initialize found.
 */
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.DataService;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.TutorialSystem;
using LORNEREX.Runtime.UI.Windows;
using LORNEREX.Runtime.Gameplay.Factories;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.WindowsService;

namespace LORNEREX.Runtime.UI.HUD
{
    public class GameplayHUD : MonoBehaviour
    {
        [SerializeField] private Canvas _canvas;

        [Header("")]
        [SerializeField] private TMP_Text _textBaseHealth;
        [SerializeField] private TMP_Text _textHoney;
        [SerializeField] private TMP_Text _textWave;
        [SerializeField] private TMP_Text _textLevel;
        [SerializeField] private TMP_Text _textEnemiesCount;
        [SerializeField] private TMP_Text _textWaveHoneyBonus;
        
        [Header("")]
        [SerializeField] private Button _previousWaveButton;
        [SerializeField] private Button _openEnemiesInWaveTipButton;

        [SerializeField] private GameplayHUDTopNotification _topNotification;
        [SerializeField] private SelectionUnitPanel _selectionUnitPanel;
        [SerializeField] private EnemiesInWaveInfoTip _enemiesInWaveInfoTip;

        private PlayerBase _playerBase;
        private SavesService _savesService;
        private IBattle _battle;
        private EnemySpawner _enemySpawner;
        private IWindowsService _windowService;
        private ITutorialController _tutorialController;
        private UnitPlacement _unitPlacement;
        private IUnitSelectionController _unitSelection;
        private ITranslator _translator;
        private ICharacterFactory _characterFactory;
        private IWaveController _waveController;
        private IWaveRewardService _waveRewardService;
        private ISoundService _soundService;
        private readonly IPanelsService _panelsService;
        private IBackendSavePreparingToSendService _backendSaveService;
        private IStaticDataService _staticDataService;

        /// <summary>
        /// Only stores the injected services. Nothing is subscribed until Initialize runs.
        /// </summary>
        [Inject]
        private void Construct(
            SavesService savesService,
            UnitPlacement unitPlacement,
            IWaveController waveController,
            IWaveRewardService waveRewardService,
            IBattle battle,
            EnemySpawner enemySpawner,
            IWindowsService windowService,
            ITutorialController tutorialController,
            IUnitSelectionController unitSelection,
            ITranslator translator,
            ISoundService soundService,
            ICharacterFactory characterFactory,
            IPanelsService panelService,
            IBackendSavePreparingToSendService backendSaveService,
            IStaticDataService staticDataService)
        {
            _staticDataService = staticDataService;
            _backendSaveService = backendSaveService;
            _characterFactory = characterFactory;
            _waveRewardService = waveRewardService;
            _translator = translator;
            _savesService = savesService;
            _unitPlacement = unitPlacement;
            _waveController = waveController;
            _battle = battle;
            _enemySpawner = enemySpawner;
            _windowService = windowService;
            _tutorialController = tutorialController;
            _soundService = soundService;
            _unitSelection = unitSelection;
        }

        /// <summary>
        /// Must run once after injection. Calling it twice would subscribe every handler twice.
        /// </summary>
        public void Initialize()
        {
            _previousWaveButton.onClick.AddListener(SetPreviousWave);

            // The behaviour-editor window hides this HUD's canvas while it is open and shows it
            // again when it closes.
            var windowBehaviourEditor = _windowService.Get<WindowBehaviourEditor>();
            
            windowBehaviourEditor.Closed += OnEditorClosed;
            windowBehaviourEditor.Opened += OnEditorOpened;

            _characterFactory.Registry.OnEnemyUnitAdded += UpdateEnemyCount;
            _characterFactory.Registry.OnEnemyKilled += UpdateEnemyCount;

            // The base is found by a scene search, not injected. OnDestroy dereferences this
            // field, so it depends on Initialize having run.
            _playerBase = FindObjectOfType<PlayerBase>();
            _playerBase.OnHealthChanged += RefreshBaseHealthText;
            _playerBase.OnBaseDamaged += OnBaseDamaged;

            _savesService.GameInfo.Honey.OnAmountChanged += RefreshHoneyText;
            _savesService.AfterLoad += RefreshWaveButtons;

            _enemySpawner.WaveCompleted += OnWaveCompleted;
            _enemySpawner.WaveUpdated += Refresh;
            _enemySpawner.OnLevelNumberSet += Refresh;

            _unitPlacement.OnNewUnitPlaced += OnUnitPlaced;

            _battle.BattleSetupCompleted += OnBattleSetupCompleted;

            _battle.GameWin += OnGameWin;
            _battle.GameLose += OnGameLose;

            _battle.Changed += Refresh;
            _unitSelection.UnitSelected += OnUnitSelected;
            
            _openEnemiesInWaveTipButton.onClick.AddListener(OpenEnemiesInWaveTip);

            _translator.LanguageChanged += OnLanguageChanged;

            // Starts the top notification hidden, so it stays off screen until the first completed
            // wave.
            _topNotification.SetInactive();
        }

        
        /// <summary>
        /// Undoes every subscription made in Initialize, including the button listeners.
        /// </summary>
        private void OnDestroy()
        {
            var windowBehaviourEditor = _windowService.Get<WindowBehaviourEditor>();
            
            windowBehaviourEditor.Closed -= OnEditorClosed;
            windowBehaviourEditor.Opened -= OnEditorOpened;

            _characterFactory.Registry.OnEnemyUnitAdded -= UpdateEnemyCount;
            _characterFactory.Registry.OnEnemyKilled -= UpdateEnemyCount;

            _playerBase.OnHealthChanged -= RefreshBaseHealthText;
            _playerBase.OnBaseDamaged -= OnBaseDamaged;

            _savesService.GameInfo.Honey.OnAmountChanged -= RefreshHoneyText;
            _savesService.AfterLoad -= RefreshWaveButtons;

            _enemySpawner.WaveCompleted -= OnWaveCompleted;
            _enemySpawner.WaveUpdated -= Refresh;
            _enemySpawner.OnLevelNumberSet -= Refresh;

            _unitPlacement.OnNewUnitPlaced -= OnUnitPlaced;

            _battle.BattleSetupCompleted -= OnBattleSetupCompleted;

            _battle.GameWin -= OnGameWin;
            _battle.GameLose -= OnGameLose;

            _battle.Changed -= Refresh;
            _unitSelection.UnitSelected -= OnUnitSelected;

            _previousWaveButton.onClick.RemoveListener(SetPreviousWave);
            _openEnemiesInWaveTipButton.onClick.RemoveListener(OpenEnemiesInWaveTip);
            _translator.LanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// Rebuilds all HUD texts from the current saved and wave data. Infinite mode shows only
        /// the wave number, while other modes show number over total. The level text is skipped
        /// while LastLevelNumber is negative, so the previous text stays. The enemy count shown
        /// here is the full wave count; kills are subtracted only by UpdateEnemyCount.
        /// </summary>
        public void Refresh()
        {
            RefreshBaseHealthText();

            if (_waveController.IsInfinite)
            {
                RefreshInfiniteWaveText(_savesService.GameInfo.LastInfiniteWaveNumber);
            }

            else
            {
                RefreshWaveText(_savesService.GameInfo.LastWaveNumber, _waveController.TotalWaves);
            }

            RefreshHoneyText();
            RefreshWaveButtons();

            if (_savesService.PlayerInfo.LastLevelNumber >= 0)
            {
                RefreshLevelText(_savesService.PlayerInfo.LastLevelNumber);
            }

            RefreshWaveHoneyBonusText();
            RefreshEnemiesCountText(_enemySpawner.GetEnemiesCountInCurrentWave());
        }

        /// <summary>
        /// Shows the enemies still alive in the current wave: for example, 12 enemies in the wave
        /// with 4 killed displays 8.
        /// </summary>
        private void UpdateEnemyCount() => RefreshEnemiesCountText(_enemySpawner.GetEnemiesCountInCurrentWave() - _characterFactory.Registry.KilledEnemiesCount);

        /// <summary>
        /// Clears any unit selection before opening the menu window. It then starts a backend save
        /// if the service allows saving now.
        /// </summary>
        public void OpenMenu()
        {
            _unitSelection.UnselectUnit();
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            _windowService.Open<MenuWindow>();

            if (_backendSaveService.IsCanSave())
            {
                _backendSaveService.TrySave();
            }
            
        }

        public void RemovePlayerUnits() => _battle.RemovePlayerUnits();

        private void RefreshBaseHealthText()
        {
            _textBaseHealth.text = _playerBase.BaseHealth.ToString();
        }
        private void RefreshHoneyText()
        {
            _textHoney.text = _savesService.GameInfo.Honey.Amount.ToString();
        }

        private void RefreshLevelText(int levelNumber)
        {
            // Looks up the translated level name by key, for example "Level.3". A null lookup
            // result becomes an empty string.
            _textLevel.text = _translator.Get($"Level.{levelNumber}") ?? "";
        }

        private void RefreshWaveText(int waveNumber, int wavesCount)
        {
            // Wave numbers are zero-based, so LastWaveNumber 2 with 5 total waves shows "Wave 3/5"
            // (with the translated word).
            _textWave.text = $"{_translator.Get("Common.Wave")} {waveNumber + 1}/{wavesCount}";
        }
        
        private void RefreshEnemiesCountText(int count)
        {
            _textEnemiesCount.text = $"{_translator.Get("Common.Enemies")} {count}";
        }

        private void RefreshWaveHoneyBonusText()
        {
            // Shows the wave reward service's current honey value with a leading plus sign.
            _textWaveHoneyBonus.text = $"+{_waveRewardService.Honey}";
        }
        private void RefreshInfiniteWaveText(int infiniteWaveNumber)
        {
            // Same zero-based offset as RefreshWaveText, but with no total: stored number 9 shows
            // as wave 10.
            _textWave.text = $"{_translator.Get("Common.Wave")} {infiniteWaveNumber + 1}";
        }

        private void RefreshWaveButtons()
        {
            // During the defence phase the button is always usable. Otherwise it needs
            // GameInfoCount other than 1 and GameInfoNumber equal to 0. For example, count 3 and
            // number 0 gives true; count 1 or number 2 gives false.
            _previousWaveButton.interactable = (_savesService.PlayerInfo.GameInfoCount != 1 || _battle.IsDefence) && (_savesService.PlayerInfo.GameInfoNumber == 0 || _battle.IsDefence);
        }

        /// <summary>
        /// Shows the basics tutorial after a 0.25 delay value the first time a battle is set up,
        /// then fills in every HUD text.
        /// </summary>
        private void OnBattleSetupCompleted()
        {
            if (!_tutorialController.IsCompleted(ETutorialStep.Basics))
            {
                _tutorialController.TryShow(ETutorialStep.Basics, 0.25f);
            }

            Refresh();
        }

        private void SetPreviousWave()
        {
            _battle.StartPreviousWave();
            _soundService.PlayShotSound(SoundsID.SetPreviousWave);
        }

        /// <summary>
        /// Announces the finished wave in the top notification. When the wave controller's Wave
        /// equals 3, it also offers the WellDone tutorial if that tutorial hasn't been completed.
        /// </summary>
        private void OnWaveCompleted()
        {
            _topNotification.SetActive(_translator.Get("HUD.WaveFinish"));

            if (_waveController.Wave == 3 && !_tutorialController.IsCompleted(ETutorialStep.WellDone))
            {
                _tutorialController.TryShow(ETutorialStep.WellDone, 0.5f);
            }
        }
        
        /// <summary>
        /// The first base-damage tutorial receives the battle's PauseBattle and ContinueBattle as
        /// its two callbacks. The honey bonus text is refreshed on every hit, since the wave reward
        /// may change with base damage.
        /// </summary>
        private void OnBaseDamaged()
        {
            if (!_tutorialController.IsCompleted(ETutorialStep.BaseDamaged))
            {
                _tutorialController.TryShow(ETutorialStep.BaseDamaged, 0.25f, _battle.PauseBattle, _battle.ContinueBattle);
            }

            RefreshWaveHoneyBonusText();
        }

        /// <summary>
        /// Each placed unit offers the purchasing tutorial until it is completed. On level 2 it
        /// also marks the Programming step finished and moves the tutorial on to selecting a unit.
        /// </summary>
        private void OnUnitPlaced()
        {
            if (!_tutorialController.IsCompleted(ETutorialStep.UnitPurchasing))
            {
                _tutorialController.TryShow(ETutorialStep.UnitPurchasing, 0.15f);
            }
            
            if (_battle.LevelNumber == 2 && !_tutorialController.IsCompleted(ETutorialStep.ProgrammingSelectUnit))
            {
                _tutorialController.FinishStep(ETutorialStep.Programming);
                _tutorialController.TryShow(ETutorialStep.ProgrammingSelectUnit, 0.15f);
            }
        }

        /// <summary>
        /// Selection events with a null unit are ignored. The editor tutorial is offered only from
        /// level 2 onward and outside the defence phase.
        /// </summary>
        private void OnUnitSelected(Vector3 vector3, PlayerUnit playerUnit)
        {
            if (playerUnit == null)
            {
                return;
            }
            
            if (_battle.LevelNumber >= 2 && !_battle.IsDefence)
            {
                if (!_tutorialController.IsCompleted(ETutorialStep.ProgrammingThisIsEditor))
                {
                    var baseOrder = 0;

                    // The first callback raises the selection panel above other canvases to
                    // sorting order 10 and locks its input. It saves the old order in baseOrder,
                    // which the closure shares with the second callback. The second callback
                    // restores that order and input, so it depends on the first having run.
                    _tutorialController.TryShow(ETutorialStep.ProgrammingThisIsEditor, 0.15f, () =>
                    {
                        _selectionUnitPanel.PanelCanvas.overrideSorting = true;
                        _selectionUnitPanel.CanvasGroup.interactable = false;
                        baseOrder = _selectionUnitPanel.PanelCanvas.sortingOrder;
                        _selectionUnitPanel.PanelCanvas.sortingOrder = 10;
                    }, () =>
                    {
                        _selectionUnitPanel.PanelCanvas.overrideSorting = false;
                        _selectionUnitPanel.CanvasGroup.interactable = true;
                        _selectionUnitPanel.PanelCanvas.sortingOrder = baseOrder;
                    });
                }
            }
        }
        
        private void OpenEnemiesInWaveTip()
        {
            _enemiesInWaveInfoTip.Show();
        }
        
        /// <summary>
        /// Hides the whole HUD canvas while the behaviour editor is open.
        /// </summary>
        private void OnEditorOpened() => _canvas.enabled = false;
        /// <summary>
        /// Checks _canvas before re-enabling it; the check also catches a destroyed canvas, because
        /// Unity overloads the null comparison.
        /// </summary>
        private void OnEditorClosed()
        {
            if (_canvas != null)
            {
                _canvas.enabled = true;
            }
        }

        private void OnLanguageChanged() => Refresh();

        /// <summary>
        /// On the first win, the FirstWin tutorial runs and then opens the result window through
        /// its second callback. This early return skips the backend save that later wins perform
        /// before the window opens.
        /// </summary>
        private void OnGameWin()
        {
            if (!_tutorialController.IsCompleted(ETutorialStep.FirstWin))
            {
                _tutorialController.TryShow(ETutorialStep.FirstWin, 0f, null, () => ShowResultWindow(true));
                return;
            }
            if (_backendSaveService.IsCanSave())
            {
                _backendSaveService.TrySave();
            }
            ShowResultWindow(true);
        }

        /// <summary>
        /// Levels marked AutoReset in static data show nothing on a loss: no tutorial, no save and
        /// no result window. Otherwise the flow mirrors OnGameWin with the FirstLose tutorial.
        /// </summary>
        private void OnGameLose()
        {
            if (_staticDataService.LevelsInfo[_waveController.Level].AutoReset)
            {
                return;
            }
            if (!_tutorialController.IsCompleted(ETutorialStep.FirstLose))
            {
                _tutorialController.TryShow(ETutorialStep.FirstLose, 0f, null, () => ShowResultWindow(false));
                return;
            }
            if (_backendSaveService.IsCanSave())
            {
                _backendSaveService.TrySave();
            }
            ShowResultWindow(false);
        }

        /// <summary>
        /// Opens the result window first, then fetches that same instance from the window service
        /// to switch it to the win or the lose view.
        /// </summary>
        private void ShowResultWindow(bool isWin)
        {
            _windowService.Open<GameResultWindow>();

            var panel = _windowService.Get<GameResultWindow>();

            if (isWin)
            {
                panel.ShowGameWin();
                return;
            }
            
            panel.ShowGameLose();
        }
    }
}
