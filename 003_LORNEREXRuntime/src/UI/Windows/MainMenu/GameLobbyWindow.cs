/*
 * Runs the main-menu lobby where the player picks a bear, flips its skin, reviews its abilities
 * and tools, and starts or continues a level. Zenject injects the services, and Open then builds
 * the bear toggles once, reads the save to pick the bear and to tell whether a game is unfinished,
 * fills the level buttons and redraws every panel. Subscribe and Unsubscribe wire and clear the
 * button listeners and the language event. The three Refresh methods reuse pooled cards and share
 * one divider list, with ability dividers first and tool dividers after them. A level click either
 * starts a new game, continues the save or asks for confirmation, and then enters the
 * scene-loading state.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.TutorialSystem;
using LORNEREX.Runtime.UI.Onboarding;
using LORNEREX.Runtime.UI.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BRAMENEX.AssetManagementService;
using CR.DataService;
using BRAMENEX.GameStateMachineService;
using BRAMENEX.WindowsService;
using LORNEREX.Runtime.UI.Elements;
using Zenject;
using I2.Loc;
using Object = UnityEngine.Object;

namespace LORNEREX.Runtime.UI.Windows.MainMenu
{
    public sealed partial class GameLobbyWindow : Window<int>
    {
        [SerializeField] private RectTransform _mainRect;

        [Header("Bear data")] 
        [SerializeField] private Image _leftBearIcon;
        [SerializeField] private TMP_Text _leftBearName;
        [SerializeField] private TMP_Text _leftBearJob;
        [SerializeField] private Slider _bearLevelSlider;
        [SerializeField] private TMP_Text _bearLevelNumber;
        [SerializeField] private TMP_Text _bearLevelProgress;
        
        [Header("Abilities and tools")]
        
        [SerializeField] private RectTransform _abilitiesContainer;
        [SerializeField] private AbilityCardView _abilityCardPrototype;
        
        [SerializeField] private GameObject _toolsTitle;
        [SerializeField] private RectTransform _toolsContainer;
        [SerializeField] private AbilityCardView _toolCardPrototype;

        [SerializeField] private GameObject _dividerPrototype;
        
        [Header("Central bear")]
        [SerializeField] private Image _currentBearImage;
        [SerializeField] private Button _selectLeftSkinButton;
        [SerializeField] private Button _selectRightSkinButton;
        
        [Header("Right panel")]
        [SerializeField] private GameObject _rightPanelDefault;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _startGameButton;
        [SerializeField] private Button _egeButton;
        [SerializeField] private Button _documentationButton;
        [SerializeField] private Button _quitButton;
        [SerializeField] private ButtonBearSelect _bearButtonPrototype;
        [SerializeField] private RectTransform _bearButtonContainer;
        
        [Header("Level Selection Right Panel")]
        [SerializeField] private GameObject _rightPanelLevels;
        [SerializeField] private Button _screenBlocker;
        [SerializeField] private List<LevelButton> _levelButtons = new List<LevelButton>();

        /// <summary>
        /// One toggle per bear, created once by InitializeBearsButtons and looked up by Type in
        /// RefreshBears.
        /// </summary>
        private readonly List<ButtonBearSelect> _buttonBearSelects = new List<ButtonBearSelect>();

        private IGameStateMachine _gameStateMachine;
        private ITutorialController _tutorialController;
        private SavesService _savesService;
        private IBearService _bearService;
        private IAssetProvider _assetProvider;
        private IStaticDataService _staticDataService;
        private IPanelsService _panelsService;
        private ITranslator _translator;
        private IAnalyticsController _analytics;

        /// <summary>
        /// Level number from the save; a negative value means there is no unfinished game.
        /// </summary>
        private int _lastSaveLevel;
        private bool _hasUnfinishedSave;
        /// <summary>
        /// Guards against creating the bear toggles again when the window is opened a second time.
        /// </summary>
        private bool _isButtonsInitialized;
        private Button _introButton;
        /// <summary>
        /// The bear shown in the lobby, replaced in Open by the saved bear or the profile bear.
        /// </summary>
        private BearID _bear = BearID.Beekeeper;
        /// <summary>
        /// Gender per bear, filled while the bear toggles are built, so Gender works only after the
        /// first InitializeBearsButtons.
        /// </summary>
        private readonly Dictionary<BearID, BearGender> _genders = new Dictionary<BearID, BearGender>();
        /// <summary>
        /// Card pool reused by position across refreshes; cards are added on demand and hidden
        /// rather than destroyed.
        /// </summary>
        private readonly List<AbilityCardView> _abilityCards = new List<AbilityCardView>();
        private readonly List<AbilityCardView> _toolCards = new List<AbilityCardView>();
        /// <summary>
        /// One divider pool shared by abilities and tools: ability dividers take the first indices
        /// and tool dividers follow them.
        /// </summary>
        private readonly List<GameObject> _dividers = new List<GameObject>();

        /// <summary>
        /// Static cache keyed by plate id, so each mission sprite is built at most once and is
        /// shared by every window instance.
        /// </summary>
        private static readonly Dictionary<string, Sprite> _missionPlates = new Dictionary<string, Sprite>();
        /// <summary>
        /// Index i is the plate for level button i; a button past the end of this array gets no
        /// icon.
        /// </summary>
        private static readonly string[] _levelPlateIds = { "M00", "Level_1", "Level_2", "Level_3", "Level_4", "POLYGON" };

        /// <summary>
        /// Throws KeyNotFoundException if _bear has no entry, which happens when it is not one of
        /// the service's bears.
        /// </summary>
        private BearGender Gender => _genders[_bear];

        [Inject]
        private void Construct(
            IGameStateMachine gameStateMachine,
            ITutorialController tutorialController,
            ILeaderboardController leaderboardController,
            IBackendAuthorizationController backendAuthorizationController,
            SavesService savesService,
            IBearService bearService,
            IAssetProvider assetProvider,
            IStaticDataService staticDataService,
            IDataService dataService,
            IPanelsService panelsService,
            ITranslator translator,
            IAnalyticsController analytics)
        {
            // Only these services are kept; the other injected parameters are not stored.
            _gameStateMachine = gameStateMachine;
            _tutorialController = tutorialController;
            _savesService = savesService;
            _bearService = bearService;
            _assetProvider = assetProvider;
            _staticDataService = staticDataService;
            _panelsService = panelsService;
            _translator = translator;
            _analytics = analytics;
        }

        public override void Open()
        {
            // Runs before _bear is reassigned, so on the first open each toggle is preselected
            // against the default bear; RefreshBears below selects the right one.
            InitializeBearsButtons();
            
            base.Open();
            
            _lastSaveLevel = _savesService.PlayerInfo.LastLevelNumber;
            // For example, a stored -1 gives no unfinished save, so the bear comes from the
            // profile rather than from the save.
            _hasUnfinishedSave = _lastSaveLevel >= 0;
            _bear = _hasUnfinishedSave ? _savesService.PlayerInfo.Bear : _bearService.ProfileBear;

            for (int i = 0; i < _levelButtons.Count; i++)
            {
                // UnlockedLevels is indexed by button position, so it needs at least as many
                // entries as _levelButtons.
                bool unlocked = _savesService.PlayerInfo.UnlockedLevels[i];
                _levelButtons[i].SetEnabled(unlocked);
                _levelButtons[i].SetIcon(GetMissionPlate(GetLevelPlateId(i)));
            }
            
            RefreshBears();
            RefreshAbilities();
            RefreshTools();
            
            // If the intro plays, the welcome tutorial goes to it as the callback; otherwise the
            // tutorial is shown straight away.
            if (!IntroPlayer.IsSeen && IntroPlayer.AutoShowAllowed)
            {
                IntroPlayer.Show(
                    _translator,
                    _leftBearName.font,
                    true,
                    ShowWelcomeTutorial);
            }
            else
            {
                ShowWelcomeTutorial();
            }
            
            _analytics.SendCustomEvent(AnalyticEventType.OpenBearSelectionWindow, true);
        }

        private void InitializeBearsButtons()
        {
            // The toggles survive between opens, so building them again would stack duplicate
            // buttons in the container.
            if (_isButtonsInitialized) return;
            
            
            foreach (BearID type in _bearService.AllBears)
            {
                ButtonBearSelect bearButton = Instantiate(_bearButtonPrototype.gameObject, _bearButtonContainer)
                    .GetComponent<ButtonBearSelect>();

                bearButton.Type = type;
                // Translator and IconsProvider here are the base window's members, not the
                // injected _translator field.
                bearButton.Init(Translator, IconsProvider, _bearService);
                bearButton.Select(type == _bear);
                // The lambda captures the loop's own bearButton, so each toggle reports itself to
                // OnBearClick.
                bearButton.Toggle.onValueChanged.AddListener(value => OnBearClick(bearButton, value));
                _buttonBearSelects.Add(bearButton);
                bearButton.gameObject.SetActive(true);
                // The gender is read once here, and ToggleBearSkin later flips this local copy.
                _genders[type] = _bearService.GetGender(type);
            }

            _isButtonsInitialized = true;
        }

        private static string GetLevelPlateId(int index)
        {
            // Indices outside 0..5 return null, and GetMissionPlate turns null into no sprite.
            if (index < 0 || index >= _levelPlateIds.Length) return null;
            return _levelPlateIds[index];
        }

        private static Sprite GetMissionPlate(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            if (_missionPlates.TryGetValue(id, out Sprite sprite)) return sprite;

            // A missing texture returns null and is not cached, so the same load is tried again on
            // the next open.
            Texture2D texture = Resources.Load<Texture2D>("Sprites/Missions/" + id);
            if (texture == null) return null;

            // The sprite covers the whole texture with a centred pivot, then goes into the cache
            // under its id.
            sprite = Sprite.Create(
                texture,
                new Rect(0f, 0f, texture.width, texture.height),
                new Vector2(0.5f, 0.5f));
            _missionPlates[id] = sprite;
            return sprite;
        }

        public override void Subscribe()
        {
            // Both arrow buttons call the same toggle, because GetOther switches between the two
            // genders, so the direction does not matter.
            _selectLeftSkinButton.onClick.AddListener(ToggleBearSkin);
            _selectRightSkinButton.onClick.AddListener(ToggleBearSkin);
            // The start button only swaps the right panel to the level list; the level buttons are
            // what actually start a game.
            _startGameButton.onClick.AddListener(() => OnSwitchRightPanel(true));
            // The full-screen blocker closes the level list by swapping back to the default panel.
            _screenBlocker.onClick.AddListener(() => OnSwitchRightPanel(false));
            _settingsButton.onClick.AddListener(() =>
            {
                WindowsService.Open<SettingsWindow>();
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
            });

            _egeButton.onClick.AddListener(() =>
            {
                WindowsService.Open<EGEWindow>();
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
            });
            
            _documentationButton.onClick.AddListener(() =>
            {
                WindowsService.Open<DocumentationWindow>();
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
            });

            // Makes sure the intro button exists before listeners are attached; it is cloned once
            // and then reused.
            CreateIntroButton();

            _quitButton.onClick.AddListener(() =>
            {
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
                Application.Quit();
            });

            _translator.LanguageChanged += OnLanguageChanged;

            for (int i = 0; i < _levelButtons.Count; i++)
            {
                // A copy per iteration is needed because the lambda would otherwise capture the
                // shared loop variable and read _levelButtons.Count on every click.
                int levelNumber = i;
                _levelButtons[i].Button.onClick.AddListener(() => OnLevelClick(levelNumber));
            }
        }

        /// <summary>
        /// Clones the documentation button into an intro button that replays the intro on demand,
        /// without the automatic tutorial callback.
        /// </summary>
        private void CreateIntroButton()
        {
            if (_introButton == null)
            {
                Transform docTransform = _documentationButton.transform;
                GameObject go = Instantiate(_documentationButton.gameObject, docTransform.parent);
                go.name = "IntroButton";
                _introButton = go.GetComponent<Button>();
                
                // Removing the localization components stops them from driving the clone's text or
                // sprite, so the play icon set below stays.
                foreach (Localize loc in go.GetComponentsInChildren<Localize>(true))
                {
                    Destroy(loc);
                }

                if (_introButton.targetGraphic is Image img)
                {
                    img.sprite = IntroPlayer.CreatePlayIcon();
                    _introButton.transition = Selectable.Transition.ColorTint;
                }

                // In a layout group, moving the clone to first sibling lets the layout place it;
                // otherwise it is placed by hand in world space.
                if (docTransform.parent.GetComponent<LayoutGroup>() != null)
                {
                    go.transform.SetAsFirstSibling();
                }
                else
                {
                    Vector3[] corners = new Vector3[4];
                    RectTransform rect = (RectTransform)docTransform;
                    rect.GetWorldCorners(corners);
                    // corners[0] is bottom-left and corners[2] is top-right, so this is the
                    // documentation button's world width and left edge.
                    float width = corners[2].x - corners[0].x;
                    float frameLeft = corners[0].x;

                    ((RectTransform)_egeButton.transform).GetWorldCorners(corners);
                    // Gap between the other button's right edge and the documentation button's
                    // left edge, kept between 8% and 50% of the width; for width 100 and a
                    // measured 20, the gap stays 20.
                    float gap = Mathf.Clamp(frameLeft - corners[2].x, width * 0.08f, width * 0.5f);

                    // Shifts the clone so its left edge sits one width plus one gap to the left of
                    // the other button's left edge; with that left edge at 380, doc left 500,
                    // width 100 and gap 20, the offset is -240 and the clone spans 260 to 360.
                    go.transform.position = docTransform.position + new Vector3(corners[0].x - gap - width - frameLeft, 0f, 0f);
                }
            }

            // Clearing first keeps repeated Subscribe calls from stacking click handlers on the
            // reused button.
            _introButton.onClick.RemoveAllListeners();
            _introButton.onClick.AddListener(() =>
            {
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
                IntroPlayer.Show(_translator, _leftBearName.font, false, null);
            });
        }

        /// <summary>
        /// Clears the listeners that Subscribe added, including those on the pooled bear toggles
        /// and the level buttons.
        /// </summary>
        public override void Unsubscribe()
        {
            _selectLeftSkinButton.onClick.RemoveAllListeners();
            _selectRightSkinButton.onClick.RemoveAllListeners();
            _startGameButton.onClick.RemoveAllListeners();
            _screenBlocker.onClick.RemoveAllListeners();
            _settingsButton.onClick.RemoveAllListeners();
            _egeButton.onClick.RemoveAllListeners();
            // Null only if Subscribe has not run yet, because the intro button is created there.
            if (_introButton != null) _introButton.onClick.RemoveAllListeners();
            _translator.LanguageChanged -= OnLanguageChanged;

            foreach (var button in _buttonBearSelects)
            {
                button.Toggle.onValueChanged.RemoveAllListeners();
            }

            foreach (var levelButton in _levelButtons)
            {
                levelButton.Button.onClick.RemoveAllListeners();
            }
        }

        private void RefreshBears()
        {
            // Redraws the left panel and the centre image for _bear and syncs the tutorial with
            // its gender.
            BearInfo currentBearInfo = _bearService.GetInfo(_bear);
            
            _leftBearIcon.sprite = IconsProvider.GetMiniBear(_bear, _bearService.GetGender(_bear), true); //миниатюрного медведя в левом нижнем углу
            _currentBearImage.sprite = IconsProvider.GetBear(_bear, currentBearInfo.Gender);
            _leftBearJob.text = Translator.GetBear(_bear);
            _leftBearName.text = Translator.GetBearName(_bear, currentBearInfo.Gender);
            _bearLevelNumber.text = currentBearInfo.Level.ToString();
            
            int exp = currentBearInfo.Experience;
            int expToLevelUp = _bearService.GetExpForLevelUp(_bear);
            // When the service returns 0, the current experience is used as the goal, so the text
            // reads e.g. 500/500 and the bar is full.
            expToLevelUp = expToLevelUp == 0 ? exp : expToLevelUp;
            // For example, 30 experience out of 120 gives a bar value of 0.25 and the text 30/120.
            float progress = Mathf.Clamp01(exp * 1f / expToLevelUp);
            _bearLevelProgress.text = $"{exp}/{expToLevelUp}";
            _bearLevelSlider.value = progress;
            
            // Find returns null unless _bear has a toggle, so _bear must be one of
            // _bearService.AllBears.
            _buttonBearSelects.Find(button => button.Type == _bear).Select(true);
            _tutorialController.GetBear(_bearService.GetGender(_bear), _bear);
        }

        /// <summary>
        /// Fills pooled cards with the active abilities first and then the passive ones, putting a
        /// divider after every card but the last.
        /// </summary>
        private void RefreshAbilities()
        {
            BearInfo bearInfo = _bearService.GetInfo(_bear);

            int currentItem = 0;
            // Counts every listed id, including any skipped below, and decides which card is last
            // and gets no divider.
            int totalItems = bearInfo.ActiveAbilities.Count + bearInfo.PassiveAbilities.Count;

            List<ActiveAbilityID> invalidActiveAbilities = new List<ActiveAbilityID>();

            foreach (ActiveAbilityID activeAbility in bearInfo.ActiveAbilities)
            {
                // Ids with no enum member are skipped here and removed from the bear's list after
                // the loop, because changing the list during foreach would throw.
                if (!Enum.IsDefined(typeof(ActiveAbilityID), activeAbility))
                {
                    invalidActiveAbilities.Add(activeAbility);
                    continue;
                }

                if (currentItem >= _abilityCards.Count)
                {
                    AddNewAbilityCard();
                }

                AbilityCardView card = _abilityCards[currentItem];
                ActiveAbilityStaticData staticData = _staticDataService.ActiveAbilities[activeAbility];

                // Settings are read for Level - 1, while the level cap below is asked for Level
                // and then raised by one.
                List<AbilityParameter> parameters = staticData.GetImportantSettings(bearInfo.Level - 1);
                
                int maxLevel = staticData.GetLevelCap(bearInfo.Level) + 1;

                card.Init(
                    IconsProvider.GetActiveAbilityIcon(activeAbility),
                    Translator.GetActiveAbilityName(activeAbility),
                    Translator.GetActiveAbilityDescription(activeAbility),
                    parameters,
                    _mainRect, true, maxLevel);
                
                if (currentItem < totalItems - 1)
                {
                    if (currentItem >= _dividers.Count)
                    {
                        _dividers.Add(Instantiate(_dividerPrototype, _abilitiesContainer));
                    }

                    _dividers[currentItem].transform.SetParent(_abilitiesContainer);
                    // Moves the reused divider to position currentItem + 2 among the container's
                    // children, for example 2 after the first card.
                    _dividers[currentItem].transform.SetSiblingIndex(currentItem + 2);
                    _dividers[currentItem].SetActive(true);
                }

                currentItem++;
            }

            List<PassiveAbilityID> invalidPassiveAbilities = new List<PassiveAbilityID>();

            // Uses the same card index and divider sequence as the active loop, so passive cards
            // follow the active ones without a gap.
            foreach (PassiveAbilityID passiveAbility in bearInfo.PassiveAbilities)
            {
                if (!Enum.IsDefined(typeof(PassiveAbilityID), passiveAbility))
                {
                    invalidPassiveAbilities.Add(passiveAbility);
                    continue;
                }
                
                if (currentItem >= _abilityCards.Count)
                {
                    AddNewAbilityCard();
                }

                AbilityCardView card = _abilityCards[currentItem];
                PassiveAbilityStaticData staticData = _staticDataService.PassiveAbilities[passiveAbility];

                List<AbilityParameter> parameters = staticData.GetImportantSettings(bearInfo.Level - 1);

                int maxLevel = staticData.GetLevelCap(bearInfo.Level) + 1;

                card.Init(
                    IconsProvider.GetPassiveAbilityIcon(passiveAbility), 
                    Translator.GetPassiveAbilityName(passiveAbility), 
                    Translator.GetPassiveAbilityDescription(passiveAbility), 
                    parameters,
                    _mainRect, false, maxLevel);

                if (currentItem < totalItems - 1)
                {
                    if (currentItem >= _dividers.Count)
                    {
                        _dividers.Add(Instantiate(_dividerPrototype, _abilitiesContainer));
                    }

                    _dividers[currentItem].transform.SetParent(_abilitiesContainer);
                    _dividers[currentItem].transform.SetSiblingIndex(currentItem + 2);
                    _dividers[currentItem].SetActive(true);
                }

                currentItem++;
            }

            // Dividers from currentItem - 1 on are hidden: with 3 cards, dividers 0 and 1 stay
            // visible and 2 and above go off; Max covers the case with no cards.
            for (int i = Mathf.Max(currentItem - 1, 0); i < _dividers.Count; i++)
            {
                _dividers[i].SetActive(false);
            }
            
            // Cards left over from a bear with more abilities are hidden, not destroyed, so later
            // refreshes can reuse them.
            for (; currentItem < _abilityCards.Count; currentItem++)
            {
                _abilityCards[currentItem].Hide();
            }

            // The removal changes the BearInfo returned by the service, so later refreshes no
            // longer see these ids.
            foreach (ActiveAbilityID activeAbility in invalidActiveAbilities)
            {
                bearInfo.ActiveAbilities.Remove(activeAbility);
            }
            
            foreach (PassiveAbilityID passiveAbility in invalidPassiveAbilities)
            {
                bearInfo.PassiveAbilities.Remove(passiveAbility);
            }

            // Forces the layout to recalculate this frame so the container's size matches the
            // cards just shown or hidden.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_abilitiesContainer);
        }

        private void RefreshTools()
        {
            BearInfo bearInfo = _bearService.GetInfo(_bear);

            // With no tools, the title and every tool card are hidden and the dividers are left as
            // they are.
            if (bearInfo.Tools.Count <= 0)
            {
                _toolsTitle.SetActive(false);
                
                foreach (AbilityCardView card in _toolCards)
                {
                    card.Hide();
                }
                
                return;
            }

            int currentItem = 0;
            // Ability count, used as an offset so that tool dividers come after the ability
            // dividers in the shared list.
            int totalItems = bearInfo.ActiveAbilities.Count + bearInfo.PassiveAbilities.Count;

            _toolsTitle.SetActive(true);
            
            foreach (ToolID toolId in bearInfo.Tools)
            {
                if (currentItem >= _toolCards.Count)
                {
                    AddNewToolCard();
                }

                AbilityCardView card = _toolCards[currentItem];

                // Tools have no parameter list and a fixed maximum level of 1.
                card.Init(
                    IconsProvider.GetToolIcon(toolId),
                    Translator.GetToolName(toolId), 
                    Translator.GetToolDescription(toolId),
                    null,
                    _mainRect, true, 1);

                if (currentItem < bearInfo.Tools.Count - 1)
                {
                    // For example, with 3 abilities the first tool uses divider 3, so the list
                    // grows until that index exists.
                    while (currentItem + totalItems >= _dividers.Count)
                    {
                        _dividers.Add(Instantiate(_dividerPrototype, _abilitiesContainer));
                    }

                    _dividers[currentItem + totalItems].transform.SetParent(_abilitiesContainer);
                    _dividers[currentItem + totalItems].transform.SetSiblingIndex(currentItem + 2);
                    _dividers[currentItem + totalItems].SetActive(true);
                }

                currentItem++;
            }

            // Hides dividers from the last tool's slot on: with 3 abilities and 2 tools, index 3
            // stays visible and 4 and above go off.
            for (int i = currentItem + totalItems - 1; i < _dividers.Count; i++)
            {
                _dividers[i].SetActive(false);
            }
            
            for (; currentItem < _toolCards.Count; currentItem++)
            {
                _toolCards[currentItem].Hide();
            }
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(_toolsContainer);
        }

        private void ToggleBearSkin()
        {
            // Flips the locally cached gender; the service is then told about the new gender for
            // this bear.
            _genders[_bear] = Gender.GetOther();
            // ChangeGender takes only the gender, so the bear is selected on the service just
            // before it.
            _bearService.SelectBear(_bear);
            _bearService.ChangeGender(Gender);
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            RefreshBears();
        }
        
        /// <summary>
        /// Adds one card to the ability pool, keeping the prototype's scale, so RefreshAbilities
        /// can index it right away.
        /// </summary>
        private void AddNewAbilityCard()
        {
            GameObject card = _assetProvider.Instantiate(
                _abilityCardPrototype.gameObject, _abilitiesContainer, _abilityCardPrototype.transform.localScale);
            
            _abilityCards.Add(card.GetComponent<AbilityCardView>());
        }
        
        private void AddNewToolCard()
        {
            GameObject card = _assetProvider.Instantiate(
                _toolCardPrototype.gameObject, _toolsContainer, _toolCardPrototype.transform.localScale);
            
            _toolCards.Add(card.GetComponent<AbilityCardView>());
        }

        /// <summary>
        /// Clears the save, records the chosen bear, sends the bear and level analytics events,
        /// then loads the level's scene.
        /// </summary>
        private void StartNewGame(int level)
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            _savesService.Reset();
            _savesService.IsNewGame = true;
            _savesService.PlayerInfo.Bear = _bear;
            _tutorialController.GetBear(_bearService.GetGender(_bear), _bear);

            CustomAnalyticsParameters bearSelection = new CustomAnalyticsParameters();
            bearSelection.AddParameter("SelectedBear",  _bear.ToString());
            
            _analytics.SendCustomEvent(AnalyticEventType.BearSelection, bearSelection, true);
            
            // level is used as an index into LevelsInfo, so it must be a valid level index.
            string nextSceneName = _staticDataService.LevelsInfo[level].MainSceneName;
            
            CustomAnalyticsParameters startLevel = new CustomAnalyticsParameters();
            startLevel.AddParameter("Level",  level);
            
            _analytics.SendCustomEvent(AnalyticEventType.StartLevel, startLevel, true);
            
            _gameStateMachine.Enter<LoadSceneState, string, int>(nextSceneName, level);
        }

        /// <summary>
        /// Decides between a new game, continuing the save or asking to overwrite it, based on the
        /// save's bear and level.
        /// </summary>
        private void OnLevelClick(int level)
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            
            if (!_hasUnfinishedSave)
            {
                StartNewGame(level);
                return;
            }

            // Same bear and same level as the save: the game continues with IsNewGame false and
            // the save is not reset.
            if (_bear == _savesService.PlayerInfo.Bear && _lastSaveLevel == level)
            {
                _savesService.IsNewGame = false;
                string nextSceneName = _staticDataService.LevelsInfo[_lastSaveLevel].MainSceneName;
                _gameStateMachine.Enter<LoadSceneState, string, int>(nextSceneName, _lastSaveLevel);
                return;
            }

            // A different level would discard the save, so the player confirms before StartNewGame
            // resets it.
            if (_lastSaveLevel != level)
            {
                var model = new PanelYesNoPopUp.OpenModel
                {
                    Title = Translator.Get("YesNoPopUpPanel.ResetSave"),
                    IsBold = false,
                    OnYesClick = () => StartNewGame(level),
                };
                
                PanelsService.Show<PanelYesNoPopUp, PanelYesNoPopUp.OpenModel>(model);

                return;
            }
            
            // Same level but a different bear: the popup text puts both bear names into its
            // placeholders before the player confirms.
            var model2 = new PanelYesNoPopUp.OpenModel
            {
                Title = Translator.Get("YesNoPopUpPanel.ChangedBear")
                    .Replace("{save_bear}", Translator.GetBear(_savesService.PlayerInfo.Bear))
                    .Replace("{new_bear}", Translator.GetBear(_bear)),
                IsBold = false,
                OnYesClick = () => StartNewGame(level),
            };
                
            PanelsService.Show<PanelYesNoPopUp, PanelYesNoPopUp.OpenModel>(model2);
        }

        /// <summary>
        /// Toggles in a group also fire false for the one being turned off, so only the newly
        /// selected one is acted on.
        /// </summary>
        private void OnBearClick(ButtonBearSelect button, bool value)
        {
            if (!value)
            {
                return;
            }
            
            // Choosing the bear that is already shown changes nothing, so nothing is redrawn.
            if (_bear == button.Type)
            {
                return;
            }
            
            _bear = button.Type;
            _bearService.SelectBear(_bear);
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            
            RefreshBears();
            RefreshAbilities();
            RefreshTools();
        }

        /// <summary>
        /// Exactly one of the two right panels is active at any time.
        /// </summary>
        private void OnSwitchRightPanel(bool levels)
        {
            _rightPanelLevels.SetActive(levels);
            _rightPanelDefault.SetActive(!levels);
        }

        /// <summary>
        /// Only text changes with the language, so the icons are not touched and the card lists are
        /// rebuilt to pick up the new strings.
        /// </summary>
        private void OnLanguageChanged()
        {
            BearGender gender = _bearService.GetGender(_bear);
            
            _leftBearJob.text = Translator.GetBear(_bear);
            _leftBearName.text = Translator.GetBearName(_bear, gender);
            RefreshAbilities();
            RefreshTools();
        }
    }
}
