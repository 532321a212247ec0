/*
 * Checks rules of the behaviour editor: self-links and links into the entry are refused, names are
 * filtered by the validator, a state takes over a missing entry, a load keeps a save's links when
 * one names an unknown event, and commands are edited on a link with fewer commands than the last
 * one edited. OlderSaveTests writes a save without metadata and a truncated file before the level
 * starts, then checks that the old save is moved to backups, listed under its scheme name and
 * loaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using Xunit;
using static Game.Tests.Editor.EditorJobsTests;

namespace Game.Tests.Editor
{
    /// <summary>The rules the editor's jobs rest on.</summary>
    public class EditorRulesTests : EditorTest
    {
        [Fact]
        public void ConnectionsToItselfAndIntoTheEntryAreRefused()
        {
            OpenEditor();
            var node = Nodes.Single();
            var graph = Level.Resolve<IGraphProvider>().Graph;
            // The drawn line count is taken first, so a refused link that still left a line behind
            // would fail the test.
            int drawn = graph.connections.Count;

            Connect(node, node);
            Connect(node, Level.Resolve<EntryNodeController>().EntryData);

            // No link may start at the only node, which covers both refused attempts.
            Assert.DoesNotContain(Connections.All, connection => connection.FromNodeId == node.Id);
            Assert.Equal(drawn, graph.connections.Count);
        }

        [Fact]
        public void NamesKeepOnlyTheCharactersTheValidatorAccepts()
        {
            OpenEditor();
            RadialMenu(Nodes.Single(), RadialButtonActionType.Edit);
            Type("Guard <#1>!");
            SaveAs("../a:b");

            Assert.Equal("Guard 1", Nodes.Single().Label);
            // Angle brackets, # and ! are dropped from the label, and the path separators and
            // colon from the file name, leaving ab.graphml as the only file.
            Assert.Equal(new[] { "ab.graphml" }, Directory.GetFiles(SchemeSavesNames.SchemesDirectoryPath).Select(Path.GetFileName));
        }

        [Fact]
        public void AGraphWithoutEntryTakesAStateAsItsEntry()
        {
            OpenEditor();
            var entry = Level.Resolve<EntryNodeController>();
            Click(Editor, "_createNodeButton");
            RadialMenu(Nodes[0], RadialButtonActionType.Delete);
            Yes();
            // Deleting the first node moves the entry onto the remaining one; deleting that one
            // too leaves a graph Describe reports as having no entry.
            Assert.Equal(Nodes.Single().Id, entry.ConnectedPoint);
            RadialMenu(Nodes.Single(), RadialButtonActionType.Delete);
            Yes();
            Assert.Equal(" (no entry)", Describe(Graph()));

            // A save whose entry was lost outside the game: the first state becomes the entry.
            Click(Editor, "_createNodeButton");
            RadialMenu(Nodes.Single(), RadialButtonActionType.Edit);
            Type("Guard");
            SaveAs("Lost");
            var document = XDocument.Load(SavePath("Lost"));
            // Elements with an empty id or source attribute are removed and the file is rewritten,
            // so the load sees the save without them.
            document.Descendants().Where(e => (string)e.Attribute("id") == "" || (string)e.Attribute("source") == "").Remove();
            document.Save(SavePath("Lost"));
            Click(Editor, "_loadButton");
            Click(Field<List<SaveInfoView>>(Panel<LoadSchemaPanel>(), "_saveViews").Single(), "_clickButton");

            Assert.Equal(Nodes.Single().Id, entry.ConnectedPoint);
            // The entry is checked both in the editor and in the selected robot's Hsm, and the two
            // must agree.
            Assert.Equal(Selected.Robot.Hsm.Nodes.Single().ID, Selected.Robot.Hsm.EnterNode);
        }

        [Fact]
        public void ALinkOnAnEventTheUnitLacksLeavesTheSavesOtherLinks()
        {
            OpenEditor();
            TwoLinksIntoOneNode();
            string scheme = Describe(Graph());
            SaveAs("Unknown");
            var document = XDocument.Load(SavePath("Unknown"));
            // Only the first edge label naming Navigation.MoveCompleted is renamed, to an event
            // the unit doesn't have, so one link's event changes.
            var label = document.Descendants().First(e => e.Name.LocalName == "EdgeLabel" && e.Value.Contains("Navigation.MoveCompleted"));
            label.Value = label.Value.Replace("Navigation.MoveCompleted", "Nowhere.Signal");
            document.Save(SavePath("Unknown"));

            Click(Editor, "_loadButton");
            Click(Field<List<SaveInfoView>>(Panel<LoadSchemaPanel>(), "_saveViews").Single(), "_clickButton");
            // The link on the unknown event comes back on the editor's default event.
            Assert.Equal(scheme, Describe(Graph()));
        }

        [Fact]
        public void ACommandAddedToALinkWithFewerCommandsThanTheLastIsEditedInItsOwnPlace()
        {
            OpenEditor();
            // Two links lead into one node; scout's link gets two commands first, then gate's link
            // gets one, fewer than the last.
            var (scout, _, gate) = TwoLinksIntoOneNode();
            ClickConnection(Connections.All.Single(connection => connection.FromNodeId == scout.Id));
            Click(Editor, "_editButton");
            var panel = Panel<PanelConnectionEditor>();
            Click(panel, "_addCommandButton");
            PickCommand("Weapon", "Activate");
            Click(panel, "_addCommandButton");
            PickCommand("Weapon", "Activate");
            Click(panel, "_applyButton");

            var link = Connections.All.Single(connection => connection.FromNodeId == gate.Id);
            ClickConnection(link);
            Click(Editor, "_editButton");
            Click(panel, "_addCommandButton");
            PickCommand("Weapon", "Activate");
            // Exactly one command view must be active, the command just added, and it is selected
            // before Edit is pressed.
            Click(Field<List<IconsBlockView>>(panel, "_commandViews").Single(view => view.gameObject.activeSelf), "_button");
            Click(panel, "_editCommandButton");
            PickCommand("Scaner", "FindRivalByDistance", "max");
            Click(panel, "_applyButton");
            // The edited command replaces Weapon.Activate in its own place, so the link ends with
            // the single new command.
            Assert.Equal(new[] { "Scaner.FindRivalByDistance(max)" }, link.Commands.Select(Text));
        }
    }

    /// <summary>A save the game wrote before saves had metadata, found when the level starts beside a cut-off save.</summary>
    public class OlderSaveTests : EditorTest
    {
        /// <summary>
        /// File name of the save written without metadata; the test expects it gone from the saves
        /// folder and present in backups with .graphml added.
        /// </summary>
        private const string Legacy = "Autoborder_638000000000000000";

        /// <summary>
        /// Runs before the level starts so the level finds both files, the cut-off save and the
        /// older one.
        /// </summary>
        protected override void BeforeStart()
        {
            Directory.CreateDirectory(SchemeSavesNames.SchemesDirectoryPath);
            // Truncated XML; the load list must still hold only the migrated save, as Single below
            // requires.
            File.WriteAllText(SavePath("Cut"), "<graphml><graph");
            File.WriteAllText(SavePath(Legacy),
                "<graphml xmlns=\"http://graphml.graphdrawing.org/xmlns\" xmlns:y=\"http://www.yworks.com/xml/graphml\" SchemeName=\"Old\">" +
                "<graph edgedefault=\"directed\" id=\"G\"><node id=\"start\"><data key=\"d6\"><y:GenericNode configuration=\"com.yworks.bpmn.Event.withShadow\"><y:NodeLabel/></y:GenericNode></data></node>" +
                "<node id=\"n0\"><data key=\"d6\"><y:GenericNode><y:NodeLabel>Guard</y:NodeLabel><y:NodeLabel>entry/\nScaner.FindRivalByDistance(мин)</y:NodeLabel>" +
                "</y:GenericNode></data></node><edge source=\"start\" target=\"n0\"><data key=\"d10\"><y:PolyLineEdge><y:EdgeLabel/></y:PolyLineEdge></data></edge></graph></graphml>");
        }

        [Fact]
        public void ASaveFromAnOlderVersionIsMigratedAndLoads()
        {
            OpenEditor();
            Click(Editor, "_loadButton");
            var row = Field<List<SaveInfoView>>(Panel<LoadSchemaPanel>(), "_saveViews").Single();
            // The row takes its name from the file's SchemeName attribute, and the old file has
            // moved from the saves folder into backups.
            Assert.Equal("Old", row.Info.Name);
            Assert.False(File.Exists(SavePath(Legacy)));
            Assert.True(File.Exists(Path.Combine(SchemeSavesNames.BackupsDirectoryPath, Legacy + ".graphml")));

            Click(row, "_clickButton");
            // The loaded state keeps its entry command, with the argument in the form the current
            // editor expects.
            Assert.Equal("Guard: Scaner.FindRivalByDistance(min)", Describe(Graph()));
            // After migration the robot saves under the scheme name, not under the old file name.
            Assert.Equal(SavePath("Old"), Selected.Robot.SavePath);
        }
    }
}
