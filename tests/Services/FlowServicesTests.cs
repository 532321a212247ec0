/*
 * Tests each flow service on its own, in a scene built from its installers: the game state
 * machine, the scene loader running over the coroutine runner, the timer manager and the coroutine
 * runner. Callbacks append to lists, and whole lists are compared, so order is part of every
 * check. Time passes only through Frames and EngineLoop.RunUntil, which steps the loop until a
 * condition holds, up to a limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRAMENEX.CoroutineRunnerService;
using BRAMENEX.GameStateMachineService;
using BRAMENEX.LogService;
using BRAMENEX.SceneLoaderService;
using BRAMENEX.TimerService;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Xunit;

namespace Game.Tests.Services
{
    public class GameStateMachineTests : GameTest
    {
        /// <summary>
        /// Shared by all three states, so their entries and exits land in one ordered record.
        /// </summary>
        private readonly List<string> _calls = new List<string>();

        private class Menu : GameStateBase
        {
            private readonly List<string> _calls;
            /// <summary>
            /// The test keeps no reference to the states it builds, yet the machine can enter them
            /// afterwards. Constructing a state with the machine is therefore enough to make it
            /// enterable.
            /// </summary>
            public Menu(IGameStateMachine machine, List<string> calls) : base(machine) => _calls = calls;
            /// <summary>
            /// The base call comes first and receives onExit. The expected list shows the callback
            /// runs right after "exit menu".
            /// </summary>
            public override void Enter(Action onExit = null) { base.Enter(onExit); _calls.Add("enter menu"); }
            /// <summary>
            /// Menu records its exit before calling the base, which is why "exit menu" comes before
            /// "menu onExit".
            /// </summary>
            public override void Exit() { _calls.Add("exit menu"); base.Exit(); }
        }

        private class Level : PayloadGameStateBase<string, int>
        {
            private readonly List<string> _calls;
            public Level(IGameStateMachine machine, List<string> calls) : base(machine) => _calls = calls;
            public override void Enter(string scene, int level, Action onExit = null)
            {
                base.Enter(scene, level, onExit);
                _calls.Add($"enter {scene} {level}");
            }
        }

        private class Loading : PayloadGameStateBase<string>
        {
            private readonly List<string> _calls;
            public Loading(IGameStateMachine machine, List<string> calls) : base(machine) => _calls = calls;
            public override void Enter(string scene, Action onExit = null) { base.Enter(scene, onExit); _calls.Add($"load {scene}"); }
        }

        [Fact]
        public void States_are_entered_with_their_payloads_and_the_previous_one_exits_first()
        {
            var container = RunScene(Installer<LogServiceInstaller>(), Installer<GameStateMachineInstaller>());
            var machine = container.Resolve<IGameStateMachine>();
            new Menu(machine, _calls);
            new Level(machine, _calls);
            new Loading(machine, _calls);

            // Entering Loading exits Menu first and fires its onExit. Entering Level then exits
            // Loading, which records nothing on exit.
            machine.Enter<Menu>(() => _calls.Add("menu onExit"));
            machine.Enter<Loading, string>("Level");
            machine.Enter<Level, string, int>("Level", 2);

            Assert.Equal(new[] { "enter menu", "exit menu", "menu onExit", "load Level", "enter Level 2" }, _calls);
        }
    }

    public class SceneLoaderTests : GameTest
    {
        [Fact]
        public void Scenes_load_through_the_coroutine_runner_and_call_back_after_the_load()
        {
            var built = new List<string>();
            // The builder runs when the scene is loaded and records each build. MenuRoot gives
            // Menu some content of its own.
            SceneManager.RegisterSceneBuilder("Menu", () => { built.Add("Menu"); new GameObject("MenuRoot"); });
            SceneManager.RegisterSceneBuilder("Visuals", () => built.Add("Visuals"));
            var container = RunScene(Installer<CoroutineRunnerServiceInstaller>(), Installer<SceneLoaderServiceInstaller>());
            var loader = container.Resolve<ISceneLoader>();
            var loaded = new List<string>();

            loader.Load("Menu", () => loaded.Add(SceneManager.GetActiveScene().name));
            loader.LoadAdditional("Visuals", () => loaded.Add("Visuals"));
            // Both loads complete asynchronously, so no callback has run before the loop is
            // stepped.
            Assert.Empty(loaded);
            EngineLoop.RunUntil(() => loaded.Count == 2, 20);

            Assert.Equal(new[] { "Menu", "Visuals" }, built);
            // The Menu callback reads the active scene, so this shows Menu was already active when
            // its callback ran.
            Assert.Equal("Menu", loaded[0]);
            Assert.True(SceneManager.GetSceneByName("Visuals").isLoaded);

            // Loading an additive scene that is already loaded calls back at once, inside the
            // call, and builds nothing again. That is why built still has two entries.
            loader.LoadAdditional("Visuals", () => loaded.Add("again"));
            Assert.Equal("again", loaded[2]);
            Assert.Equal(2, built.Count);
        }
    }

    public class TimerAndCoroutineTests : GameTest
    {
        [Fact]
        public void Timers_fire_in_order_of_their_time_as_the_fixed_steps_tick()
        {
            var timers = RunScene(Installer<TimerServiceInstaller>()).Resolve<ITimerManager>();
            var fired = new List<string>();
            // "late" is added first at 0.1, then two timers at 0.05. One of the 0.05 timers is
            // removed before anything runs and must never fire.
            timers.AddTimer(0.1f, () => fired.Add("late"));
            timers.AddTimer(0.05f, () => fired.Add("early"));
            var removed = timers.AddTimer(0.05f, () => fired.Add("removed"));
            timers.Remove(removed);

            // Nothing has fired after two frames; the loop then runs until both remaining timers
            // have fired.
            Frames(2);
            Assert.Empty(fired);
            EngineLoop.RunUntil(() => fired.Count == 2, 20);

            // "early" fires before "late" even though "late" was added first: the order comes from
            // the times, not from AddTimer.
            Assert.Equal(new[] { "early", "late" }, fired);
        }

        [Fact]
        public void ClearAll_drops_pending_timers()
        {
            var timers = RunScene(Installer<TimerServiceInstaller>()).Resolve<ITimerManager>();
            var fired = false;
            timers.AddTimer(0.02f, () => fired = true);
            // The timer is cleared before any frame runs, so ten frames later it still has not
            // fired.
            timers.ClearAll();
            Frames(10);

            Assert.False(fired);
        }

        [Fact]
        public void The_runner_runs_and_stops_coroutines_of_plain_classes()
        {
            var runner = RunScene(Installer<CoroutineRunnerServiceInstaller>()).Resolve<ICoroutineRunner>();
            var steps = 0;
            // Counts once per resumption and never ends on its own, so only StopCoroutine can halt
            // it.
            IEnumerator Count() { while (true) { steps++; yield return null; } }

            var coroutine = runner.StartCoroutine(Count());
            Frames(3);
            runner.StopCoroutine(coroutine);
            // stoppedAt is read right after stopping; later frames must not move steps past it.
            var stoppedAt = steps;
            Frames(3);
            // Stopping with null is expected to do nothing and not throw.
            runner.StopCoroutine(null);

            // The check uses at least three rather than exactly three, which allows for a step
            // when the coroutine starts as well as one per frame.
            Assert.True(stoppedAt >= 3);
            Assert.Equal(stoppedAt, steps);
        }
    }
}
