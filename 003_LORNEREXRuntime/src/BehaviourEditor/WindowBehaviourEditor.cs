/*
 * Hosts the in-game behaviour-scheme editor as a window around a runtime node graph. Start hands
 * the serialized graph to the shared graph provider. Open loads the unit's behaviour, resets
 * selection and starts a coroutine that shows the window two frames later and frames the scheme.
 * Buttons and radial-menu events route through the selection controller into the node and
 * connection controllers, or open confirmation, input, module and save/load panels whose callbacks
 * make the change. Editing time and added/deleted item counts are armed in Open, advanced in
 * Update and sent as backend activity data from Hide, which also restores level music.
 */
using System.Collections;
using System.Linq;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.UI.Onboarding;
using LORNEREX.Runtime.UI.Panels;
using LORNEREX.Runtime.UI.Windows;
using BRAMENEX.WindowsService;
using Newtonsoft.Json.Linq;
using RuntimeNodeEditor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// Window whose buttons and radial menu turn user actions into calls on the injected editor
    /// controllers.
    /// </summary>
    public sealed class WindowBehaviourEditor : Window
    {
        [SerializeField]
        private CanvasScaler _canvasScaler;
        [SerializeField]
        private NodeGraph _graph;
        [SerializeField]
        private TMP_Text _graphName;
        [SerializeField]
        private EntryNodeView _entryNodeView;
        [SerializeField]
        private GameObject _buttonsContainer;
        [SerializeField]
        private NodeRadialMenu _radialMenu;

        [SerializeField]
        private Button _backButton;
        [SerializeField]
        private Button _acceptButton;
        [SerializeField]
        private Button _changeNameButton;
        [SerializeField]
        private Button _createNodeButton;
        [SerializeField]
        private Button _editButton;
        [SerializeField]
        private Button _addModuleButton;
        [SerializeField]
        private Button _removeModuleButton;
        [SerializeField]
        private Button _saveButton;
        [SerializeField]
        private Button _loadButton;
        [SerializeField]
        private Button _shareButton;
        [SerializeField]
        private Button _instructionButton;
        [SerializeField]
        private ConnectionSelector _connectionSelector;
        
        /// <summary>
        /// Handle to the pending delayed show, kept so a repeated Open can stop the earlier
        /// coroutine before starting a new one.
        /// </summary>
        private Coroutine _showWindowCoroutine;
        
        private IWindowsService _windowsService;
        private BehaviourEditorSettings _settings;
        private EditorHelper _editorHelper;
        private IGraphProvider _graphProvider;
        private IEditorNodesController _nodesController;
        private IEditorNodeSelectionController _nodeSelectionController;
        private IEditorNodesFactory _nodesFactory;
        private IBehaviourLoadingHelper _behaviourLoadingHelper;
        private IUnitSelectionController _unitSelectionController;
        private ISchemeChangedProvider _schemeChangedProvider;
        private IEditorNodesDatabase _nodesDatabase;
        private IGraphNameProvider _graphNameProvider;
        private ISoundService _soundService;
        private ISchemeSavesController _savesController;
        private IAnalyticsController _analytics;
        private IWaveController _waveController;
        private EntryNodeController _entryNodeController;
        private IEditorConnectionsController _editorConnectionsController;
        private IStatistics _statistics;
        private IBackendRequestsWrapper _requests;
        private IContextProvider _contextProvider;
        /// <summary>
        /// Per-session counters sent on close; they count when a confirmation or module panel is
        /// shown, not when the change is carried out.
        /// </summary>
        private int _addedItemsCount;
        private int _deletedItemsCount;
        /// <summary>
        /// Minus one marks that no editing session is armed; Open sets it to zero and Hide resets
        /// it to minus one after reporting.
        /// </summary>
        private float _timeSinceStart = -1f;

        /// <summary>
        /// Zenject method injection that only stores the dependencies; Start and every handler
        /// assume it has run first.
        /// </summary>
        [Inject]
        public void Inject(
            IWindowsService windowsService,
            BehaviourEditorSettings settings,
            ISchemeSavesController savesController,
            EditorHelper editorHelper,
            IGraphProvider graphProvider,
            IBehaviourLoadingHelper behaviourLoadingHelper,
            IEditorNodesController nodesController,
            IEditorNodeSelectionController nodeSelectionController,
            IUnitSelectionController unitSelectionController,
            ISchemeChangedProvider schemeChangedProvider,
            IGraphNameProvider graphNameProvider,
            IEditorNodesDatabase nodesDatabase,
            IEditorNodesFactory nodesFactory,
            ISoundService soundService,
            IAnalyticsController analyticsController,
            IWaveController waveController,
            EntryNodeController entryNodeController,
            IStatistics statistics,
            IEditorConnectionsController editorConnectionsController,
            IBackendRequestsWrapper requests,
            IContextProvider contextProvider
        )
        {
            _windowsService = windowsService;
            _contextProvider = contextProvider;
            _requests = requests;
            _savesController = savesController;
            _editorConnectionsController = editorConnectionsController;
            _analytics = analyticsController;
            _waveController = waveController;
            _settings = settings;
            _editorHelper = editorHelper;
            _graphProvider = graphProvider;
            _behaviourLoadingHelper = behaviourLoadingHelper;
            _nodesController = nodesController;
            _nodeSelectionController = nodeSelectionController;
            _unitSelectionController = unitSelectionController;
            _schemeChangedProvider = schemeChangedProvider;
            _graphNameProvider = graphNameProvider;
            _nodesFactory = nodesFactory;
            _nodesDatabase = nodesDatabase;
            _soundService = soundService;
            _statistics = statistics;
            _entryNodeController = entryNodeController;
        }

        private void Start()
        {
            // Other controllers reach the scene's graph through the provider, so it is registered
            // before the graph is initialised.
            _graphProvider.Graph = _graph;
            
            // The graph is given the shared event hub, the base settings and a lookup that
            // resolves a node's parents by internal id through the nodes controller.
            _graph.Init(_graphProvider.Events,
                _settings.BaseEditorSettings, id => _nodesController.GetParentsByInternalId(id));
            
            _entryNodeController.Init(_entryNodeView);
        }

        private void Update()
        {
            // While another window is current, the buttons are left alone and editing time does
            // not advance, for example while the documentation window is open.
            if (!WindowsService.IsCurrent<WindowBehaviourEditor>()) return;

            // Brings the button bar back once the editor is on top again if something else has
            // hidden it.
            if (_editorHelper.IsEditorOnTop() && !_buttonsContainer.activeSelf) 
                _buttonsContainer.SetActive(true);
            
            // Unscaled time keeps the reported editing time independent of the game's time scale.
            _timeSinceStart += Time.unscaledDeltaTime;
        }

        /// <summary>
        /// Does not call base.Open directly; the coroutine does that after layout settles.
        /// </summary>
        public override void Open()
        {
            _soundService.PlayMainThemeWithTransition(SoundsID.Editor, 1f);
            _soundService.StopAmbient();

            // The behaviour is loaded before the show is scheduled, so LookAtSchemeCenter later
            // measures the loaded nodes.
            _behaviourLoadingHelper.TryLoadBehaviour();
            _nodeSelectionController.ResetSelection();

            _buttonsContainer.SetActive(true);
            
            // Stops an unfinished show from an earlier Open so base.Open and centring happen only
            // once.
            if (_showWindowCoroutine is not null)
                StopCoroutine(_showWindowCoroutine);
            // The coroutine is started by method name; nameof keeps that string in step with
            // ShowWindowDelayed.
            _showWindowCoroutine = StartCoroutine(nameof(ShowWindowDelayed));

            // Increment returns the new lifetime total. On the very first launch it is 1, so only
            // the unique FirstEditorOpen event is sent. On a third launch, for example, OpenEditor
            // goes out with TotalEditorLaunch 3 and the session count.
            int editorStats = _statistics.Increment("editor_launch");
            int editorSessionStats = _statistics.IncrementSession("editor_launch");
            // Runs before the first-launch return, so session tracking is armed on every open.
            TrackOnOpenStatistic();

            if (editorStats == 1)
            {
                _analytics.TrySendUniqueCustomEvent(AnalyticEventType.FirstEditorOpen);
                return;
            }

            CustomAnalyticsParameters param = new();
            param.AddParameter("TotalEditorLaunch", editorStats);
            param.AddParameter("SessionEditorLaunch", editorSessionStats);

            _analytics.SendCustomEvent(AnalyticEventType.OpenEditor, param, true);
        }

        /// <summary>
        /// Zeroes the timer and counters, which arms TrackOnCloseStatistic, and records an opening
        /// activity with no extra data.
        /// </summary>
        private void TrackOnOpenStatistic()
        {
            _timeSinceStart = 0;
            _addedItemsCount = 0;
            _deletedItemsCount = 0;

            string contextId = _contextProvider.GetContextId(CommonContextConstantNames.OpeningEditor);
            _requests.StoreActivityData(contextId, null, null, null);
        }

        private void TrackOnCloseStatistic()
        {
            // Reports only when Open armed the timer and at least one Update added time. Hiding
            // without an Open, or hiding a second time, sends nothing.
            if (_timeSinceStart <= 0f) return;

            string contextId = _contextProvider.GetContextId(CommonContextConstantNames.ClosingEditor);
            var additionalData = new JObject
            {
                ["editing_time"] = _timeSinceStart,
                ["added_items_count"] = _addedItemsCount,
                ["deleted_items_count"] = _deletedItemsCount
            };

            // Disarmed before the request so a further Hide cannot report the same session twice.
            _timeSinceStart = -1f;
            _requests.StoreActivityData(contextId, additionalData, null, null);
        }

        /// <summary>
        /// Centres the view on all node panels plus the entry node and zooms so that box fits the
        /// reference resolution.
        /// </summary>
        private void LookAtSchemeCenter()
        {
            NodeGraph graph = _graphProvider.Graph;
            // Zoom is reset to 1 first so the panel rects are measured at a known scale.
            graph.ZoomFromCenter(1f);
            
            EditorNodeSizeUtils.GetAllRectsSize(
                _nodesDatabase.All.Select(x => x.View.PanelRect).Append(_entryNodeView.PanelRect),
                _settings.SchemeMarginInEditor,
                out Vector3 center,
                out Vector2 size);
            
            graph.LookAtPosition(center);

            // Fit factor per axis. With a 1920x1080 reference and a 3840x900 box, zoomX is 0.5 and
            // zoomY is 1.2, so 0.5 is chosen. A zero-size axis divides to infinity and loses to
            // the other axis in Min.
            float zoomX = _canvasScaler.referenceResolution.x / size.x;
            float zoomY = _canvasScaler.referenceResolution.y / size.y;
            float auto = Mathf.Min(zoomX, zoomY);
            // Keeps the automatic zoom inside the editor's configured zoom range, so a tiny scheme
            // cannot zoom in past ZoomMax.
            auto = Mathf.Clamp(auto, _settings.BaseEditorSettings.ZoomMin, _settings.BaseEditorSettings.ZoomMax);
            graph.ZoomFromCenter(auto);
        }

        public override void Hide()
        {
            // Session statistics are sent after the window is hidden. The level theme and the
            // current wave group's ambient sound then replace the editor music that Open started.
            base.Hide();

            TrackOnCloseStatistic();

            _soundService.PlayMainThemeWithTransition(SoundsID.Level, 1f);
            _soundService.PlayAmbient(_waveController.WaveGroup.AmbientSceneSound);
        }

        /// <summary>
        /// Back-button path: with unsaved scheme changes it asks for confirmation and closes only
        /// on Yes. Otherwise it closes at once.
        /// </summary>
        private void CloseChecked()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClose);
            if (_schemeChangedProvider.IsSchemeChanged)
            {
                PanelYesNoPopUp.OpenModel model = new()
                {
                    Title = Translator.Get("YesNoPopUpPanel.ExitWithoutSave"),
                    OnYesClick = Close,
                };

                PanelsService.Show<PanelYesNoPopUp, PanelYesNoPopUp.OpenModel>(model);
                return;
            }

            Close();
        }

        /// <summary>
        /// Pairs with Unsubscribe; any listener added here must also be removed there.
        /// </summary>
        public override void Subscribe()
        {
            _graphNameProvider.OnNameChanged += UpdateGraphName;
            _connectionSelector.OnConnectionSelected += OnUpdateConnectionSelection;

            _backButton.onClick.AddListener(CloseChecked);
            _acceptButton.onClick.AddListener(OnAcceptClick);
            _changeNameButton.onClick.AddListener(OnChangeNameClick);
            _createNodeButton.onClick.AddListener(OnCreateNodeClick);
            _addModuleButton.onClick.AddListener(OnAddModuleClick);
            _editButton.onClick.AddListener(OnEditButtonClicked);
            _removeModuleButton.onClick.AddListener(OnRemoveModuleClick);

            _saveButton.onClick.AddListener(OnSaveClick);
            _loadButton.onClick.AddListener(OnLoadClick);
            _shareButton.onClick.AddListener(OnShareClick);
            _instructionButton.onClick.AddListener(OnInstructionButtonClick);

            _graphProvider.Events.OnOpenRadialMenuEvent += OpenRadialMenu;
            _graphProvider.Events.OnCloseRadialMenuEvent += CloseRadialMenu;
        }

        public override void Unsubscribe()
        {
            _graphNameProvider.OnNameChanged -= UpdateGraphName;
            _connectionSelector.OnConnectionSelected -= OnUpdateConnectionSelection;

            // RemoveAllListeners drops every runtime listener on these buttons, not just the ones
            // Subscribe added.
            _backButton.onClick.RemoveAllListeners();
            _acceptButton.onClick.RemoveAllListeners();
            _changeNameButton.onClick.RemoveAllListeners();
            _createNodeButton.onClick.RemoveAllListeners();
            _addModuleButton.onClick.RemoveAllListeners();
            _editButton.onClick.RemoveAllListeners();
            _removeModuleButton.onClick.RemoveAllListeners();
            _saveButton.onClick.RemoveAllListeners();
            _loadButton.onClick.RemoveAllListeners();
            _shareButton.onClick.RemoveAllListeners();
            _instructionButton.onClick.RemoveAllListeners();

            _graphProvider.Events.OnOpenRadialMenuEvent -= OpenRadialMenu;
            _graphProvider.Events.OnCloseRadialMenuEvent -= CloseRadialMenu;
        }

        /// <summary>
        /// Hides any leftover radial menu, then defers base.Open and framing until RectTransform
        /// sizes are valid.
        /// </summary>
        private IEnumerator ShowWindowDelayed()
        {
            _radialMenu.Hide();
            
            // Wait 2 frames to have correct RectTransform dimensions 
            yield return null;
            yield return null;
            
            base.Open();
            // Needs the real panel rects, which is why it follows the two-frame wait.
            LookAtSchemeCenter();
        }
        
        /// <summary>
        /// Selects the node, places the menu at the pointer and stores the node so CloseRadialMenu
        /// can act on it even if the selection changes meanwhile.
        /// </summary>
        private void OpenRadialMenu(Node node, PointerEventData eventData)
        {
            _nodeSelectionController.SelectNode(node);
            _radialMenu.transform.position = eventData.position;
            _radialMenu.SaveNode(node);
            _radialMenu.Show();
            // The flag makes CloseRadialMenu ignore close events when no menu was opened here.
            _editorHelper.IsRadialMenuOpened = true;
        }

        private void CloseRadialMenu()
        {
            // Close events arrive from the graph even when no menu is open; they are ignored here.
            if (!_editorHelper.IsRadialMenuOpened)
                return;
            
            // The chosen action is read before Hide, while the menu still holds the pointer's
            // choice.
            var actionType = _radialMenu.GetChosenActionType();
            
            // With no stored node this returns before hiding, so the menu and the flag stay as
            // they were.
            if (_radialMenu.Node == null)
            {
                Debug.Log($"Can't execute context menu action. No nodes selected");
                return;
            }
            
            // Restores the stored node as the selection, because every action handler below works
            // on the current selection.
            _nodeSelectionController.SelectNode(_radialMenu.Node);
            _radialMenu.Hide();
            _editorHelper.IsRadialMenuOpened = false;

            // Choosing no action just closes the menu.
            if (actionType == RadialButtonActionType.None)
            {
                Debug.Log($"Can't execute context menu action. None action selected");
                return;
            }

            Debug.Log($"Executing {actionType} for {_nodeSelectionController?.SelectedNode?.headerText.text}");

            switch (actionType)
            {
                case RadialButtonActionType.Delete:
                    OnDeleteNodeClick();
                    break;

                case RadialButtonActionType.Unlink:
                    OnUnlinkNodeClick();
                    break;

                case RadialButtonActionType.Copy:
                    OnDuplicateNodeClick();
                    break;

                case RadialButtonActionType.Edit:
                    // Only editor node views can be renamed; for any other selected node, such as
                    // the entry node, Edit does nothing.
                    if (_nodeSelectionController.SelectedNode is EditorNodeView node)
                        node.OnRenameClick();
                    break;
            }
        }

        /// <summary>
        /// The edit button is usable only while a connection is selected.
        /// </summary>
        private void OnUpdateConnectionSelection(bool isSelected)
        {
            _editButton.interactable = isSelected;
        }

        private void OnEditButtonClicked()
        {
            // A selected condition opens the connection editor. Otherwise the button edits the
            // selected command module of the selected node.
            if (_editorConnectionsController.SelectedCondition is not null)
            {
                PanelsService.Show<PanelConnectionEditor>();
            }
            else
            {
                // The old command is captured when the panel opens, while the node and command
                // index are read when a module is chosen.
                CommandModel oldCommand = _nodeSelectionController.SelectedCommandModel;

                PanelAddModule.OpenModel data = new()
                {
                    SkipEvent = false,
                    InitialModel = oldCommand,
                    OnModuleSelected = model =>
                    {
                        EditorNodeView view = _nodeSelectionController.SelectedNode as EditorNodeView;
                        // The replacement goes into the same slot as the old command by its
                        // selected index, and the selection is then cleared.
                        _nodesController.ReplaceCommand(view!.Id, oldCommand, model, _nodeSelectionController.SelectedCommandIndex); 
                        _nodeSelectionController.ResetSelection();
                    }
                };
                PanelsService.Show<PanelAddModule, PanelAddModule.OpenModel>(data);
            }

            SoundService.PlayShotSound(SoundsID.UIButtonClick);
        }

        private void OnChangeNameClick()
        {
            PanelInputPopUp.OpenModel model = new()
            {
                Title = Translator.Get("InputPopUp.Rename"),
                InputValue = _graphNameProvider.Name,
                MaxLength = _settings.SaveNameMaxLength,
                OnConfirm = newName =>
                {
                    // The entered name is passed through the validator for the selected unit's
                    // type before it is stored.
                    newName = GraphNameHelper.ValidateGraphName(Translator, newName, _unitSelectionController.SelectedUnit.Type);

                    _graphNameProvider.Name = newName;
                    // Marks the scheme as changed so CloseChecked asks before leaving.
                    _schemeChangedProvider.SetChangedFlag();
                    
                    // Refreshes the label directly in addition to the OnNameChanged subscription.
                    UpdateGraphName();
                }
            };

            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            PanelsService.Show<PanelInputPopUp, PanelInputPopUp.OpenModel>(model);
        }

        private void UpdateGraphName()
        {
            _graphName.text = _graphNameProvider.Name;
        }

        /// <summary>
        /// Applies the edited scheme to the units and closes without the unsaved-changes prompt.
        /// </summary>
        private void OnAcceptClick()
        {
            _behaviourLoadingHelper.UpdateUnitsBehaviour("");
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            Close();
        }
        
        private void OnDeleteNodeClick()
        {
            // Needs a selected node that is an editor node view; anything else is ignored.
            if (!_nodeSelectionController.HasSelectedNode)
                return;
            var node = _nodeSelectionController.SelectedNode as EditorNodeView;
            if (node == null)
                return;

            // Counted when the confirmation opens, so a declined delete still adds to the deleted
            // total.
            _deletedItemsCount++;
            var data = new PanelYesNoPopUp.OpenModel()
            {
                Title = Translator.Get("YesNoPopUpPanel.DeleteNode"),
                OnYesClick = () => _nodesController.DeleteNode(node!.Id)
            };
            SoundService.PlayShotSound(SoundsID.NodeDisconnect);
            PanelsService.Show<PanelYesNoPopUp, PanelYesNoPopUp.OpenModel>(data);
        }

        /// <summary>
        /// Creates a node at the screen centre and selects it.
        /// </summary>
        private void OnCreateNodeClick()
        {
            RectTransform target = _graphProvider.Graph.nodeContainer;
            Vector2 centerScreenPoint = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            // The screen centre is converted into the node container's local space; the null
            // camera is what Unity expects for a screen-space overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(target, centerScreenPoint, null, out Vector2 nodeLocalPoint);
            EditorNode node = _nodesFactory.Create(nodeLocalPoint);
            SoundService.PlayShotSound(SoundsID.NodeConnect);
            _nodeSelectionController.SelectNode(node);

            // Counts created nodes both in the session statistic and in this window's added total.
            _statistics.IncrementSession("editor.nodes_created");
            _addedItemsCount++;
        }

        /// <summary>
        /// Copies the selected node's data into a new node placed at the screen centre and selects
        /// the copy.
        /// </summary>
        private void OnDuplicateNodeClick()
        {
            RectTransform target = _graphProvider.Graph.nodeContainer;
            Vector2 centerScreenPoint = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(target, centerScreenPoint, null, out Vector2 nodeLocalPoint);
            // The cast yields null when the selection is not an editor node view, and its Data is
            // read directly.
            EditorNode node = _nodesFactory.DuplicateNode((_nodeSelectionController.SelectedNode as EditorNodeView).Data, nodeLocalPoint);
            SoundService.PlayShotSound(SoundsID.NodeConnect);
            _nodeSelectionController.SelectNode(node);
            
            _statistics.IncrementSession("editor.nodes_created");
            _addedItemsCount++;
        }

        /// <summary>
        /// Adds a chosen module to the selected node; it is counted as added as soon as the panel
        /// opens.
        /// </summary>
        private void OnAddModuleClick()
        {
            if (!_nodeSelectionController.HasSelectedNode)
                return;

            _addedItemsCount++;
            SoundService.PlayShotSound(SoundsID.NodeConnect);
            
            var data = new PanelAddModule.OpenModel()
            {
                SkipEvent = false,
                OnModuleSelected = model =>
                {
                    // The target node is read when the module is chosen, not when the panel
                    // opened.
                    EditorNodeView view = _nodeSelectionController.SelectedNode as EditorNodeView;
                    _nodesController.AddCommand(view!.Id, model);
                }
            };
            
            PanelsService.Show<PanelAddModule, PanelAddModule.OpenModel>(data);
        }

        private void OnRemoveModuleClick()
        {
            // Requires a selected command, not just a selected node.
            if (!_nodeSelectionController.HasSelectedCommand)
                return;

            // Counted before confirmation, like node deletion.
            _deletedItemsCount++;
            SoundService.PlayShotSound(SoundsID.NodeDisconnect);
            
            var data = new PanelYesNoPopUp.OpenModel()
            {
                 Title = Translator.Get("YesNoPopUpPanel.DeleteModule"),
                 OnYesClick = () =>
                 {
                     // Node and command are read at confirmation time, then the selection is
                     // cleared so no removed command stays selected.
                     EditorNodeView view = _nodeSelectionController.SelectedNode as EditorNodeView;
                     CommandModel model = _nodeSelectionController.SelectedCommandModel;
                     
                     _nodesController.RemoveCommand(view!.Id, model);
                     _nodeSelectionController.ResetSelection();
                 }
            };
            
            PanelsService.Show<PanelYesNoPopUp, PanelYesNoPopUp.OpenModel>(data);
        }

        /// <summary>
        /// Detaches the selected editor node from its parent after confirmation; it does not change
        /// the added or deleted counts.
        /// </summary>
        private void OnUnlinkNodeClick()
        {
            if (!_nodeSelectionController.HasSelectedNode)
                return;
            var node = _nodeSelectionController.SelectedNode as EditorNodeView;
            if (node == null)
                return;
            
            var data = new PanelYesNoPopUp.OpenModel()
            {
                Title = Translator.Get("YesNoPopUpPanel.DisconnectNode"),
                OnYesClick = () => _nodesController.RemoveParent(node!.Id)
            };
            SoundService.PlayShotSound(SoundsID.NodeDisconnect);
            PanelsService.Show<PanelYesNoPopUp, PanelYesNoPopUp.OpenModel>(data);
        }

        private void OnSaveClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            PanelsService.Show<SaveSchemaPanel>();
        }

        private void OnLoadClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            // AfterLoad refits the view to the newly loaded scheme.
            LoadSchemaPanel.OpenModel data = new LoadSchemaPanel.OpenModel()
            {
                AfterLoad = LookAtSchemeCenter
            };
            PanelsService.Show<LoadSchemaPanel, LoadSchemaPanel.OpenModel>(data);
        }

        /// <summary>
        /// Asks for a file name prefilled with the graph name and limited to the save-name length,
        /// then shares under that name.
        /// </summary>
        private void OnShareClick()
        {
            var panelModel = new PanelInputPopUp.OpenModel()
            {
                Title = Translator.Get("InputPopUp.EnterFileName"),
                OnConfirm = OnShareConfirmed,
                InputValue = _graphNameProvider.Name,
                MaxLength = _settings.SaveNameMaxLength
            };
            PanelsService.Show<PanelInputPopUp, PanelInputPopUp.OpenModel>(panelModel);
        }
        
        private void OnShareConfirmed(string fileName)
        {
            // The entered name goes to the saves controller as typed, without the validation used
            // when renaming.
            _savesController.Share(fileName);
        }

        private void OnInstructionButtonClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            // While the documentation window is current, Update's guard pauses this editor's
            // timer.
            _windowsService.Open<DocumentationWindow>();
        }

    }
}
