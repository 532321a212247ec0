/*
 * Shows the end-of-game results window: experience before and after, per-stat player totals and
 * per-unit behaviour totals summed over every recorded wave, and the current bear's level. Open
 * fills every panel from OpenData and the wave history, then selects the game-experience tab. Two
 * SwitchableButtons switch between the experience scroll and the algorithms scroll, and each
 * switch also redraws the bear panel. Continue closes the window and enters the scene-loading
 * state for the main menu. Dependencies arrive through Zenject's Construct, which also hands the
 * translator to both scroll views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.Data.Experience;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.Windows;
using BRAMENEX.IconsService;
using BRAMENEX.GameStateMachineService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows
{
    public class GameStatisticResultWindow : Window<GameStatisticResultWindow.OpenModel>
    {
        /// <summary>
        /// Data passed in when the window is opened; Open reads it through OpenData.
        /// </summary>
        public sealed class OpenModel
        {
            /// <summary>
            /// Shows the no-internet warning area when true.
            /// </summary>
            public bool ShowOfflineResults;
            public int PreviousExp;
            public int NewExp;
        }
        
        [Header("Buttons")] 
        [SerializeField] private SwitchableButton _gameExperienceButton;
        [SerializeField] private SwitchableButton _professionalExperienceButton;
        [SerializeField] private Button _continueButton;

        [Header("Bear")] 
        [SerializeField] private Image _bearIcon;
        [SerializeField] private TMP_Text _bearNameText;
        
        [SerializeField] private TMP_Text _bearLevelText;
        [SerializeField] private string _bearLevelTextPattern;
        [SerializeField] private Slider _experienceSlider;
        [SerializeField] private TMP_Text _bearExperienceText;
        
        [Header("Scroll View")]
        [SerializeField] private AlgorithmsScrollView _algorithmsScroll;
        [SerializeField] private GameExperienceScrollView _experienceScroll;
        
        [Header("ExperienceArea")] 
        [SerializeField] private GameObject _experienceAreaParent;
        [SerializeField] private GameObject _internetConnectionWarningArea;
        [SerializeField] private TMP_Text _differenceExperienceCountText;
        [SerializeField] private TMP_Text _previousExperienceCountText;
        [SerializeField] private TMP_Text _newExperienceCountText;
        
        /// <summary>
        /// Services injected by Construct; every panel method depends on them, so they must be set
        /// before Open runs.
        /// </summary>
        private IBearService _bearService;
        private IIconsProvider _iconsProvider;
        private SavesService _savesService;
        private ITranslator _translator;
        private ISoundService _soundService;
        private ExperienceCalculator _experienceCalculator;
        private IWaveStatistics _waveStatistics;
        private IGameStateMachine _gameStateMachine;

        [Inject]
        private void Construct(
            IBearService bearService,
            IIconsProvider iconsProvider,
            SavesService savesService,
            ITranslator translator,
            ISoundService soundService,
            ExperienceCalculator experienceCalculator,
            IWaveStatistics waveStatistics,
            IGameStateMachine gameStateMachine)
        {
            _gameStateMachine = gameStateMachine;
            _waveStatistics = waveStatistics;
            _experienceCalculator = experienceCalculator;
            _soundService = soundService;
            _translator = translator;
            _savesService = savesService;
            _iconsProvider = iconsProvider;
            _bearService = bearService;

            // The scroll views get the translator here rather than through their own injection.
            _experienceScroll.Construct(translator);
            _algorithmsScroll.Construct(translator);
        }

        public override void Open()
        {
            base.Open();
            _internetConnectionWarningArea.SetActive(OpenData.ShowOfflineResults);
            InitializeExpPanel();
            InitializeWaveStatistic();
            InitializePersonalStatistic();
            DisplayBearInfo(_savesService.PlayerInfo.Bear);
            
            // The default tab is game experience, which matches the bear that DisplayBearInfo just
            // drew from the save data.
            _gameExperienceButton.ShowClickedView();
            _professionalExperienceButton.ShowReleaseView();
            _experienceScroll.gameObject.SetActive(true);
            _algorithmsScroll.gameObject.SetActive(false);
        }

        /// <summary>
        /// Writes the gain in the highlight color and the before and after values as plain numbers.
        /// For example, 120 then 150 gives a green "30", while 150 then 140 gives a grey "-10". A
        /// gain of zero is also grey.
        /// </summary>
        private void InitializeExpPanel()
        {
            int difference = OpenData.NewExp - OpenData.PreviousExp;
            string differenceColor = difference > 0 ? "#00ff00" : "#afb1b3";
            _differenceExperienceCountText.text = $"<color={differenceColor}>{difference}</color>";
            _previousExperienceCountText.text = OpenData.PreviousExp.ToString();
            _newExperienceCountText.text = OpenData.NewExp.ToString();
        }

        /// <summary>
        /// Sums each player stat across all waves. TryAdd seeds a key with 0 only the first time it
        /// appears, so stat A with 2 in wave 1 and 3 in wave 2 totals 5.
        /// </summary>
        private void InitializePersonalStatistic()
        {
            var playerExperience = new Dictionary<PlayerStats, float>();

            foreach (WaveStatisticData waveData in _waveStatistics.History)
            {
                foreach (KeyValuePair<PlayerStats, float> statistic in waveData.PlayerStats)
                {
                    playerExperience.TryAdd(statistic.Key, 0);
                    playerExperience[statistic.Key] += statistic.Value;
                }
            }

            _experienceScroll.Display(playerExperience, false);
        }

        /// <summary>
        /// Groups units from every wave by UniqueName and adds up their stats, so the same unit
        /// across waves becomes one entry.
        /// </summary>
        private void InitializeWaveStatistic()
        {
            Dictionary<string, UnitStatisticByBehaviour> unitStats = new Dictionary<string, UnitStatisticByBehaviour>();

            foreach (WaveStatisticData waveData in _waveStatistics.History)
            {
                foreach (KeyValuePair<string, StatisticsUnitInfo> unitInfo in waveData.UnitInfos)
                {
                    var uniqueName = unitInfo.Value.UniqueName;
                    
                    // Only the first occurrence of a unique name sets Type and BehaviourName;
                    // later waves reuse that entry.
                    unitStats.TryAdd(uniqueName, new UnitStatisticByBehaviour()
                    {
                        Type = unitInfo.Value.Type,
                        BehaviourName = unitInfo.Value.BehaviourName,
                        Stats = new Dictionary<UnitStats, float>()
                    });

                    // Unit stats are stored under string keys that contain the unit's key. The
                    // "key." prefix is removed, so a key of "u7" turns "u7.Damage" into "Damage".
                    var exp = waveData.UnitStats
                        .Where(x => x.Key.Contains(unitInfo.Key))
                        .ToDictionary(x => x.Key.Replace(unitInfo.Key + ".", ""), x => x.Value);
                    foreach (KeyValuePair<string, float> statistic in exp)
                    {
                        // Only names that parse as a UnitStats member are counted; any other key
                        // is skipped.
                        if (Enum.TryParse(statistic.Key, out UnitStats stat))
                        {
                            unitStats[uniqueName].Stats.TryAdd(stat, 0);
                            unitStats[uniqueName].Stats[stat] += statistic.Value;
                        }
                    }
                }
            }
            
            _algorithmsScroll.Display(unitStats, false);
        }

        /// <summary>
        /// Subscribe and Unsubscribe must stay symmetrical, so every handler added here is removed
        /// below.
        /// </summary>
        public override void Subscribe()
        {
            base.Subscribe();
            
            _gameExperienceButton.Clicked += OnGameExperienceClicked;
            _professionalExperienceButton.Clicked += OnProfessionalExperienceClicked;
            _continueButton.onClick.AddListener(OnContinueClick);
        }

        public override void Unsubscribe()
        {
            base.Unsubscribe();

            _gameExperienceButton.Clicked -= OnGameExperienceClicked;
            _professionalExperienceButton.Clicked -= OnProfessionalExperienceClicked;
            _continueButton.onClick.RemoveListener(OnContinueClick);
        }

        /// <summary>
        /// Game tab: shows the experience scroll and the player's current bear from the save data.
        /// </summary>
        private void OnGameExperienceClicked()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            
            _gameExperienceButton.ShowClickedView();
            _professionalExperienceButton.ShowReleaseView();
            _experienceScroll.gameObject.SetActive(true);
            _algorithmsScroll.gameObject.SetActive(false);
            DisplayBearInfo(_savesService.PlayerInfo.Bear);
        }
        
        /// <summary>
        /// Professional tab: shows the algorithms scroll and always displays the Programmer bear,
        /// whatever bear the player has.
        /// </summary>
        private void OnProfessionalExperienceClicked()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            
            _gameExperienceButton.ShowReleaseView();
            _professionalExperienceButton.ShowClickedView();
            _experienceScroll.gameObject.SetActive(false);
            _algorithmsScroll.gameObject.SetActive(true);
            DisplayBearInfo(Gameplay.Logic.BearID.Programmer);
        }

        private void OnContinueClick()
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            
            // The window closes first, then the state machine loads the main menu scene, passing 0
            // as the second argument.
            Close();
            _gameStateMachine.Enter<LoadSceneState, string, int>(AssetName.Scene.MainMenu, 0);
        }

        /// <summary>
        /// Fills the name, icon, level and experience progress for the given bear. The level label
        /// formats the pattern with {0} as the localized "Common.Level" string and {1} as the
        /// level. The slider uses float division of current experience by the amount needed for the
        /// next level, so 30 out of 120 gives 0.25 and the text "30/120".
        /// </summary>
        private void DisplayBearInfo(Gameplay.Logic.BearID bearId)
        {
            var gender = _bearService.GetGender(bearId);
            var bearInfo = _bearService.GetInfo(bearId);
            _bearNameText.text = _translator.GetBear(bearId);
            _bearIcon.sprite = _iconsProvider.GetBear(bearId, gender);

            _bearLevelText.text = string.Format(_bearLevelTextPattern, _translator.Get("Common.Level"), bearInfo.Level);
            _experienceSlider.value = (float)bearInfo.Experience / _experienceCalculator.GetExpForNextLevel(bearId, bearInfo.Level);
            _bearExperienceText.text = $"{bearInfo.Experience}/{_experienceCalculator.GetExpForNextLevel(bearId, bearInfo.Level)}";
        }
    }
}
