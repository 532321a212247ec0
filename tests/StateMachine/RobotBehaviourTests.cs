/*
 * Runs behaviours on robot units built by RobotTest and checks what the robot's state machine
 * does. HsmData is turned into a tree of State objects rooted at Main and then back again. Graphs
 * are run on units with the module data given, and the tests step frames and compare the unit's
 * log and the printed debug messages in full, so the order of enter, transition and exit entries
 * is what is tested. The last test drives one Module directly with Step commands to check its
 * command queue.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.HSM;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Weapon;
using UnityEngine;
using Xunit;

namespace Game.Tests.StateMachine
{
    public class RobotBehaviourTests : RobotTest
    {
        [Fact]
        public void HsmData_becomes_the_robots_state_tree()
        {
            var unit = CreateUnit();
            var hsm = Read(Patrol);

            // The conversion needs the unit's robot as well as the data, and wraps the top-level
            // states under a root with the id Main.
            State root = Container.Resolve<IHsmDataToStateConvertor>().Convert(hsm, unit.Robot);

            Assert.Equal("Main", root.ID);
            Assert.Equal(new[] { "n0 Watch", "n1 Fight" }, root.ChildStates.Select(state => state.ID + " " + state.Label));
            Assert.Equal(new[] { "n1::n0 Aim", "n1::n1 Shoot" }, root.ChildStates.Last().ChildStates.Select(state => state.ID + " " + state.Label));
            // Single means Watch is expected to have exactly one outgoing transition, with its
            // condition kept as Parameters.
            Transition toFight = root.ChildStates.First().Transition.Single();
            Assert.Equal(("Scaner.TargetAcquired", "n1", "Fight", "Counter.Value >= 2"),
                (toFight.EventId, toFight.NextStateId, toFight.NextStateLabel, toFight.Parameters));
            // Every command and transition is in the tree: read back, it is the behaviour again.
            Assert.Equal(Describe(hsm, false), Describe(Container.Resolve<IStateToHsmDataConvertor>().Convert(root), false));
        }

        [Fact]
        public void The_robot_enters_its_start_state_and_an_event_moves_it_on_with_exit_transition_and_enter_commands_in_order()
        {
            var unit = CreateUnit("TimerModuleData");
            // The entry starts a 0.5 timer; its Elapsed event drives the only transition.
            Run(unit, Graph("Wait", "n0",
                Node("n0", "Wait", "entry/\nTimer.Start(0.5)\nexit/\nDebug.DebugMessage(leave Wait)"),
                Node("n1", "Go", "entry/\nDebug.DebugMessage(enter Go)"),
                Edge("n0", "n1", "Timer.Elapsed/\nDebug.DebugMessage(on the way)")));

            // The first 20 frames stay in Wait, and by 40 frames the timer has elapsed.
            Frames(20);
            Assert.Equal(new[] { "ENTER STATE Wait" }, Log(unit));
            Frames(20);
            // The transition is logged before Wait exits. Printed shows the order of the commands:
            // Wait's exit command, then the transition's own command, then Go's entry.
            Assert.Equal(new[] { "ENTER STATE Wait", "TRANSITION n0:n1 ON Timer.Elapsed TO Go", "EXIT STATE Wait", "ENTER STATE Go" }, Log(unit));
            Assert.Equal(new[] { "leave Wait", "on the way", "enter Go" }, Printed);

            // Stopping the machine exits the current state and logs that exit.
            unit.Robot.StopStateMachine();
            Assert.Equal("EXIT STATE Go", Log(unit).Last());
        }

        [Fact]
        public void An_enemy_found_by_the_sensor_becomes_the_target_and_fires_the_transition()
        {
            var unit = CreateUnit("SensorModuleData");
            foreach (var area in unit.GetComponentsInChildren<VisibleArea>(true))
            {
                // Sets the radius on every visible area, inactive ones included, so the distances
                // below decide detection.
                area.SetDetectRadius(5);
            }
            // At 20 units the rival is outside the radius of 5, so Search holds. Moved to 3, it is
            // inside and gets found.
            Enemy rival = CreateEnemy(new Vector3(20, 0, 0));
            Run(unit, Graph("Hunt", "n0",
                Node("n0", "Search", "entry/\nScaner.FindRivalByDistance(min)"),
                Node("n1", "Attack"),
                Edge("n0", "n1", "Scaner.TargetAcquired/")));

            Frames(30);
            Assert.Equal(new[] { "ENTER STATE Search" }, Log(unit));
            rival.transform.position = new Vector3(3, 0, 0);
            Frames(30);

            Assert.Equal("ENTER STATE Attack", Log(unit).Last());
            Assert.Same(rival, unit.Robot.TargetUnit);
        }

        [Fact]
        public void A_counter_reaching_its_value_fires_the_transition_while_a_failing_condition_keeps_the_state()
        {
            var unit = CreateUnit("TimerModuleData", "CounterModuleData");
            // Timer.Tick/ is handled inside the state. As the values below show, Counter.Add()
            // with no argument adds 1 per tick.
            Run(unit, Graph("Count", "n0",
                Node("n0", "Count", "Timer.Tick/\nCounter.Add()"),
                Node("n1", "Done"),
                Edge("n0", "n1", "ChangeVariable/\n[Counter.Value >= 3]")));

            // After 30 frames two ticks have come, so the value is 2. The >= 3 condition keeps the
            // state, and the ticks are logged as events received in the current state.
            Frames(30);
            unit.Robot.TryGetLocalVariable("Counter.Value", out float value);
            Assert.Equal(2, value);
            Assert.Equal(new[] { "ENTER STATE Count", "RECEIVE EVENT IN CURRENT STATE Timer.Tick", "RECEIVE EVENT IN CURRENT STATE Timer.Tick" }, Log(unit));

            // The third tick brings the value to 3, so the condition passes and Done is entered.
            Frames(15);
            unit.Robot.TryGetLocalVariable("Counter.Value", out value);
            Assert.Equal(3, value);
            Assert.Equal("ENTER STATE Done", Log(unit).Last());
        }

        [Fact]
        public void A_nested_state_enters_its_first_sub_state_and_moves_between_its_children_without_leaving()
        {
            var unit = CreateUnit("TimerModuleData");
            Run(unit, Graph("Fight", "n1",
                Group("n1", "Fight", "entry/\nTimer.Start(0.2)", Node("n1::n0", "Aim"), Node("n1::n1", "Shoot")),
                Edge("n1::n0", "n1::n1", "Timer.Elapsed/")));

            // Entering the group enters its first child straight away, with no frame stepped.
            Assert.Equal(new[] { "ENTER STATE Fight", "ENTER STATE Aim" }, Log(unit));
            Frames(20);
            // A move between siblings exits only Aim; Fight stays entered and is not logged again.
            Assert.Equal(new[] { "ENTER STATE Fight", "ENTER STATE Aim", "TRANSITION n1::n0:n1::n1 ON Timer.Elapsed TO Shoot", "EXIT STATE Aim", "ENTER STATE Shoot" },
                Log(unit));
        }

        [Fact]
        public void A_transition_out_of_a_nested_state_exits_its_children_first()
        {
            var unit = CreateUnit("TimerModuleData");
            Run(unit, Graph("Retreat", "n1",
                Group("n1", "Fight", "entry/\nTimer.Start(0.2)\nexit/\nDebug.DebugMessage(leave Fight)",
                    Node("n1::n0", "Aim", "exit/\nDebug.DebugMessage(leave Aim)")),
                Node("n2", "Rest"),
                Edge("n1", "n2", "Timer.Elapsed/")));

            Frames(20);

            // Leaving the group exits the child before the group, and both exit commands print in
            // that order.
            Assert.Equal(new[] { "ENTER STATE Fight", "ENTER STATE Aim", "TRANSITION n1:n2 ON Timer.Elapsed TO Rest", "EXIT STATE Aim", "EXIT STATE Fight", "ENTER STATE Rest" },
                Log(unit));
            Assert.Equal(new[] { "leave Aim", "leave Fight" }, Printed);
        }

        [Fact]
        public void A_module_runs_its_commands_one_after_another_and_its_stop_command_drops_the_waiting_ones()
        {
            var started = new List<string>();
            var aim = new Step("Aim", started);
            var fire = new Step("Fire", started);
            // The module knows these three commands; AddCommand queues them by name.
            var weapon = new Module("Weapon", new ICommand[] { aim, fire, new StopAttack() });

            weapon.AddCommand("Aim", "");
            weapon.AddCommand("Fire", "");
            weapon.AddCommand("Aim", "");
            weapon.OnUpdate(0.1f);
            // Three commands are queued but only the first has started; the next starts only after
            // it is done and another update runs.
            Assert.Equal(new[] { "Aim" }, started);
            aim.IsDone = true;
            weapon.OnUpdate(0.1f);
            Assert.Equal(new[] { "Aim", "Fire" }, started);

            weapon.AddCommand("Stop", "");
            fire.IsDone = true;
            weapon.OnUpdate(0.1f);
            weapon.OnUpdate(0.1f);
            // Stop is queued behind the waiting Aim. Once Fire is done, later updates start
            // nothing more, so the second Aim is dropped.
            Assert.Equal(new[] { "Aim", "Fire" }, started);
        }

        /// <summary>
        /// A command that runs until the test ends it.
        /// </summary>
        private sealed class Step : ICommand
        {
            private readonly List<string> _started;

            public Step(string name, List<string> started)
            {
                Name = name;
                _started = started;
            }

            public string Name { get; }
            /// <summary>
            /// Takes no parameters, so the empty strings passed to AddCommand are enough.
            /// </summary>
            public EParameterType ParameterType => EParameterType.None;
            public bool IsDone { get; set; }

            /// <summary>
            /// Does nothing, so a step only finishes when the test sets IsDone.
            /// </summary>
            public void OnUpdate(float deltaTime)
            {
            }

            public void OnStart(string parameters)
            {
                // IsDone is reset here, so a reused Step runs again until the test marks it done.
                IsDone = false;
                _started.Add(Name);
            }
        }
    }
}
