/*
 * Walks all the game data through the translator and icons provider, with MissingLog catching
 * every "Can't find" or "not found" log. The data covers bears in both genders, abilities, tools,
 * achievements, levels, enemies, each unit's editor modules and every tutorial step. The lookups
 * are made through the same calls the game uses, and their return values are discarded; only the
 * log matters. The editor test does the same for the behaviour editor while building and saving a
 * scheme. Both tests read the log once at the end, so one assertion reports every missing key
 * together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRAMENEX.IconsService;
using Game.Tests.Level;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.TutorialSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// Every text and icon the game builds for the data it loads is in the data: the translator and the icons
    /// provider log a missing term or icon, and the log is read after the game's own key-building code has run.
    /// </summary>
    public class TranslationTests : LevelTest
    {
        /// <summary>
        /// The field is created with the test instance, so logging is captured from before the
        /// level starts.
        /// </summary>
        private readonly MissingLog _missing = new MissingLog();

        public override void Dispose()
        {
            // Unsubscribing first stops lines logged while the base class tears down from being
            // recorded.
            _missing.Dispose();
            base.Dispose();
        }

        [Fact]
        public void EveryTermAndIconOfTheDataIsThere()
        {
            StartLevel();
            var t = Scene.Resolve<ITranslator>();
            var icons = Scene.Resolve<IIconsProvider>();
            var data = Scene.Resolve<IStaticDataService>();
            var variants = Scene.Resolve<IActionVariantsProvider>();
            // Every bear lookup runs once for each of the two genders.
            var genders = new[] { BearGender.Male, BearGender.Female };

            foreach (var bear in data.Bears.Keys)
            foreach (var gender in genders)
            {
                t.GetBear(bear); t.GetBearName(bear, gender); t.GetBearNick(bear, gender); t.GetBearDescription(bear, gender);
                // The mini icon is asked for twice, once with the extra flag set to false, so both
                // of its variants are covered.
                icons.GetBear(bear, gender); icons.GetMiniBear(bear, gender); icons.GetMiniBear(bear, gender, false);
            }
            foreach (var (id, ability) in data.ActiveAbilities)
            {
                t.GetActiveAbilityName(id); t.GetActiveAbilityDescription(id); icons.GetActiveAbilityIcon(id); Parameters(t, ability);
            }
            foreach (var (id, ability) in data.PassiveAbilities)
            {
                t.GetPassiveAbilityName(id); t.GetPassiveAbilityDescription(id); icons.GetPassiveAbilityIcon(id); Parameters(t, ability);
            }
            foreach (var (id, tool) in data.Tools)
            {
                t.GetToolName(id); t.GetToolDescription(id); icons.GetToolIcon(id); Parameters(t, tool);
                // CreateTool may return null, and the tool is activated with no target so that any
                // text it builds on activation gets looked up.
                Scene.Resolve<IAbilityFactory>().CreateTool(id)?.Activate(null);
            }
            foreach (var id in data.Achievements.Keys)
            {
                t.GetAchievementName(id); t.GetAchievementDescription(id);
            }
            // Level names are looked up by index, from 0 up to the number of levels in the data.
            for (int level = 0; level < data.LevelsInfo.Count; level++)
                t.GetLevelName(level);
            // The None entry of the enemy table is skipped, since it names no enemy.
            foreach (var enemy in Scene.Resolve<EnemySpawner>().EnemyData.EnemyPrefabPairs.Where(pair => pair.Name != EnemyName.None))
            {
                t.GetEnemyName(enemy.Name); icons.Get(enemy.Name.ToString());
            }

            // Each unit of the data as the level builds it, its modules (and the tools') read as the editor's pickers read them.
            foreach (var config in data.GetUnitConfigs())
            {
                var type = config.PlayerUnitType;
                t.GetUnitName(type); t.GetUnitDescription(type); t.GetUnitAbilityName(type); t.GetUnitAbilityDescription(type);
                // ValidateGraphName gets an empty name, which covers the text a unit's default
                // graph name comes from.
                icons.Get(type.ToString()); icons.GetUnitAbilityIcon(type); t.ValidateGraphName("", type);
                // A real player unit is created from each config so the editor's pickers read that
                // unit's own modules.
                variants.PrepareInfoFor(Characters.CreatePlayerUnit<PlayerUnit>(config, Vector3.zero, Quaternion.identity));
                foreach (var (module, _) in variants.GetEventsModules(true))
                foreach (var (name, _) in variants.GetEventsForModule(module))
                    t.GetEventPseudoCode(module, name);
                foreach (var (module, _) in variants.GetCommandsModules())
                foreach (var (command, _) in variants.GetCommandsInModule(module))
                {
                    var parameter = variants.GetParameterType(module, command);
                    // DefaultIfEmpty makes a command with no variants still be asked once, using
                    // the tuple's default value.
                    foreach (var (value, _) in variants.GetParameterVariants(module, command).DefaultIfEmpty())
                        t.GetCommandPseudoCode(module, command, parameter, parameter.IsUserInputParameter() ? "1" : value);
                }
                foreach (var (module, _) in variants.GetVariablesModules())
                foreach (var (name, _) in variants.GetVariablesInModule(module))
                    t.GetConditionPseudoCode(module, "", name, "0", ">");
                // ToList forces the operations sequence to be enumerated, so any lookups it makes
                // inside actually run.
                variants.GetOperations().ToList();
            }
            // At least one unit's command modules must include LED, which shows the module walk
            // above found real modules.
            Assert.Contains(variants.GetCommandsModules(), module => module.name == "LED");

            // Every tutorial step of the data, told by each bear in each skin, as the tutorial shows it (text and voice line).
            var tutorial = Scene.Resolve<IDebugTutorialController>();
            foreach (var bear in data.Bears.Keys)
            foreach (var gender in genders)
            {
                // The tutorial's narrator is set to each bear and gender before every step is
                // shown again.
                Scene.Resolve<ITutorialController>().GetBear(gender, bear);
                foreach (var step in Scene.Resolve<ITutorialStepsDatabase>().All.Keys)
                {
                    // Each step is shown without its usual checks and given two frames to build
                    // its text and voice line.
                    tutorial.ShowStepUnchecked(step);
                    Frames(2);
                }
            }

            // A single assertion lists every missing term or icon in its failure message.
            _missing.AssertEmpty();
        }

        /// <summary>
        /// Looks up the display name of each of the ability's important settings.
        /// </summary>
        private static void Parameters(ITranslator t, AbilityStaticDataBase ability) =>
            ability.ImportantSettings.ForEach(name => t.GetAbilityParameterName(name));
    }

    /// <summary>The level and the editor opened on a unit, a rule added and the scheme saved under an empty name.</summary>
    public class EditorTranslationTests : Game.Tests.Editor.EditorTest
    {
        private readonly MissingLog _missing = new MissingLog();

        public override void Dispose()
        {
            _missing.Dispose();
            base.Dispose();
        }

        [Fact]
        public void TheEditorFindsItsTextsAndIconsAndAnEmptySaveNameTakesTheDefault()
        {
            OpenEditor();
            Click(Editor, "_createNodeButton");
            // Adds a rule from the Scaner's TargetAcquired event to its FindRivalByIntegrity
            // command, using the "min" variant.
            AddRule("Scaner", "TargetAcquired", "Scaner", "FindRivalByIntegrity", "min");
            Connect(Nodes[0], Nodes[1]);
            // The connection into the second node is opened in the connection editor and applied,
            // so the editor's connection texts are looked up too.
            ClickConnection(Connections.All.Single(link => link.ToNodeId == Nodes[1].Id));
            Click(Editor, "_editButton");
            Click(Panel<PanelConnectionEditor>(), "_applyButton");
            // Saving with an empty name must fall back to the default scheme name.
            SaveAs("");

            // Exactly one scheme file may exist, and it carries the default name.
            Assert.Equal(new[] { "Программа Автобордер.graphml" }, Directory.GetFiles(SchemeSavesNames.SchemesDirectoryPath).Select(Path.GetFileName));
            _missing.AssertEmpty();
        }
    }

    /// <summary>Records what the translator and the icons provider log as missing (a missing term or icon).</summary>
    internal sealed class MissingLog : IDisposable
    {
        /// <summary>
        /// Lines can be added from any thread that logs, so every write goes through a lock on the
        /// list.
        /// </summary>
        public readonly List<string> Lines = new List<string>();

        public MissingLog() => Debug.Logged += OnLogged;

        public void Dispose() => Debug.Logged -= OnLogged;

        private void OnLogged(LogType type, string message)
        {
            // Only messages containing one of these two phrases count as a missing term or icon.
            if (message.Contains("Can't find") || message.Contains("not found"))
                lock (Lines) Lines.Add(message);
        }

        /// <summary>
        /// The failure message joins every recorded line, one per row.
        /// </summary>
        public void AssertEmpty() => Assert.True(Lines.Count == 0, string.Join("\n", Lines));
    }
}
