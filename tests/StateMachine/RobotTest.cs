using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LORNEREX.Runtime.Data;
using LORNEREX.Runtime.Data.UnitModule;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.Installers;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.Factory;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;
using UnityEngine.StandIn;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests.StateMachine
{
    /// <summary>
    /// The convertors as BootstrapInstaller.BindConvertors binds them and ModuleFactory as
    /// LevelInstaller.BindRobotServices binds it (those installer methods run on this container), plus
    /// the level's pause service and character factory a Robot is injected with. The behaviours
    /// database and the level's base (scene services of their own) are left out: no test uses them.
    /// </summary>
    public class RobotInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            RunGameBinding<BootstrapInstaller>("BindConvertors");
            RunGameBinding<LevelInstaller>("BindRobotServices");
            Container.Bind<PauseService>().AsSingle();
            Container.Bind<IGlobalEventBus>().To<GlobalEventBus>().AsSingle();
            Container.Bind<ICacheService>().To<CacheService>().AsSingle();
            Container.Bind<ICharacterFactory>().To<CharacterFactory>().AsSingle().WithArguments(new object[] { null });
            Container.Bind<PlayerBase>().FromInstance(null);
        }

        private void RunGameBinding<TInstaller>(string method) where TInstaller : MonoInstaller
        {
            var holder = new GameObject(typeof(TInstaller).Name);
            holder.SetActive(false);
            var installer = holder.AddComponent<TInstaller>();
            Container.Inject(installer);
            typeof(TInstaller).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, null);
            Object.DestroyImmediate(holder);
        }
    }

    /// <summary>
    /// Robots built as the level builds them (modules from the robot's module data), behaviours
    /// written inline as yEd graphml, under the culture the game sets at start.
    /// </summary>
    public abstract class RobotTest : GameTest
    {
        protected static readonly string Patrol = Graph("Patrol", "n0",
            Node("n0", "Watch", "entry/\nTimer.Start(2)\nScaner.Stop()\nTimer.Tick/\nCounter.Add(1)\nexit/\nTimer.Stop()", "40 -20 120 60"),
            Group("n1", "Fight", "entry/\nWeapon.Activate()",
                Node("n1::n0", "Aim", "", "60 100 80 40"),
                Node("n1::n1", "Shoot", "exit/\nWeapon.Stop()", "160 100 80 40")),
            Edge("n0", "n1", "Scaner.TargetAcquired/\n[Counter.Value >= 2]\nCounter.Reset()"),
            Edge("n1::n0", "n1::n1", "Weapon.TargetEnteredRange/"),
            Edge("n1", "n0", "TargetAnalyser.Lost/"));

        private const string EntryNode =
            "<node id=\"start\"><data key=\"d6\"><y:GenericNode configuration=\"com.yworks.bpmn.Event.withShadow\"><y:NodeLabel/></y:GenericNode></data></node>";

        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
        private readonly Action<LogType, string> _onLog;
        protected readonly DiContainer Container;
        /// <summary>
        /// What the Debug module's commands printed, in order.
        /// </summary>
        protected readonly List<string> Printed = new List<string>();

        protected RobotTest()
        {
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("ru");
            _onLog = (type, text) => { if (type == LogType.Log) Printed.Add(text); };
            Debug.Logged += _onLog;
            Container = RunScene(Installer<RobotInstaller>());
        }

        public override void Dispose()
        {
            Debug.Logged -= _onLog;
            CultureInfo.CurrentCulture = _culture;
            base.Dispose();
        }

        /// <summary>
        /// A player unit whose robot has the modules the given module data make ("TimerModuleData",
        /// ...), injected before it wakes as the container instantiates unit prefabs. The Debug
        /// module, which ModuleFactory makes only in the editor, is added as the editor has it.
        /// </summary>
        protected PlayerUnit CreateUnit(params string[] moduleData)
        {
            var go = new GameObject("Unit");
            go.SetActive(false);
            var unit = go.AddComponent<PlayerUnit>();
            Robot robot = unit.Robot;
            robot.gameObject.AddComponent<FindAllyComponent>();
            robot.gameObject.AddComponent<FindEnemyComponent>();
            // Unset references are the stand-in's placeholders: the robot's unit references start empty,
            // and robots placeholder parts made for themselves are no robots of this unit.
            Data.Populate(robot, "{\"TempEnemyUnit\":null,\"TempPlayerUnit\":null,\"_targetUnit\":null}");
            foreach (var stray in go.GetComponentsInChildren<Robot>(true).Where(other => other != robot))
            {
                Object.DestroyImmediate(stray);
            }
            Container.Inject(robot);
            go.SetActive(true);

            var robotData = ScriptableObject.CreateInstance<RobotData>();
            Data.Populate(robotData, "{\"Modules\":[" + string.Join(",", moduleData.Select(type => "{\"$type\":\"" + type + "\"}")) + "]}");
            var modules = Container.Resolve<ModuleFactory>().Create(robotData, unit, Container.Resolve<IGlobalEventBus>());
            var debug = ScriptableObject.CreateInstance<DebugModuleData>();
            modules.Add(debug.Name, debug.Create(unit, null));
            robot.InitializeModules(modules);
            return unit;
        }

        protected Enemy CreateEnemy(Vector3 position)
        {
            var go = new GameObject("Rival");
            go.SetActive(false);
            var enemy = go.AddComponent<Enemy>();
            go.transform.position = position;
            go.SetActive(true);
            Container.Resolve<ICharacterFactory>().Registry.RegisterEnemy(enemy);
            return enemy;
        }

        protected HsmData Read(string graphml) => Container.Resolve<IXmlToHsmDataConvertor>().Convert(graphml);

        protected void Run(PlayerUnit unit, string graphml)
        {
            unit.Robot.SetHsm(Read(graphml), false, "test.graphml");
            unit.Robot.LaunchStateMachine();
        }

        protected static List<string> Log(PlayerUnit unit) => unit.UnitLogger.GetLogs().ToList();

        /// <summary>
        /// A graph as yEd saves it: the entry point, its edge to the first state, states and edges.
        /// </summary>
        protected static string Graph(string name, string first, params string[] content) =>
            "<graphml xmlns=\"http://graphml.graphdrawing.org/xmlns\" xmlns:y=\"http://www.yworks.com/xml/graphml\" SchemeName=\"" + name + "\">" +
            "<graph edgedefault=\"directed\" id=\"G\">" + EntryNode + string.Concat(content) + Edge("start", first, "") + "</graph></graphml>";

        /// <summary>
        /// A state; geometry is "x y width height".
        /// </summary>
        protected static string Node(string id, string label, string commands = "", string geometry = null) =>
            "<node id=\"" + id + "\"><data key=\"d6\"><y:GenericNode>" + (geometry == null ? "" : Geometry(geometry.Split(' '))) +
            "<y:NodeLabel>" + label + "</y:NodeLabel><y:NodeLabel>" + commands + "</y:NodeLabel></y:GenericNode></data></node>";

        private static string Geometry(string[] values) =>
            $"<y:Geometry x=\"{values[0]}\" y=\"{values[1]}\" width=\"{values[2]}\" height=\"{values[3]}\"/>";

        protected static string Group(string id, string label, string commands, params string[] children) =>
            "<node id=\"" + id + "\" yfiles.foldertype=\"group\"><data key=\"d6\"><y:ProxyAutoBoundsNode><y:Realizers active=\"0\"><y:GroupNode>" +
            "<y:NodeLabel>" + label + "</y:NodeLabel><y:NodeLabel>" + commands + "</y:NodeLabel></y:GroupNode></y:Realizers></y:ProxyAutoBoundsNode></data>" +
            "<graph edgedefault=\"directed\" id=\"" + id + ":\">" + string.Concat(children) + "</graph></node>";

        protected static string Edge(string from, string to, string label) =>
            "<edge source=\"" + from + "\" target=\"" + to + "\"><data key=\"d10\"><y:PolyLineEdge><y:EdgeLabel>" + label +
            "</y:EdgeLabel></y:PolyLineEdge></data></edge>";

        /// <summary>
        /// One line per state (id, label, geometry, commands) and per transition, nested states indented.
        /// </summary>
        protected static List<string> Describe(HsmData hsm, bool geometry = true)
        {
            var lines = new List<string>();
            foreach (StateData state in hsm.Nodes)
            {
                var meta = state.MetaData;
                lines.Add(state.ID + " " + state.Label + (geometry ? $" {(int)meta.Position.x},{(int)meta.Position.y} {(int)meta.Size.x}x{(int)meta.Size.y}" : "") +
                          " | entry " + Commands(state.InnerCommands.Enter) +
                          string.Concat(state.InnerCommands.EventToCommandData.Select(pair => " | " + pair.Key + " " + Commands(pair.Value))) +
                          " | exit " + Commands(state.InnerCommands.Exit));
                lines.AddRange(state.Lines.Select(line => $"{line.FromNode} -> {line.ToNode} on {line.EventName} [{line.Condition}] {Commands(line.Commands)}"));
                if (state.IsGroup)
                {
                    lines.AddRange(Describe(state.SubHsmData, geometry).Select(line => "  " + line));
                }
            }
            return lines;
        }

        private static string Commands(IEnumerable<CommandData> commands) =>
            string.Join(" ", commands.Select(command => $"{command.Module}.{command.Command}({command.Parameters})"));

        /// <summary>
        /// Text as the writers put it: one line each, every line ended.
        /// </summary>
        protected static string Lines(params string[] lines) => string.Concat(lines.Select(line => line + Environment.NewLine));
    }
}
