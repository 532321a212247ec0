/*
 * Drives the behaviour editor end to end on the unit that EditorTest places in a fresh level,
 * which xunit builds again for each fact because it makes one instance per test. Each fact opens
 * the editor from the unit's panel and acts on it with the base class's button, pointer and finger
 * helpers. It then checks the live editor nodes and the HsmData that Graph() converts back from
 * them. Describe flattens nodes and HSM data into a single string, so whole schemes are compared
 * as text. Saved schemes are read back from their graphml files through the game's XML converter.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lean.Touch;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Editor
{
    /// <summary>The behaviour editor's jobs on the unit placed in the level.</summary>
    public class EditorJobsTests : EditorTest
    {
        [Fact]
        public void OpeningBuildsTheUnitsBehaviourIntoTheGraph()
        {
            // The unit's behaviour is described before the editor opens, so the assertion below
            // proves that converting the built graph back gives the same scheme.
            string behaviour = Describe(Unit.Robot.Hsm);
            OpenEditor();

            var node = Assert.Single(Nodes);
            // The single node must be the one the entry node controller points at.
            Assert.Equal(node.Id, Level.Resolve<EntryNodeController>().ConnectedPoint);
            Assert.Equal(2, node.CommandsViews.Count);
            Assert.Equal(behaviour, Describe(Graph()));
            Assert.False(Level.Resolve<ISchemeChangedProvider>().IsSchemeChanged);
        }

        [Fact]
        public void NodesAreCreatedCopiedRenamedAndDeleted()
        {
            OpenEditor();
            Click(Editor, "_createNodeButton");
            // The test takes index 0 as the unit's own node and index 1 as the new one, so it
            // relies on the database listing nodes in creation order.
            var (first, created) = (Nodes[0], Nodes[1]);

            // Copying appends a third node whose label and commands match the first.
            RadialMenu(first, RadialButtonActionType.Copy);
            var copy = Nodes[2];
            Assert.Equal(Describe(first), Describe(copy));
            RadialMenu(copy, RadialButtonActionType.Edit);
            Type("Guard");
            Assert.Equal("Guard", copy.Label);
            RadialMenu(first, RadialButtonActionType.Delete);
            Yes();

            // Once the first node is deleted, the converted graph holds only the created node and
            // the renamed copy, in that order.
            Assert.Equal(new[] { created.Label, "Guard" }, Graph().Nodes.Select(state => state.Label));
        }

        [Fact]
        public void RulesAreAddedThroughTheRulePanelAndRemoved()
        {
            OpenEditor();
            Click(Editor, "_createNodeButton");
            var node = Nodes[1];

            // The arguments are the event's module, the event, the command's module, the command
            // and an optional parameter; an Entry rule lands in the node's enter commands.
            AddRule("General", "Entry", "Weapon", "Activate");
            AddRule("Scaner", "TargetAcquired", "Scaner", "FindRivalByDistance", "max");
            // Enter commands come first, then each event and its commands joined by a slash; a
            // command with no parameter prints as "()".
            Assert.Equal(node.Label + ": Weapon.Activate() Scaner.TargetAcquired/Scaner.FindRivalByDistance(max)", Describe(node));

            Tap(node.CommandsViews.Values.Single(view => view.CommandModel.Data.Command == "Activate"));
            Click(Editor, "_removeModuleButton");
            Yes();
            Assert.Equal(node.Label + ": Scaner.TargetAcquired/Scaner.FindRivalByDistance(max)", Describe(node));
            // Removing the node's only enter command also hides its enter block.
            Assert.False(Field<EventBlock>(node.View, "_enterBlock").gameObject.activeSelf);
        }

        [Fact]
        public void NodesAreConnectedAndTheTransitionEdited()
        {
            OpenEditor();
            Click(Editor, "_createNodeButton");
            var (from, to) = (Nodes[0], Nodes[1]);
            Connect(from, to);
            var link = Connections.All.Single(connection => connection.FromNodeId == from.Id);
            Assert.Equal(to.Id, link.ToNodeId);

            // The link is selected by a click at its midpoint on the graph, and the edit button
            // then opens the connection editor.
            ClickConnection(link);
            Click(Editor, "_editButton");
            var panel = Panel<PanelConnectionEditor>();
            Choose(panel, "_eventModuleName", "_moduleOptions", "Weapon");
            Choose(panel, "_eventName", "_eventOptions", "TargetLeftRange");
            Field<Toggle>(panel, "_conditionToggle").isOn = true;
            var left = Field<ParameterValueSelector>(panel, "_leftOperand");
            // With value input off, the left operand becomes a variable chosen by module index and
            // value index 0. The module index is looked up in the panel's _variablesModules list,
            // and the assertions expect this to give Weapon.TargetInRange.
            Field<Toggle>(left, "_isValueInputToggle").isOn = false;
            Field<TMP_Dropdown>(left, "_moduleDropdown").value = Field<List<TMP_Dropdown.OptionData>>(panel, "_variablesModules").FindIndex(o => o.text == "Weapon");
            Field<TMP_Dropdown>(left, "_valueDropdown").value = 0;
            Choose(panel, "_operation", "_operationOptions", ">");
            var right = Field<ParameterValueSelector>(panel, "_rightOperand");
            Field<TMP_InputField>(right, "_valueInput").SimulateTyping("2");
            Click(panel, "_applyButton");

            // The event is stored as "Module.Event" and the condition as "left op right", both on
            // the connection model and on the converted line.
            Assert.Equal(("Weapon.TargetLeftRange", "Weapon.TargetInRange > 2"), (link.EventName, link.Condition));
            var line = Graph().Nodes.Single(state => state.Lines.Count > 0).Lines.Single();
            Assert.Equal(("Weapon.TargetLeftRange", "Weapon.TargetInRange > 2"), (line.EventName, line.Condition));
            // Reopening the edit panel must restore the chosen event, the condition toggle and the
            // right operand.
            Click(Editor, "_editButton");
            Assert.Equal(("Weapon", "TargetLeftRange"), (Chosen(panel, "_eventModuleName", "_moduleOptions"), Chosen(panel, "_eventName", "_eventOptions")));
            Assert.True(Field<Toggle>(panel, "_conditionToggle").isOn);
            Assert.Equal("2", Field<ParameterValueSelector>(panel, "_rightOperand").Value);
        }

        [Fact]
        public void CommandsAreReorderedByDragging()
        {
            OpenEditor();
            var node = Nodes.Single();
            // Clicking the node selects it, so the rule added next goes to this node.
            Send(node.View, At(Where(node.View)), ExecuteEvents.pointerClickHandler);
            AddRule("General", "Entry", "Weapon", "Activate");
            // After the rule is added, the node has two enter commands: the original
            // FindRivalByDistance(min) at index 0 and the new Activate at index 1.
            var entry = node.CommandsViews.Values.Where(view => view.CommandModel.Type == ECommandType.Enter).ToList();
            var (before, moved) = (entry[0], entry[1]);

            // The finger is held through the pointer events, because command views count input
            // only under a LeanTouch finger. Dropping the moved view at the first view's position
            // places it first.
            LeanTouch.SimulateFingerDown(Where(moved));
            Send(moved, At(Where(moved)), ExecuteEvents.pointerClickHandler);
            Send(moved, At(Where(moved)), ExecuteEvents.beginDragHandler);
            Send(moved, At(Where(before)), ExecuteEvents.dragHandler);
            Send(moved, At(Where(before)), ExecuteEvents.pointerUpHandler);
            LeanTouch.SimulateFingerUp(0);

            Assert.Equal(new[] { "Weapon.Activate()", "Scaner.FindRivalByDistance(min)" }, Graph().Nodes.Single().InnerCommands.Enter.Select(Text));
        }

        [Fact]
        public void NodeIsMovedIntoAnotherAndUnlinked()
        {
            OpenEditor();
            Click(Editor, "_createNodeButton");
            var (parent, child) = (Nodes[0], Nodes[1]);
            // The child is set 300 units right of the parent, and the drag delta is the offset
            // that carries it onto the parent.
            child.View.SetPosition(parent.View.Position + new Vector2(300, 0));

            var drag = At(Where(parent.View));
            drag.delta = Where(parent.View) - Where(child.View);
            Send(child.View, drag, ExecuteEvents.dragHandler);
            Frames(40);
            Send(child.View, At(Where(parent.View)), ExecuteEvents.pointerUpHandler);
            Assert.Equal(parent.Id, child.ParentId);
            // Nesting turns the parent into a group: the graph has one top-level node, and its
            // sub-HSM holds the child.
            var group = Graph().Nodes.Single();
            Assert.Equal(child.Label, group.SubHsmData.Nodes.Single().Label);

            // Unlinking, once confirmed, brings the child back to the top level, so there are two
            // nodes again.
            RadialMenu(child, RadialButtonActionType.Unlink);
            Yes();
            Assert.Equal(2, Graph().Nodes.Count);
        }

        [Fact]
        public void GraphZoomsWithTwoFingersAndPansWithOne()
        {
            OpenEditor();
            var graph = Level.Resolve<IGraphProvider>().Graph;
            float zoom = graph.Zoom;
            // The two fingers start 100 apart and end 150 apart (875 to 1025), so the zoom is
            // expected to grow by 1.5, checked to three decimals.
            LeanTouch.SimulateFingerDown(new Vector2(900, 500), 0, false);
            LeanTouch.SimulateFingerDown(new Vector2(1000, 500), 1);
            LeanTouch.SimulateFingerMove(0, new Vector2(875, 500), false);
            LeanTouch.SimulateFingerMove(1, new Vector2(1025, 500));
            LeanTouch.SimulateFingerUp(0, false);
            LeanTouch.SimulateFingerUp(1);
            Assert.Equal(zoom * 1.5f, graph.Zoom, 3);

            // A one-finger drag from (100,100) to (160,70) must move the graph container by
            // exactly (60,-30).
            Vector3 position = graph.GraphContainer.localPosition;
            LeanTouch.SimulateFingerDown(new Vector2(100, 100));
            LeanTouch.SimulateFingerMove(0, new Vector2(160, 70));
            LeanTouch.SimulateFingerUp(0);
            Assert.Equal(position + new Vector3(60, -30), graph.GraphContainer.localPosition);
        }

        [Fact]
        public void ConsoleShowsTheSelectedCommand()
        {
            OpenEditor();
            var console = Object.FindObjectOfType<CommandConsole>(true);
            var node = Nodes.Single();
            // Reads the console's event and command labels joined by " / ".
            string Shown() => Field<TMP_Text>(console, "_event").text + " / " + Field<TMP_Text>(console, "_command").text;

            Tap(node.CommandsViews.Values.Single(view => view.CommandModel.Data.Command == "FindRivalByDistance"));
            // The console shows localized display text, not the module and command identifiers the
            // views store.
            Assert.Equal("Вход / Сканер.НайтиБлижайшегоСоперника(мин)", Shown());
            Tap(node.CommandsViews.Values.Single(view => view.CommandModel.Data.Command == "Activate"));
            Assert.Equal("Сканер.ЦельНайдена / Оружие.Включить", Shown());
            // A click on an empty spot of the graph clears the selection and hides the console.
            Send(Level.Resolve<IGraphProvider>().Graph, At(new Vector2(-900, 900)), ExecuteEvents.pointerClickHandler);
            Assert.False(console.gameObject.activeSelf);
        }

        [Fact]
        public void AcceptedSchemeRunsInTheNextDefence()
        {
            OpenEditor();
            RadialMenu(Nodes.Single(), RadialButtonActionType.Edit);
            Type("Guard");
            // Accepting closes the editor and replaces the unit, so the selected unit is a new
            // PlayerUnit that carries the renamed scheme.
            Click(Editor, "_acceptButton");

            Assert.False(Windows.IsVisible<WindowBehaviourEditor>());
            var unit = Selected;
            Assert.NotSame(Unit, unit);
            Assert.Equal("Guard", unit.Robot.Hsm.Nodes.Single().Label);
            // Turning on the start-wave toggle launches the wave, and the new unit's log must show
            // it entering the Guard state.
            Field<Toggle>(Object.FindObjectOfType<StartWaveToggle>(), "_toggle").isOn = true;
            Frames(10);
            Assert.True(unit.Robot.IsLaunched);
            Assert.Contains("ENTER STATE Guard", unit.UnitLogger.GetLogs());
        }

        [Fact]
        public void LinksAfterOneOnTheDefaultEventComeBackWhenTheEditorIsReopened()
        {
            OpenEditor();
            // Only the gate's link is moved to TargetLeftRange, so the scout's link stays on the
            // default event.
            var (_, _, gate) = TwoLinksIntoOneNode();
            ClickConnection(Connections.All.Single(connection => connection.FromNodeId == gate.Id));
            Click(Editor, "_editButton");
            Choose(Panel<PanelConnectionEditor>(), "_eventModuleName", "_moduleOptions", "Weapon");
            Choose(Panel<PanelConnectionEditor>(), "_eventName", "_eventOptions", "TargetLeftRange");
            Click(Panel<PanelConnectionEditor>(), "_applyButton");
            // The scheme is described before accepting; reopening must rebuild the same graph.
            string scheme = Describe(Graph());
            Click(Editor, "_acceptButton");

            OpenEditor();
            Assert.Equal(scheme, Describe(Graph()));
        }

        [Fact]
        public void SaveWritesTheSchemeAsGraphml()
        {
            OpenEditor();
            RadialMenu(Nodes.Single(), RadialButtonActionType.Edit);
            Type("Guard");
            SaveAs("Patrol");

            // The graphml written to disk must convert back to the live graph, and its metadata
            // must hold the target.
            var document = XDocument.Load(SavePath("Patrol"));
            Assert.Equal(Describe(Graph()), Describe(Level.Resolve<IXmlToHsmDataConvertor>().Convert(document.Root)));
            Assert.Equal("Autoborder", Level.Resolve<IGraphMetaDataInjector>().GetMetaData(document)["target"]);
            // Saving also stores the path on the selected robot and shows the save name as the
            // graph title.
            Assert.Equal(SavePath("Patrol"), Selected.Robot.SavePath);
            Assert.Equal("Patrol", Field<TMP_Text>(Editor, "_graphName").text);

            // A save picked for overwriting and then left in its name pop-up stays when a new save is made.
            Click(Editor, "_saveButton");
            // Patrol is the only save row; clicking it opens the name pop-up, which is closed
            // without confirming before Scout is saved.
            Click(Field<List<SaveInfoView>>(Panel<SaveSchemaPanel>(), "_saveViews").Single(), "_clickButton");
            Click(Panel<PanelInputPopUp>(), "_closeButton");
            SaveAs("Scout");
            Assert.True(File.Exists(SavePath("Patrol")));
            Assert.True(File.Exists(SavePath("Scout")));
        }

        [Fact]
        public void SavesAreListedLoadedAndDeleted()
        {
            OpenEditor();
            RadialMenu(Nodes.Single(), RadialButtonActionType.Edit);
            Type("Guard");
            SaveAs("Patrol");
            // Adding a node after saving marks the scheme as changed, so loading asks for
            // confirmation first.
            Click(Editor, "_createNodeButton");

            Click(Editor, "_loadButton");
            var rows = Field<List<SaveInfoView>>(Panel<LoadSchemaPanel>(), "_saveViews");
            Assert.Equal("Patrol", rows.Single().Info.Name);
            Click(rows[0], "_clickButton");
            Yes();
            // Loading replaces both nodes with the saved Guard node and clears the changed flag.
            Assert.Equal("Guard", Nodes.Single().Label);
            Assert.False(Level.Resolve<ISchemeChangedProvider>().IsSchemeChanged);

            Click(Editor, "_loadButton");
            Click(rows[0], "_deleteButton");
            Yes();
            Assert.False(File.Exists(SavePath("Patrol")));
            // With its only save deleted, the load panel shows its empty-list block.
            Assert.True(Field<GameObject>(Panel<LoadSchemaPanel>(), "_noEntriesBlock").activeSelf);
        }

        [Fact]
        public void DefaultSchemeOfAUnitTypeGoesToNewUnits()
        {
            OpenEditor();
            RadialMenu(Nodes.Single(), RadialButtonActionType.Edit);
            Type("Guard");
            SaveAs("Patrol");
            Click(Editor, "_backButton");
            ClickField(new Vector3(-100, 0, -100));

            // The first buy button leads to the unit default panel, whose default behaviour button
            // lists saves that can be made the default.
            Object.FindObjectOfType<UnitBuyPanel>().Buttons[0].UnitButton.onClick.Invoke();
            Click(Object.FindObjectOfType<UnitDefaultPanel>(), "_defaultBehaviourButton");
            var panel = Panel<DefaultSchemePanel>();
            var row = Field<List<DefaultSaveView>>(panel, "_saveViews").Single();
            Assert.Equal("Patrol", row.Info.Name);
            Click(row, "_clickButton");
            Click(panel, "_closeButton");

            // A newly placed unit must start with the default save's path and scheme.
            var unit = Place();
            Assert.Equal(SavePath("Patrol"), unit.Robot.SavePath);
            Assert.Equal("Guard", unit.Robot.Hsm.Nodes.Single().Label);
        }

        [Fact]
        public void LeavingAChangedSchemeAsksFirst()
        {
            // Backing out of an unchanged scheme closes the editor at once. A changed one prompts:
            // No keeps the editor open, and Yes discards the change, leaving the unit's single
            // node.
            OpenEditor();
            Click(Editor, "_backButton");
            Assert.False(Windows.IsVisible<WindowBehaviourEditor>());

            OpenEditor();
            Click(Editor, "_createNodeButton");
            Click(Editor, "_backButton");
            Click(Panel<PanelYesNoPopUp>(), "_noButton");
            Assert.True(Windows.IsCurrent<WindowBehaviourEditor>());
            Click(Editor, "_backButton");
            Yes();
            Assert.False(Windows.IsVisible<WindowBehaviourEditor>());
            Assert.Single(Unit.Robot.Hsm.Nodes);
        }

        /// <summary>
        /// Returns the text of the option at the dropdown's selected index, taken from the panel's
        /// own options list.
        /// </summary>
        private static string Chosen(object panel, string dropdown, string options) =>
            Field<List<TMP_Dropdown.OptionData>>(panel, options)[Field<TMP_Dropdown>(panel, dropdown).value].text;

        /// <summary>
        /// Sets the dropdown to the index of the option whose text matches; FindIndex gives -1 when
        /// there is none.
        /// </summary>
        private static void Choose(object panel, string dropdown, string options, string option) =>
            Field<TMP_Dropdown>(panel, dropdown).value = Field<List<TMP_Dropdown.OptionData>>(panel, options).FindIndex(o => o.text == option);

        internal static string Describe(EditorNode node) =>
            node.Label + ":" + Commands(node.Commands);

        /// <summary>
        /// Joins nodes with " | ". Each node shows its label, its commands, any sub-scheme in
        /// braces, and each line as " -&gt; target on event [condition]"; the target is empty when
        /// its ID is not among this level's nodes. " (no entry)" is added when EnterNode is an
        /// empty string.
        /// </summary>
        internal static string Describe(HsmData hsm) => string.Join(" | ", hsm.Nodes.Select(state =>
            state.Label + ":" + Commands(state.InnerCommands) + (state.IsGroup ? " {" + Describe(state.SubHsmData) + "}" : "") +
            string.Concat(state.Lines.Select(line => $" -> {hsm.Nodes.FirstOrDefault(s => s.ID == line.ToNode)?.Label} on {line.EventName} [{line.Condition}]")))) +
            (hsm.EnterNode == string.Empty ? " (no entry)" : "");

        /// <summary>
        /// The order is enter commands, then each event with its comma-joined commands, then "
        /// exit/..." only when exit commands exist.
        /// </summary>
        private static string Commands(InnerCommands commands) =>
            string.Concat(commands.Enter.Select(c => " " + Text(c))) +
            string.Concat(commands.EventToCommandData.Select(pair => " " + pair.Key + "/" + string.Join(",", pair.Value.Select(Text)))) +
            (commands.Exit.Count > 0 ? " exit/" + string.Join(",", commands.Exit.Select(Text)) : "");

        /// <summary>
        /// Formats a command as Module.Command(Parameters); for example,
        /// Scaner.FindRivalByDistance(min).
        /// </summary>
        internal static string Text(CommandData command) => $"{command.Module}.{command.Command}({command.Parameters})";
    }
}
