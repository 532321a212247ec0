using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BRAMENEX.WindowsService;
using Host;
using Lean.Touch;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Panels;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Xunit;

namespace Game.Tests.Editor
{
    /// <summary>
    /// The level started as the program starts it (by a player who has been through the tutorial),
    /// one unit bought and dropped on the field through the HUD, then the editor opened from the
    /// unit's panel. Helpers press the editor's own buttons and send pointer and finger input.
    /// </summary>
    public abstract class EditorTest : GameTest
    {
        protected readonly DiContainer Level;
        protected readonly PlayerUnit Unit;

        protected EditorTest()
        {
            // The game's async void handlers outlive a test: the player loop's to finish, not xunit's to await.
            SynchronizationContext.SetSynchronizationContext(null);
            LeanTouch.ClearFingers();
            BackendStandIn.EnsureStarted();
            BeforeStart();
            GameHost.Start(AssetName.Scene.StartLevel);
            FinishTutorial(Object.FindObjectOfType<SceneContext>().Container);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<UnitBuyPanel>() != null, 900));
            Frames(5);
            Level = Object.FindObjectOfType<SceneContext>().Container;
            Unit = Place();
        }

        /// <summary>Runs once the persistent data folder is fresh, before the game starts.</summary>
        protected virtual void BeforeStart()
        {
        }

        protected IWindowsService Windows => Level.Resolve<IWindowsService>();
        protected IPanelsService Panels => Level.Resolve<IPanelsService>();
        protected WindowBehaviourEditor Editor => Windows.Get<WindowBehaviourEditor>();
        protected List<EditorNode> Nodes => Level.Resolve<IEditorNodesDatabase>().All.ToList();
        protected IEditorConnectionsController Connections => Level.Resolve<IEditorConnectionsController>();
        protected PlayerUnit Selected => Level.Resolve<IUnitSelectionController>().SelectedUnit;
        protected HsmData Graph() => Level.Resolve<IEditorToHsmConverter>().Convert();
        protected T Panel<T>() where T : PanelBase => Panels.Get<T>();

        /// <summary>Presses the first buy button and drops the unit on the first free player cell.</summary>
        protected PlayerUnit Place()
        {
            var button = Object.FindObjectOfType<UnitBuyPanel>().Buttons[0];
            ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            var grid = Level.Resolve<LevelGrid>();
            var cell = Enumerable.Range(0, grid.Width * grid.Height).Select(i => new Vector2Int(i % grid.Width, i / grid.Width))
                .First(c => grid.IsPlayerSpawnAvailable(c) && !grid.HasUnitAt(c));
            ClickField(grid.GetWorldPos(cell));
            return grid.GetUnit<PlayerUnit>(cell);
        }

        protected static void ClickField(Vector3 world)
        {
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(world));
            Frames(1);
            Input.PressMouseButton(0);
            Frames(1);
            Input.ReleaseMouseButton(0);
            Frames(2);
        }

        /// <summary>Clicks the unit on the field and presses the editor button of the unit's panel.</summary>
        protected void OpenEditor()
        {
            ClickField(Unit.transform.position);
            Click(Object.FindObjectOfType<SelectionUnitPanel>(), "_editorButton");
            Frames(3);
            Assert.True(Windows.IsCurrent<WindowBehaviourEditor>());
        }

        protected static void Click(object owner, string button)
        {
            Field<Button>(owner, button).onClick.Invoke();
            Frames(1);
        }

        /// <summary>Types into the input pop-up (after clearing it) and confirms.</summary>
        protected void Type(string text)
        {
            var input = Field<TMPro.TMP_InputField>(Panel<PanelInputPopUp>(), "_input");
            input.text = string.Empty;
            input.SimulateTyping(text);
            Click(Panel<PanelInputPopUp>(), "_confirmButton");
        }

        protected void Yes() => Click(Panel<PanelYesNoPopUp>(), "_yesButton");

        /// <summary>Adds a rule to the selected node through the rule panel: event, command and parameter.</summary>
        protected void AddRule(string eventModule, string eventName, string module, string command, string parameter = null)
        {
            Click(Editor, "_addModuleButton");
            Pick("_moduleSelection", eventModule);
            Pick("_variantSelection", eventName);
            PickCommand(module, command, parameter);
        }

        /// <summary>Picks the command (and its parameter) in the open rule panel and saves it.</summary>
        protected void PickCommand(string module, string command, string parameter = null)
        {
            Pick("_moduleSelection", module);
            Pick("_variantSelection", command);
            if (parameter != null)
            {
                Pick("_variantSelection", parameter);
            }
            Click(Panel<PanelAddModule>(), "_saveButton");
        }

        private void Pick(string picker, string variant)
        {
            var state = Field<ModuleSelectionState>(Panel<PanelAddModule>(), picker);
            int index = Field<List<(string variant, string text, Sprite icon)>>(state, "_variants").FindIndex(v => v.variant == variant);
            Assert.True(index >= 0, variant + " is offered");
            Click(Field<List<SelectionVariantButton>>(state, "_variantButtons")[index], "_button");
        }

        /// <summary>Holds a finger on the node until its radial menu opens, slides onto the action and lifts.</summary>
        protected void RadialMenu(EditorNode node, RadialButtonActionType action)
        {
            var at = Where(node.View);
            LeanTouch.SimulateFingerDown(at);
            Send(node.View, At(at), ExecuteEvents.pointerDownHandler);
            Frames(20);
            var menu = Field<NodeRadialMenu>(Editor, "_radialMenu");
            Send(Field<RadialEditorSelectedNodeButton[]>(menu, "_buttons").First(b => b.ActionType == action), At(at), ExecuteEvents.pointerEnterHandler);
            Send(node.View, At(at), ExecuteEvents.pointerUpHandler);
            LeanTouch.SimulateFingerUp(0);
            Frames(1);
        }

        /// <summary>Drags a new connection out of the node's handle and drops it on the target node.</summary>
        protected void Connect(EditorNode from, EditorNode to)
        {
            var handle = Field<DraggableButton[]>(from.View, "_addConnectionButtons")[0];
            Send(handle, At(Where(from.View)), ExecuteEvents.dragHandler);
            Send(handle, At(Where(to.View), to.View.gameObject), ExecuteEvents.endDragHandler);
            Frames(1);
        }

        /// <summary>Two new nodes beside the first, each of the other two linked into the second on the default event.</summary>
        protected (EditorNode scout, EditorNode defence, EditorNode gate) TwoLinksIntoOneNode()
        {
            Click(Editor, "_createNodeButton");
            Click(Editor, "_createNodeButton");
            var (scout, defence, gate) = (Nodes[0], Nodes[1], Nodes[2]);
            defence.View.SetPosition(scout.View.Position + new Vector2(600, 0));
            gate.View.SetPosition(scout.View.Position + new Vector2(600, -600));
            Connect(scout, defence);
            Connect(gate, defence);
            return (scout, defence, gate);
        }

        /// <summary>A click on the graph at the middle of the connection.</summary>
        protected void ClickConnection(ConnectionModel connection)
        {
            var graph = Level.Resolve<IGraphProvider>().Graph;
            Vector2 center = graph.drawer.lineContainer.TransformPoint(graph.drawer.GetConnectionCenter(connection.Id));
            Send(graph, At(center), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>A tap with one finger (command views count a click only under a fresh single finger).</summary>
        protected static void Tap(Component target)
        {
            LeanTouch.SimulateFingerDown(Where(target));
            Send(target, At(Where(target)), ExecuteEvents.pointerClickHandler);
            LeanTouch.SimulateFingerUp(0);
            LeanTouch.UpdateFingers();
        }

        protected void SaveAs(string name)
        {
            Click(Editor, "_saveButton");
            Click(Panel<SaveSchemaPanel>(), "_newSaveButton");
            Type(name);
        }

        protected static string SavePath(string name) => Path.Combine(SchemeSavesNames.SchemesDirectoryPath, name + ".graphml");

        protected static void Send<T>(Component target, PointerEventData data, ExecuteEvents.EventFunction<T> handler)
            where T : IEventSystemHandler => ExecuteEvents.Execute(target.gameObject, data, handler);

        protected static Vector2 Where(Component target) => target.transform.position;

        protected static PointerEventData At(Vector2 position, GameObject over = null) =>
            new PointerEventData(EventSystem.current) { position = position, pointerEnter = over, button = PointerEventData.InputButton.Left };

        protected static T Field<T>(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new System.MissingFieldException(owner.GetType().Name, name);
        }
    }
}
