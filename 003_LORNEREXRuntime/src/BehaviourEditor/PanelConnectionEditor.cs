/*
 * Panel that edits the currently selected connection model: its trigger event (module and event
 * name), an optional "left operation right" condition and its list of commands. Open fills the
 * dropdowns from the variants provider, loads the selected model into them and shows one pooled
 * command view per command. Dropdowns show translated text, while parallel option lists hold the
 * raw names written back to the model, so a raw list and its displayed list must stay
 * index-aligned. Commands are added, edited and removed directly on the model's list as soon as
 * each dialog returns, while event and condition are written only by Apply.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.Panels;
using BRAMENEX.LogService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class PanelConnectionEditor : Panel
    {
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private Button _applyButton;

        [SerializeField]
        private Button _deleteButton;

        [Header("Events")]
        [SerializeField]
        private TMP_Dropdown _eventModuleName;

        [SerializeField]
        private TMP_Dropdown _eventName;

        [Header("Commands")]
        [SerializeField]
        private Button _addCommandButton;

        [SerializeField]
        private Button _editCommandButton;

        [SerializeField]
        private Button _removeCommandButton;

        [SerializeField]
        private Transform _commandsParent;

        [SerializeField]
        private GameObject _emptyCommandsPlaceholder;

        [Header("Condition")]
        [SerializeField]
        private Toggle _conditionToggle;

        [SerializeField]
        private CanvasGroup _conditionCanvasGroup;

        [SerializeField]
        private ParameterValueSelector _leftOperand;

        [SerializeField]
        private TMP_Dropdown _operation;

        [SerializeField]
        private ParameterValueSelector _rightOperand;

        [Header("Settings")]
        [SerializeField]
        private float _conditionAlpha;

        [SerializeField]
        private Vector2 _iconsBlockScale;

        /// <summary>
        /// Raw, untranslated names; displayed dropdown options are translated copies built in the
        /// same order, so one index selects both.
        /// </summary>
        private List<TMP_Dropdown.OptionData> _variablesModules = new List<TMP_Dropdown.OptionData>();
        private List<TMP_Dropdown.OptionData> _operationOptions = new List<TMP_Dropdown.OptionData>();
        private List<TMP_Dropdown.OptionData> _moduleOptions = new List<TMP_Dropdown.OptionData>();
        private List<TMP_Dropdown.OptionData> _eventOptions = new List<TMP_Dropdown.OptionData>();
        /// <summary>
        /// Pool of command views that persists between openings; view i shows command i, and
        /// surplus views are hidden.
        /// </summary>
        private readonly List<IconsBlockView> _commandViews = new List<IconsBlockView>();

        private IEditorConnectionsController _connectionsController;
        private IActionVariantsProvider _variantsProvider;
        private IIconsBlocksBuilder _iconsBlocksBuilder;
        private IConnectionScreenBuilder _connectionScreenBuilder;
        private ISchemeChangedProvider _schemeChangedProvider;
        /// <summary>
        /// The selected command view and its data are set together by SelectCommand; edit and
        /// remove check both.
        /// </summary>
        private IconsBlockView _selectedView;
        private ParseHelper.CommandData _selectedData;

        [Inject]
        public void Construct(
            IActionVariantsProvider variantsProvider,
            IEditorConnectionsController connectionsController,
            IIconsBlocksBuilder iconsBlocksBuilder,
            IConnectionScreenBuilder connectionScreenBuilder,
            ISchemeChangedProvider schemeChangedProvider
        )
        {
            _connectionsController = connectionsController;
            _variantsProvider = variantsProvider;
            _iconsBlocksBuilder = iconsBlocksBuilder;
            _connectionScreenBuilder = connectionScreenBuilder;
            _schemeChangedProvider = schemeChangedProvider;
        }

        public override void Subscribe()
        {
            _closeButton.onClick.AddListener(OnCloseClick);
            _applyButton.onClick.AddListener(OnApplyClick);
            _deleteButton.onClick.AddListener(DeleteConnection);

            _addCommandButton.onClick.AddListener(OnAddCommandClick);
            _editCommandButton.onClick.AddListener(OnEditCommandClick);
            _removeCommandButton.onClick.AddListener(OnDeleteCommandClick);

            _conditionToggle.onValueChanged.AddListener(OnConditionToggleValueChanged);
        }

        public override void Unsubscribe()
        {
            _closeButton.onClick.RemoveAllListeners();
            _applyButton.onClick.RemoveAllListeners();
            _deleteButton.onClick.RemoveAllListeners();

            _addCommandButton.onClick.RemoveAllListeners();
            _editCommandButton.onClick.RemoveAllListeners();
            _removeCommandButton.onClick.RemoveAllListeners();

            _conditionToggle.onValueChanged.RemoveAllListeners();
        }

        public override void Open()
        {
            base.Open();

            // These handlers are removed again in Hide, so each opening adds them once.
            _leftOperand.ModuleChanged += OnOperandModuleChanged;
            _rightOperand.ModuleChanged += OnOperandModuleChanged;

            PrepareVariants();
            LoadValuesFromSelectedModel();

            ConnectionModel model = _connectionsController.SelectedCondition;
            int i = 0;
            // i is declared outside the loop so the second loop continues where the first stopped
            // and hides leftover pooled views.
            for (; i < model.Commands.Count; i++)
            {
                ShowCommandView(i, model.Commands[i]);
            }

            for (; i < _commandViews.Count; i++)
            {
                _commandViews[i].Hide();
            }

            _editCommandButton.interactable = false;
            _removeCommandButton.interactable = false;
            _emptyCommandsPlaceholder.SetActive(model.Commands.Count == 0);
        }

        public override void Hide()
        {
            base.Hide();

            foreach (var blockView in _commandViews)
            {
                blockView.Unsubscribe();
            }

            _leftOperand.Unsubscribe();
            _rightOperand.Unsubscribe();

            _leftOperand.ModuleChanged -= OnOperandModuleChanged;
            _rightOperand.ModuleChanged -= OnOperandModuleChanged;
        }

        private void Update()
        {
        }

        //--------------------//
        //        VIEW        //
        //--------------------//

        private void PrepareVariants()
        {
            // Populate variables dropdowns.
            FillOptionsList(ref _variablesModules, _variantsProvider.GetVariablesModules());
            // Populate operations dropdown.
            FillOptionsList(ref _operationOptions, _variantsProvider.GetOperations());
            // The operation dropdown uses the raw list itself, so its option texts match the
            // stored condition's operation text.
            _operation.options = _operationOptions;

            // Populate event options dropdown.
            FillOptionsList(ref _moduleOptions, _variantsProvider.GetEventsModules(false));
            var data = new List<TMP_Dropdown.OptionData>(_moduleOptions.Count);
            for (int i = 0; i < _moduleOptions.Count; i++)
            {
                data.Add(new TMP_Dropdown.OptionData(Translator.GetModuleTranslation(_moduleOptions[i].text), _moduleOptions[i].image));
            }
            _eventModuleName.options = data;


            // Clearing before adding keeps a single listener however many times the panel opens.
            _eventModuleName.onValueChanged.RemoveAllListeners();
            _eventModuleName.onValueChanged.AddListener(_ => UpdateEventNamesVariants());
            _eventModuleName.value = 0;
        }

        private void UpdateEventNamesVariants()
        {
            // The raw module name at the selected index drives the lookup; the translated text
            // shown in the dropdown is not used.
            FillOptionsList(ref _eventOptions, _variantsProvider.GetEventsForModule(_moduleOptions[_eventModuleName.value].text));
            var data = new List<TMP_Dropdown.OptionData>(_eventOptions.Count);
            for (int i = 0; i < _eventOptions.Count; i++)
            {
                data.Add(new TMP_Dropdown.OptionData(Translator.GetEventTranslation(_moduleOptions[_eventModuleName.value].text, _eventOptions[i].text), _eventOptions[i].image));
            }
            _eventName.options = data;
            // Changing module resets the event choice to the first event of that module.
            _eventName.value = 0;
        }

        private void FillOptionsList(ref List<TMP_Dropdown.OptionData> options,
            IEnumerable<(string text, Sprite image)> variants)
        {
            // The passed list is cleared and refilled in place, so any dropdown that uses this
            // list as its options sees the new entries.
            options.Clear();

            foreach ((string text, Sprite image) in variants)
            {
                options.Add(new TMP_Dropdown.OptionData(text, image));
            }
        }

        private void OnCloseClick()
        {
            // The model is left unchanged on close; only its icons are refreshed.
            SoundService.PlayShotSound(SoundsID.UIButtonClose);
            ConnectionModel currentCondition = _connectionsController.SelectedCondition;
            _connectionScreenBuilder.RefreshIcons(currentCondition);
            Close();
        }

        private void OnApplyClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);

            ConnectionModel currentCondition = _connectionsController.SelectedCondition;

            if (currentCondition == null)
            {
                LogService.Log<PanelConnectionEditor>("Can't apply new connection values. Selected condition is missing. Closing.", LogLevel.Error);
                Close();
                return;
            }

            currentCondition.Condition = GetCondition();
            // Example: raw module "Navigation" and raw event "MoveCompleted" give
            // "Navigation.MoveCompleted", the same form NameHelper.Split takes apart on load.
            currentCondition.EventName = _moduleOptions[_eventModuleName.value].text + "." + _eventOptions[_eventName.value].text;

            _schemeChangedProvider.SetChangedFlag();

            _connectionScreenBuilder.RefreshIcons(currentCondition);
            _connectionScreenBuilder.RequestPushApart(currentCondition);

            // The controller then raises OnConnectionChanged for the selected model.
            _connectionsController.OnConnectionDataChanged();

            Close();
        }

        private string GetCondition()
        {
            // A number operand is used as entered; otherwise the raw module name and the variable
            // name at ValueIndex within that module are joined with a dot.
            string leftOperand = _leftOperand.IsNumberParameter
                ? _leftOperand.Value
                : _variablesModules[_leftOperand.ModuleIndex].text + "." + _variantsProvider.GetVariablesInModule(_variablesModules[_leftOperand.ModuleIndex].text).ElementAt(_leftOperand.ValueIndex).name;

            string rightOperand = _rightOperand.IsNumberParameter
                ? _rightOperand.Value
                : _variablesModules[_rightOperand.ModuleIndex].text + "." + _variantsProvider.GetVariablesInModule(_variablesModules[_rightOperand.ModuleIndex].text).ElementAt(_rightOperand.ValueIndex).name;

            // The three parts are joined by single spaces because loading splits on spaces and
            // treats only exactly three parts as a condition; a disabled toggle or an empty
            // operand yields an empty condition.
            return
                _conditionToggle.isOn && !leftOperand.IsNullOrEmpty() && !rightOperand.IsNullOrEmpty()
                    ? $"{leftOperand} {_operation.GetCurrentValue()} {rightOperand}"
                    : string.Empty;
        }

        private void LoadValuesFromSelectedModel()
        {
            ConnectionModel selectedCondition = _connectionsController.SelectedCondition;
            if (selectedCondition == null)
            {
                LogService.Log<PanelConnectionEditor>("Can't load values from selected connection. No connection selected. Closing.", LogLevel.Error);
                Hide();
                return;
            }

            (string module, string action) = NameHelper.Split(selectedCondition.EventName);

            // The dropdown is matched by translated text, then event names are rebuilt for that
            // module before the event is matched.
            _eventModuleName.SetVariant(Translator.GetModuleTranslation(module));
            UpdateEventNamesVariants();
            _eventName.SetVariant(Translator.GetEventTranslation(module, action));

            // An empty condition splits into one part, so hasCondition is false and defaults are
            // shown.
            string[] parsedCondition = selectedCondition.Condition.Split(' ');
            bool hasCondition = parsedCondition.Length == 3;
            // Set without notification so loading does not play the toggle sound.
            _conditionToggle.SetIsOnWithoutNotify(hasCondition);
            UpdateConditionGroup(hasCondition);

            // Operand selectors receive translated module names in the same order as
            // _variablesModules, so their ModuleIndex indexes the raw list in GetCondition.
            var variablesModules = new List<TMP_Dropdown.OptionData>(_variablesModules.Count);
            for (int i = 0; i < _variablesModules.Count; i++)
            {
                variablesModules.Add(new TMP_Dropdown.OptionData(Translator.GetModuleTranslation(_variablesModules[i].text), _variablesModules[i].image));
            }
            if (!hasCondition)
            {
                // Default condition shown for a model without one: the translated Timer.Value
                // variable, the first operation and the number 0.
                string action4Time = NameHelper.GetVariantPart("Timer.Value");
                _leftOperand.Init(Translator.GetModuleTranslation("Timer") + "." + Translator.GetVariableTranslation(NameHelper.GetModulePart("Timer.Value"), action4Time), variablesModules);
                _operation.value = 0;
                _rightOperand.Init("0", variablesModules);
            }
            else
            {
                string leftToken = ParseOperand(parsedCondition[0]);
                string operation = parsedCondition[1];
                string rightToken = ParseOperand(parsedCondition[2]);

                _leftOperand.Init(leftToken, variablesModules);
                // The stored operation text is looked up in the raw operation options to find the
                // dropdown index.
                _operation.value = _operationOptions.FindIndex(option => option.text == operation);
                _rightOperand.Init(rightToken, variablesModules);
            }
        }

        private string ParseOperand(string token)
        {
            // Tokens without a dot are numbers and are passed through unchanged, e.g. "5" stays
            // "5".
            if (!token.Contains("."))
            {
                return token;
            }

            (string module, string name) = NameHelper.Split(token);
            // Example: "Timer.Value" becomes the translated module name, a dot and the translated
            // variable name.
            return Translator.GetModuleTranslation(module) + "." + Translator.GetVariableTranslation(module, name);
        }

        private void OnOperandModuleChanged(ParameterValueSelector operand, int value)
        {
            string module = _variablesModules[value].text;
            IEnumerable<(string text, Sprite image)> variants = _variantsProvider.GetVariablesInModule(_variablesModules[value].text);
            var options = new List<TMP_Dropdown.OptionData>();
            FillOptionsList(ref options, variants);
            for (int i = 0; i < options.Count; i++)
            {
                // Only the display text is translated; the order stays the provider's, which
                // GetCondition relies on through ValueIndex.
                options[i].text = Translator.GetVariableTranslation(module, options[i].text);
            }
            operand.SetValueOptions(options);
        }

        private void OnConditionToggleValueChanged(bool isOn)
        {
            SoundService.PlayShotSound(SoundsID.UnitSelect);
            UpdateConditionGroup(isOn);
        }

        private void UpdateConditionGroup(bool isOn)
        {
            // A disabled condition is dimmed to _conditionAlpha and made non-interactive rather
            // than hidden.
            _conditionCanvasGroup.alpha = isOn
                ? 1f
                : _conditionAlpha;
            _conditionCanvasGroup.interactable = isOn;
        }

        private void DeleteConnection()
        {
            SoundService.PlayShotSound(SoundsID.NodeDisconnect);
            ConnectionModel currentValue = _connectionsController.SelectedCondition;

            _schemeChangedProvider.SetChangedFlag();
            // The controller clears its selection and raises the changed and deleted events for
            // this id.
            _connectionsController.Delete(currentValue.Id);
            Close();
        }

        private void ShowCommandView(int index, ParseHelper.CommandData data)
        {
            // Indices arrive in order, so a missing view is only ever the next one; spawning
            // appends it and makes _commandViews[index] valid.
            if (index >= _commandViews.Count)
            {
                SpawnNewView(data);
            }

            var blockView = _commandViews[index];
            blockView.Show();
            // The click handler captures this command's data, so selecting the view selects that
            // data.
            blockView.Subscribe(_ => SelectCommand(blockView, data));
            _iconsBlocksBuilder.InitializeCommand(data, blockView);
        }

        private void SpawnNewView(ParseHelper.CommandData data)
        {
            var view = _iconsBlocksBuilder.GetForView(_commandsParent, data);
            // Views from the builder are scaled to _iconsBlockScale for this panel.
            view.transform.localScale = _iconsBlockScale;
            view.Subscribe(_ => SelectCommand(view, data));
            _commandViews.Add(view);

            _emptyCommandsPlaceholder.SetActive(false);
        }

        private void OnAddCommandClick()
        {
            SoundService.PlayShotSound(SoundsID.NodeConnect);
            // SkipEvent is set on both command dialogs; the callback receives the chosen command
            // in model.Data.
            PanelsService.Show<PanelAddModule, PanelAddModule.OpenModel>(new PanelAddModule.OpenModel
            {
                SkipEvent = true,
                OnModuleSelected = model =>
                {
                    var data = model.Data;
                    var commands = _connectionsController.SelectedCondition.Commands;
                    // The view at the command's index is reused or spawned before the command is
                    // added, so view index i lines up with command index i.
                    ShowCommandView(commands.Count, data);
                    _emptyCommandsPlaceholder.SetActive(false);
                    commands.Add(data);
                }
            });
        }

        private void OnEditCommandClick()
        {
            if (_selectedView == null || _selectedData == null)
            {
                LogService.Log<PanelConnectionEditor>("Can't delete command. No command selected! Do nothing.", LogLevel.Error);
                return;
            }

            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            PanelsService.Show<PanelAddModule, PanelAddModule.OpenModel>(new PanelAddModule.OpenModel
            {
                SkipEvent = true,
                InitialModel = CommandModel.FromEvent(_selectedData, string.Empty),
                OnModuleSelected = model =>
                {
                    var list = _connectionsController.SelectedCondition.Commands;
                    // The list entry is replaced at the view's pool index, which works because
                    // view i always shows command i.
                    int index = _commandViews.IndexOf(_selectedView);
                    list[index] = model.Data;
                    _selectedData = model.Data;
                    _iconsBlocksBuilder.InitializeCommand(model.Data, _selectedView);
                    // Re-subscribed so later clicks on the view select the new data instead of the
                    // replaced one.
                    _selectedView.Subscribe(_ => SelectCommand(_selectedView, model.Data));
                }
            });
        }

        private void OnDeleteCommandClick()
        {
            if (_selectedView == null || _selectedData == null)
            {
                LogService.Log<PanelConnectionEditor>("Can't delete command. No command selected! Do nothing.", LogLevel.Error);
                return;
            }

            SoundService.PlayShotSound(SoundsID.NodeDisconnect);
            var list = _connectionsController.SelectedCondition.Commands;
            // Removes the first list entry equal to the selected data.
            list.Remove(_selectedData);

            _emptyCommandsPlaceholder.SetActive(list.Count == 0);

            _selectedView.Unsubscribe();
            _iconsBlocksBuilder.Release(_selectedView);
            // Removing the view from the pool shifts later views down with their commands, keeping
            // view i matched to command i.
            _commandViews.Remove(_selectedView);
            // Clearing the selection also disables the edit and remove buttons.
            SelectCommand(null, null);
        }

        private void SelectCommand(IconsBlockView view, ParseHelper.CommandData data)
        {
            SoundService.PlayShotSound(SoundsID.NodeSelect);

            if (_selectedView != null)
            {
                // Only one command view is highlighted at a time.
                _selectedView.SetSelectionState(false);
            }

            if (view != null)
            {
                view.SetSelectionState(true);
            }

            _selectedView = view;
            _selectedData = data;

            // Edit depends on a view being selected and remove on data being selected;
            // SelectCommand sets both together.
            _editCommandButton.interactable = view != null;
            _removeCommandButton.interactable = data != null;
        }



    }
}
