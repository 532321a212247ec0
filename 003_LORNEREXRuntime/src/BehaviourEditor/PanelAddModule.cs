/*
 * A three-tab picker that builds one command. The tabs choose an event (module, then event), a
 * command (module, then command) and, when the command takes one, a parameter. Open resets the
 * choices, fills them from OpenData.InitialModel if one is given, and starts on the event tab, or
 * on the command tab under SkipEvent. Each selection callback stores the choice, clears choices
 * that depend on it, moves to the next tab and rechecks whether saving is allowed. Save turns the
 * choices into a CommandModel, passes it to OpenData.OnModuleSelected, counts it in statistics and
 * closes.
 */
using System;
using System.Linq;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.Panels;
using BRAMENEX.IconsService;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class PanelAddModule : Panel<PanelAddModule.OpenModel>
    {
        private const string Separator = ".";
        /// <summary>
        /// Used as the popup's starting text and as the stored value when a confirmed parameter is
        /// empty.
        /// </summary>
        private const string DefaultInputValue = "0";
        /// <summary>
        /// Event module given to Enter and Exit commands. For this module, InitEventState looks up
        /// no module icon.
        /// </summary>
        private const string GeneralModule = "General";

        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private GameObject _saveButtonHolder;

        [SerializeField]
        private Button _saveButton;

        [SerializeField]
        private IconsBlockView _eventIcons;

        [SerializeField]
        private IconsBlockView _commandIcons;

        [SerializeField]
        private TMP_Text _eventNamePreview;

        [SerializeField]
        private TMP_Text _commandPreview;

        /// <summary>
        /// Shared by every tab: each tab reinitialises these two selectors with its own list,
        /// current choice and callback.
        /// </summary>
        [SerializeField]
        private ModuleSelectionState _moduleSelection;

        [SerializeField]
        private ModuleSelectionState _variantSelection;

        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private RectTransform _verticalLayout;

        [Header("States")]
        [SerializeField]
        private ThreeStateButton _eventState;

        [SerializeField]
        private ThreeStateButton _commandState;

        [SerializeField]
        private ThreeStateButton _paramState;

        [Inject]
        private readonly IActionVariantsProvider _variantsProvider;

        [Inject]
        private readonly IStatistics _statistics;

        [Inject]
        private readonly IIconsBlocksBuilder _iconsBlocksBuilder;

        [Inject]
        private readonly IIconsProvider _iconsProvider;

        [Inject]
        private readonly BehaviourEditorSettings _settings;

        /// <summary>
        /// Current choices. An empty string means nothing is chosen, which the tab guards and the
        /// save check test with IsNullOrEmpty.
        /// </summary>
        private string _eventModule;
        private string _eventName;

        private string _commandModule;
        private string _commandName;

        private EParameterType _paramType;
        private string _paramValue;

        public override void Subscribe()
        {
            _eventState.Button.onClick.AddListener(OnEventTabClick);
            _commandState.Button.onClick.AddListener(OnCommandTabClick);
            _paramState.Button.onClick.AddListener(OnParamTabClick);
            _saveButton.onClick.AddListener(OnSaveClick);
            _closeButton.onClick.AddListener(OnCloseClick);
        }

        /// <summary>
        /// RemoveAllListeners also removes any listeners added to these buttons elsewhere.
        /// </summary>
        public override void Unsubscribe()
        {
            _eventState.Button.onClick.RemoveAllListeners();
            _commandState.Button.onClick.RemoveAllListeners();
            _paramState.Button.onClick.RemoveAllListeners();
            _saveButton.onClick.RemoveAllListeners();
            _closeButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// LoadValues must fill the fields before a tab is built from them. The save button is
        /// hidden on open even for an existing model. It reappears after a selection passes
        /// UpdateSaveButtonAvailable, or when a command without a parameter is picked.
        /// </summary>
        public override void Open()
        {
            base.Open();

            LoadValues();

            if (OpenData is { SkipEvent: true })
                InitCommandState();
            else
                InitEventState();

            _saveButtonHolder.SetActive(false);
            // Scrolls to the top and rebuilds the layout immediately, so the newly built lists are
            // laid out in this frame.
            _scrollRect.verticalNormalizedPosition = 1f;
            LayoutRebuilder.ForceRebuildLayoutImmediate(_verticalLayout);
        }

        /// <summary>
        /// Clears every choice first so nothing carries over from a previous opening. If an initial
        /// model exists, it splits the model's event name into module and event, and reads the
        /// command, its parameter type and the parameter value from the model's data.
        /// </summary>
        private void LoadValues()
        {
            _eventModule = string.Empty;
            _eventName = string.Empty;
            _commandModule = string.Empty;
            _commandName = string.Empty;
            _paramType = EParameterType.None;
            _paramValue = string.Empty;

            if (OpenData?.InitialModel == null)
                return;

            var model = OpenData.InitialModel;
            var commandData = model.Data;
            (_eventModule, _eventName) = NameHelper.Split(model.EventName);

            // Enter and Exit commands are grouped under the General module, whatever module the
            // split returned.
            var type = model.Type;
            if (type == ECommandType.Enter || type == ECommandType.Exit)
                _eventModule = GeneralModule;

            _commandModule = commandData.Module;
            _commandName = commandData.Command;
            _paramType = _variantsProvider.GetParameterType(_commandModule, _commandName);
            _paramValue = commandData.Parameters;
        }

        private void RefreshPreview()
        {
            _eventNamePreview.text = Translator.GetEventPseudoCode(_eventModule, _eventName);

            _commandPreview.text = Translator.GetCommandPseudoCode(_commandModule, _commandName, _paramType, _paramValue);

            _iconsBlocksBuilder.InitializeEvent(_eventModule, _eventName, _eventIcons);
            _iconsBlocksBuilder.InitializeCommand(_commandModule, _commandName, _paramValue, _commandIcons);
        }

        private void OnEventTabClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            InitEventState();
        }

        private void OnCommandTabClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            InitCommandState();
        }

        private void OnParamTabClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            InitParamState();
        }

        /// <summary>
        /// Puts every tab into its resting look before one is marked active. The event tab is
        /// disabled under SkipEvent, and the parameter tab is disabled while the command has no
        /// parameter type.
        /// </summary>
        private void ResetStates()
        {
            if (OpenData?.SkipEvent == true)
                _eventState.SetDisabled();
            else
                _eventState.SetDefault();
            _commandState.SetDefault();

            if (_paramType == EParameterType.None)
                _paramState.SetDisabled();
            else
                _paramState.SetDefault();
        }

        private void InitEventState()
        {
            ResetStates();
            _eventState.SetActiveState();

            var spawnerIcon = _eventModule == GeneralModule
                ? null
                : _iconsProvider.GetModuleIcon(_eventModule);

            // With "General", the Entry and Exit events this panel handles as GeneralModule.
            var modules = _variantsProvider.GetEventsModules(true)
                .Select(tuple => (tuple.name, Translator.GetModuleTranslation(tuple.name), tuple.icon));
            _moduleSelection.Init(Translator.Get("PanelAddModule.ChooseModule"), modules, _eventModule,
                Translator.GetModuleTranslation(_eventModule), spawnerIcon, OnEventModuleSelected);

            // The event list is looked up for the current _eventModule, so a module change needs
            // this tab to be rebuilt, as OnEventModuleSelected does.
            var variants = _variantsProvider.GetEventsForModule(_eventModule)
                .Select(tuple => (tuple.name, Translator.GetEventTranslation(_eventModule, tuple.name), tuple.icon));
            _variantSelection.Init(Translator.Get("PanelAddModule.ChooseEvent"), variants, _eventName,
                Translator.GetEventTranslation(_eventModule, _eventName), _iconsProvider.GetModuleIcon(_eventModule, _eventName),
                OnEventSelected);

            RefreshPreview();
        }

        /// <summary>
        /// Choosing a different module clears the event name, since that name belonged to the old
        /// module. Choosing the same module keeps it. The tab is then rebuilt.
        /// </summary>
        private void OnEventModuleSelected()
        {
            var previousModuleName = _eventModule;
            var currentModuleName = _moduleSelection.CurrentVariant;
            if (previousModuleName != currentModuleName)
                _eventName = string.Empty;

            _eventModule = currentModuleName;

            InitEventState();
            UpdateSaveButtonAvailable();
        }

        /// <summary>
        /// Choosing an event completes the first tab, so the panel moves straight on to the command
        /// tab.
        /// </summary>
        private void OnEventSelected()
        {
            _eventName = _variantSelection.CurrentVariant;

            InitCommandState();
            UpdateSaveButtonAvailable();
        }

        private void InitCommandState()
        {
            // Stays on the current tab when no event is chosen and OpenData has SkipEvent false.
            // With a null OpenData, the comparison with false is false, so the tab opens.
            if (_eventName.IsNullOrEmpty() && OpenData?.SkipEvent == false)
                return;

            ResetStates();
            _commandState.SetActiveState();

            var modules = _variantsProvider.GetCommandsModules()
                .Select(tuple => (tuple.name, Translator.GetModuleTranslation(tuple.name), tuple.icon));
            _moduleSelection.Init(Translator.Get("PanelAddModule.ChooseModule"), modules, _commandModule,
                Translator.GetModuleTranslation(_commandModule), _iconsProvider.GetModuleIcon(_commandModule),
                OnCommandModuleSelected);

            var variants = _variantsProvider.GetCommandsInModule(_commandModule)
                .Select(tuple => (tuple.name, Translator.GetCommandTranslation(_commandModule, tuple.name), tuple.icon));
            _variantSelection.Init(Translator.Get("PanelAddModule.ChooseCommand"), variants, _commandName,
                Translator.GetCommandTranslation(_commandModule, _commandName),
                _iconsProvider.GetModuleIcon(_commandModule, _commandName), OnCommandSelected);

            RefreshPreview();
        }

        /// <summary>
        /// A different command module makes the command and its parameter invalid, so all three are
        /// cleared before the tab is rebuilt.
        /// </summary>
        private void OnCommandModuleSelected()
        {
            var previousModuleName = _commandModule;
            var currentModuleName = _moduleSelection.CurrentVariant;
            if (previousModuleName != currentModuleName)
            {
                _commandName = string.Empty;
                _paramType = EParameterType.None;
                _paramValue = string.Empty;
            }

            _commandModule = currentModuleName;

            InitCommandState();
            UpdateSaveButtonAvailable();
        }

        /// <summary>
        /// Picking another command clears the parameter, because its type and values depend on the
        /// command. Picking the same command again keeps them.
        /// </summary>
        private void OnCommandSelected()
        {
            var currentCommandName = _variantSelection.CurrentVariant;
            if (currentCommandName != _commandName)
            {
                _paramValue = string.Empty;
                _paramType = EParameterType.None;
            }

            _commandName = currentCommandName;

            InitParamState();
            UpdateSaveButtonAvailable();
        }

        private void InitParamState()
        {
            // && binds tighter than ||. The tab stays closed when no event is chosen under
            // SkipEvent false, or when no command is chosen.
            if (_eventName.IsNullOrEmpty() && OpenData?.SkipEvent == false || _commandName.IsNullOrEmpty())
                return;

            // The type is read again here, replacing the None that OnCommandSelected may have set.
            // For a command with no parameter, the tab is disabled and saving is offered at once.
            _paramType = _variantsProvider.GetParameterType(_commandModule, _commandName);
            if (_paramType == EParameterType.None)
            {
                _paramState.SetDisabled();
                _saveButtonHolder.SetActive(true);
                RefreshPreview();
                return;
            }

            ResetStates();
            _paramState.SetActiveState();
            // The module selector does not apply to parameters, so it is shown as unavailable
            // while _variantSelection lists the values.
            _moduleSelection.SetUnavailableState();

            // For user-input types, each value's name is used as its label. Other types show a
            // translated label.
            var parameterVariants = _paramType.IsUserInputParameter()
                ? _variantsProvider.GetParameterVariants(_commandModule, _commandName)
                    .Select(tuple => (tuple.name, tuple.name, tuple.icon))
                : _variantsProvider.GetParameterVariants(_commandModule, _commandName)
                    .Select(tuple => (tuple.name, Translator.GetParameterTranslation(tuple.name), tuple.icon));
            _variantSelection.Init(Translator.Get("PanelAddModule.ChooseParam"), parameterVariants, _paramValue,
                Translator.GetParameterTranslation(_paramValue), null, OnParamSelected);

            RefreshPreview();
        }

        private void OnParamSelected()
        {
            // Choosing the entry whose value equals the translated input prompt opens a text popup
            // instead of taking the value. The popup's content type follows the parameter type:
            // Int gives whole numbers, Float gives decimals, and anything else gives alphabet.
            if (_variantSelection.CurrentVariant == Translator.Get("PanelAddModule.InputParam"))
            {
                var inputType = PanelInputPopUp.InputType.Alphabet;
                if (_paramType == EParameterType.Int)
                    inputType = PanelInputPopUp.InputType.WholeNumbers;
                else if (_paramType == EParameterType.Float)
                    inputType = PanelInputPopUp.InputType.FloatNumbers;

                PanelsService.Show<PanelInputPopUp, PanelInputPopUp.OpenModel>(new PanelInputPopUp.OpenModel
                {
                    Title = Translator.Get("InputPopUp.ParameterValue"),
                    InputValue = DefaultInputValue,
                    MaxLength = _settings.ParamMaxLength,
                    ContentType = inputType,
                    OnConfirm = OnParamConfirmed
                });

                // The popup reports back through OnParamConfirmed, so nothing more happens here.
                return;
            }

            OnParamConfirmed(_variantSelection.CurrentVariant);
            RefreshPreview();
        }

        /// <summary>
        /// Shows the value in the selector, raw for user-input types and translated otherwise, then
        /// stores it. An empty result is stored as the default "0".
        /// </summary>
        private void OnParamConfirmed(string result)
        {
            if (_paramType.IsUserInputParameter())
                _variantSelection.SetCurrentVariant(result, result);
            else
                _variantSelection.SetCurrentVariant(result, Translator.GetParameterTranslation(result));

            _paramValue = result.IsNullOrEmpty()
                ? DefaultInputValue
                : result;

            UpdateSaveButtonAvailable();
            RefreshPreview();
        }

        /// <summary>
        /// Saving needs an event unless SkipEvent is true, a command module and name, and a
        /// parameter value whenever the command has a parameter type. Unlike the tab guards, this
        /// check treats a null OpenData as not skipping.
        /// </summary>
        private void UpdateSaveButtonAvailable()
        {
            var isAvailable = !(_eventName.IsNullOrEmpty() && OpenData?.SkipEvent != true)
                              && !_commandModule.IsNullOrEmpty()
                              && !_commandName.IsNullOrEmpty()
                              && (_paramType == EParameterType.None || (_paramType != EParameterType.None
                                  && !_paramValue.IsNullOrEmpty()));
            _saveButtonHolder.SetActive(isAvailable);
        }

        private void OnSaveClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);

            string eventName;
            // Entry and Exit are saved as bare names. Any other event is prefixed with its module,
            // so module "Timer" and event "Tick" give "Timer.Tick".
            switch (_eventName)
            {
                case "Entry":
                case "Exit":
                    eventName = _eventName;
                    break;
                default:
                    eventName = $"{_eventModule}{Separator}{_eventName}";
                    break;
            }

            // With a null OpenData the built model goes nowhere, but the statistic is still
            // counted and the panel still closes.
            var commandModel = CommandModel.FromAnyEvent(new ParseHelper.CommandData(_commandModule, _commandName, _paramValue), eventName);
            OpenData?.OnModuleSelected?.Invoke(commandModel);
            _statistics.IncrementSession("editor.commands_created");

            Close();
        }

        private void OnCloseClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClose);
            Close();
        }

        /// <summary>
        /// SkipEvent starts the panel on the command tab with the event tab disabled. InitialModel
        /// preloads the choices. OnModuleSelected receives the saved model.
        /// </summary>
        public sealed class OpenModel
        {
            public bool SkipEvent;
            [CanBeNull]
            public CommandModel InitialModel;
            [CanBeNull]
            public Action<CommandModel> OnModuleSelected;
        }
    }
}
