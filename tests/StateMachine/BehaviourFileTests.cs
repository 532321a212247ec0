/*
 * Reads and writes saved robot behaviours, which are GraphML files, through the RobotTest helpers
 * and the converters from its container. One test reads Patrol into HsmData, writes it to XML,
 * adds metadata, parses the text again and expects the same states and transitions back. Other
 * tests run the content translator over an older file and read a file that has no entry point. The
 * rest exercise the state-text, geometry and id helpers one at a time, and pin the exact messages
 * of parse errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;
using Xunit;

namespace Game.Tests.StateMachine
{
    public class BehaviourFileTests : RobotTest
    {
        /// <summary>
        /// The namespace of the graph editor's own elements, used here to find node and edge
        /// labels.
        /// </summary>
        private static readonly XNamespace Y = "http://www.yworks.com/xml/graphml";

        [Fact]
        public void A_saved_behaviour_reads_into_HsmData_and_is_written_back_with_its_metadata()
        {
            var hsm = Read(Patrol);

            Assert.Equal(("Patrol", "n0"), (hsm.Name, hsm.EnterNode));
            // Each line describes a state or a transition. Nested ids such as n1::n0 are indented
            // and carry their full path, and a state with no stored geometry reads 0,0 0x0.
            Assert.Equal(new[]
            {
                "n0 Watch 40,-20 120x60 | entry Timer.Start(2) Scaner.Stop() | Timer.Tick Counter.Add(1) | exit Timer.Stop()",
                "n0 -> n1 on Scaner.TargetAcquired [Counter.Value >= 2] Counter.Reset()",
                "n1 Fight 0,0 0x0 | entry Weapon.Activate() | exit ",
                "n1 -> n0 on TargetAnalyser.Lost [] ",
                "  n1::n0 Aim 60,100 80x40 | entry  | exit ",
                "  n1::n0 -> n1::n1 on Weapon.TargetEnteredRange [] ",
                "  n1::n1 Shoot 160,100 80x40 | entry  | exit Weapon.Stop()",
            }, Describe(hsm));

            // Saved as the scheme editor saves it.
            XDocument document = Container.Resolve<IHsmDataToXmlConvertor>().Convert(hsm);
            var metaData = Container.Resolve<IGraphMetaDataInjector>();
            metaData.SaveMetaData(document, new Dictionary<string, string> { ["platformVersion"] = "1.2.0", ["name"] = "Patrol" });
            // Parsing the written text means only what survives serialisation is compared.
            var saved = XDocument.Parse(document.ToString());
            var again = Container.Resolve<IXmlToHsmDataConvertor>().Convert(saved.Root);

            Assert.Equal(Describe(hsm), Describe(again));
            Assert.Equal((hsm.Name, hsm.EnterNode), (again.Name, again.EnterNode));
            // The metadata is read back from the parsed copy, so it is stored in the document
            // itself.
            Assert.Equal(new Dictionary<string, string> { ["platformVersion"] = "1.2.0", ["name"] = "Patrol" }, metaData.GetMetaData(saved));
        }

        [Fact]
        public void The_content_translator_brings_an_older_file_up_to_date_and_keeps_labels_it_cannot_read()
        {
            // The older file's labels use other names and parameter words. Process rewrites them
            // in place on the document.
            var old = XDocument.Parse(Graph("Old", "n0",
                Node("n0", "Search", "entry/\nScaner.FindRivalByDistance(мин)\nLED.TurnOn(красный)"),
                Node("n1", "Walk", "walk somewhere"),
                Edge("n0", "n1", "Timer.Tick/\n[МодульДвижения.ДистанцияПоПоследнейКоманде>3]")));

            Container.Resolve<IGraphContentProcessor>().Process(old);

            var labels = old.Descendants(Y + "NodeLabel").Select(label => label.Value).ToList();
            // A state's text label comes right after its name label. The translated text also
            // gains an exit/ line that the old text lacked.
            Assert.Equal(Lines("entry/", "Scaner.FindRivalByDistance(min)", "LED.TurnOn(red)", "exit/"), labels[labels.IndexOf("Search") + 1]);
            // A label that is not command text is kept exactly as it was.
            Assert.Equal("walk somewhere", labels[labels.IndexOf("Walk") + 1]);
            Assert.Equal(Lines("Timer.Tick/", "[Navigation.LastMoveDistance > 3]"), old.Descendants(Y + "EdgeLabel").First().Value);
        }

        [Fact]
        public void A_file_without_an_entry_point_has_no_start_and_keeps_all_its_states_whatever_was_read_before()
        {
            // yEd ids its entry point like the states.
            Read(Graph("Default", "n0", Node("n0", "Idle")).Replace("\"start\"", "\"n2\""));

            // The earlier Read, whose graph had an entry point, must not carry its enter node or
            // states over into this one.
            var hsm = Read("<graphml xmlns=\"http://graphml.graphdrawing.org/xmlns\" xmlns:y=\"http://www.yworks.com/xml/graphml\"><graph id=\"G\">" +
                           Node("n0", "Idle") + Node("n2", "Guard") + Edge("n2", "n0", "Timer.Elapsed/") + "</graph></graphml>");

            // With no entry point, EnterNode is empty rather than null, and every state is still
            // read.
            Assert.Equal("", hsm.EnterNode);
            Assert.Equal(new[] { "n0", "n2" }, hsm.Nodes.Select(state => state.ID));
        }

        [Fact]
        public void State_text_ids_and_geometry_read_and_write_in_the_editors_forms()
        {
            // Event lines ending in / sit between entry/ and exit/, and each one starts its own
            // block of commands.
            InnerCommands commands = StateParseHelper.Parse("entry/\r\nTimer.Start(1,5)\r\nScaner.TargetAcquired/\r\nWeapon.Activate()\r\n" +
                                                            "Timer.Elapsed/\r\nTimer.Reset()\r\nexit/\r\n");

            // Only events become keys, in the order they appear; entry and exit are not included.
            Assert.Equal(new[] { "Scaner.TargetAcquired", "Timer.Elapsed" }, commands.EventToCommandData.Keys);
            Assert.Equal(Lines("entry/", "Timer.Start(1,5)", "Scaner.TargetAcquired/", "Weapon.Activate()", "Timer.Elapsed/", "Timer.Reset()", "exit/"),
                StateToInnerTextHelper.Convert(commands));

            var names = new XmlNames();
            var node = new XElement(names.StateName, new XElement(names.Data, new XElement(names.GenericNode,
                new XElement(names.Geometry, new XAttribute("x", "12.5"), new XAttribute("y", "-3.7"), new XAttribute("width", "80"), new XAttribute("height", "40")))));
            StateMetaData meta = StateMetaDataParseHelper.Parse(node, names);
            Assert.Equal((12.5f, -3.7f, 80f, 40f), (meta.Position.x, meta.Position.y, meta.Size.x, meta.Size.y));
            XElement written = StateMetaDataParseHelper.Convert(meta, names);
            // Positions are written as whole numbers by truncation: 12.5 gives 12 and -3.7 gives
            // -3, not -4. A round trip can therefore move a state by less than one unit.
            Assert.Equal(("12", "-3"), (written.Attribute("x").Value, written.Attribute("y").Value));

            // Ancestry follows the :: parts of an id. n10::n0 does not count as under n1, even
            // though its text starts the same way.
            Assert.True(HsmUtility.IsParentOfNextState("n1", "n1::n0::n2"));
            Assert.False(HsmUtility.IsParentOfNextState("n1", "n10::n0"));
            // The depth is the number of :: parts: three for n1::n0::n2.
            Assert.Equal(3, HsmUtility.GetLayout("n1::n0::n2"));
        }

        [Fact]
        public void Parse_errors_are_reported_as_the_parser_and_the_modules_report_them()
        {
            // A command without a module and a dot is rejected while reading, with a message that
            // quotes it.
            Assert.Equal("dont find module name and command for TimerStart(1)",
                Assert.Throws<Exception>(() => Read(Graph("Typo", "n0", Node("n0", "Idle", "entry/\nTimerStart(1)")))).Message);
            Assert.Equal("dont find parameters", Assert.Throws<Exception>(() => StateParseHelper.Parse("exit/\nTimer.Stop")).Message);
            // Text that starts with no section header fails with an index error rather than a
            // message.
            Assert.Throws<ArgumentOutOfRangeException>(() => StateParseHelper.Parse("Timer.Start(1)"));
            Assert.Equal("inner test of transition have more then one condition",
                Assert.Throws<Exception>(() => StateParseHelper.ParseTransition("Timer.Tick/\n[Timer.Value > 1]\n[Counter.Value > 2]")).Message);

            // An unknown command is only caught when the behaviour runs on a unit that has the
            // module. The message names both the command and the module.
            var unit = CreateUnit("TimerModuleData");
            Assert.Equal("Can't find command Launch for module Timer",
                Assert.Throws<Exception>(() => Run(unit, Graph("Typo", "n0", Node("n0", "Idle", "entry/\nTimer.Launch(1)")))).Message);
        }
    }
}
