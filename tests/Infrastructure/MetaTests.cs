using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using I2.Loc;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions;
using LORNEREX.Runtime.Data.Experience;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.TranslatorService;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;
using Xunit;

namespace Game.Tests.Infrastructure
{
    public class MetaTests : ProjectServicesTest
    {
        /// <summary>A level part the sender listens to: properties answer from the values given, events are kept to raise.</summary>
        public class Part<T> : DispatchProxy where T : class
        {
            /// <summary>
            /// Keyed by member name without its accessor prefix, so one entry serves as a
            /// property's answer or as an event's handler list.
            /// </summary>
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            public static T Of(params (string Name, object Value)[] values)
            {
                // DispatchProxy creates an object implementing T whose every member call goes to
                // Invoke; the values are then stored in that proxy's own dictionary.
                T part = Create<T, Part<T>>();
                foreach (var (name, value) in values)
                {
                    ((Part<T>)(object)part)._values[name] = value;
                }
                return part;
            }

            /// <summary>
            /// Throws if nothing was subscribed under that name, and fails the cast if the stored
            /// value is not an Action.
            /// </summary>
            public static void Raise(T part, string name) => ((Action)((Part<T>)(object)part)._values[name])();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                // Strips everything up to the first underscore: "get_Level" and "add_GameWin"
                // become "Level" and "GameWin", while a name without one stays whole, since
                // IndexOf gives -1 and the cut starts at 0.
                string name = method.Name.Substring(method.Name.IndexOf('_') + 1);
                if (method.Name.StartsWith("add_") || method.Name.StartsWith("remove_"))
                {
                    var current = _values.GetValueOrDefault(name) as Delegate;
                    // Subscriptions accumulate like a real event: two adds combine both handlers,
                    // and a remove takes out only the matching one.
                    _values[name] = method.Name.StartsWith("add_") ? Delegate.Combine(current, (Delegate)args[0]) : Delegate.Remove(current, (Delegate)args[0]);
                    return null;
                }
                // Unset members answer the type's default, e.g. 0 for an int and null for a
                // reference type or void.
                return _values.TryGetValue(name, out object value) ? value
                    : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        /// <summary>The bears as the start prepares them: traditions and tools first.</summary>
        private static IBearService Bears(DiContainer container)
        {
            // Traditions and tools are initialised before the bear service is resolved and
            // initialised, in the order the start uses.
            Run(container.Resolve<ITraditionsProvider>().InitializeAsync());
            Run(container.Resolve<IToolsProvider>().InitializeAsync());
            var bears = container.Resolve<IBearService>();
            bears.Initialize();
            return bears;
        }

        private static JObject[] Sent(IBackendAuthorizationController auth) =>
            JArray.Parse(StandInRequest(HttpMethod.Get, "/activities", auth.UserData.Token)).Cast<JObject>().ToArray();

        [Fact]
        public void Bears_are_selected_and_unlocked_and_keep_the_choices_across_a_restart()
        {
            var bears = Bears(Services(ClosedPort));
            Assert.Equal(new[] { BearID.Constructor, BearID.Programmer, BearID.Beekeeper }, bears.AllBears.OrderBy(b => b));
            Assert.Equal(new[] { ActiveAbilityID.Overload }, bears.GetInfo(BearID.Programmer).ActiveAbilities);
            Assert.All(bears.AllBears, bear => Assert.Contains(ToolID.LED, bears.GetInfo(bear).Tools));

            bears.SelectBear(BearID.Programmer);
            bears.ChangeGender(BearGender.Female);
            bears.UnlockActiveAbility(BearID.Programmer, ActiveAbilityID.MyWayOut);
            bears.LockPassiveAbility(BearID.Programmer, PassiveAbilityID.Cashback);
            // After the reset, the second container sees the selection, gender and ability changes
            // only if they were saved.
            ResetWorld();

            bears = Bears(Services(ClosedPort));
            Assert.Equal((BearID.Programmer, BearGender.Female), (bears.ProfileBear, bears.Gender));
            Assert.Equal(new[] { ActiveAbilityID.Overload, ActiveAbilityID.MyWayOut }, bears.Info.ActiveAbilities);
            Assert.Empty(bears.Info.PassiveAbilities);
        }

        [Fact]
        public void Bear_level_and_experience_come_from_the_server_progress_and_awards()
        {
            StandInRequest(HttpMethod.Put, "/awards", json:
                "[{\"id\":21,\"tradition_id\":2,\"award_level\":3,\"required_scores\":150},{\"id\":22,\"tradition_id\":9,\"award_level\":3}]");
            var container = Services();
            var auth = container.Resolve<IBackendAuthorizationController>();
            Run(auth.TryAuthorizeAsync(default));
            // Progress is stored per authorised user, so it can only be put after the token
            // exists.
            StandInRequest(HttpMethod.Put, "/user-progress", auth.UserData.Token,
                "[{\"tradition_id\":2,\"scores\":120,\"award_level\":3},{\"tradition_id\":9,\"scores\":5,\"award_level\":4}]");
            var bears = Bears(container);

            Run(bears.UpdateBearsExperience(default));
            Run(container.Resolve<ExperienceCalculator>().InitializeAsync(default));

            bears.SelectBear(BearID.Programmer);
            // The expected values match tradition 2's entries: scores 120 at award level 3 against
            // required_scores 150, and 120 / 150 = 0.8.
            Assert.Equal((3, 120, 150, 0.8f), (bears.Level, bears.Exp, bears.ExpForLevelUp, bears.ExpPercent));
            // No award names the Beekeeper's level: its need is the experience settings' level 1.
            Assert.Equal((1, 0, 100), (bears.GetInfo(BearID.Beekeeper).Level, bears.GetInfo(BearID.Beekeeper).Experience,
                bears.GetExpForLevelUp(BearID.Beekeeper)));
        }

        [Fact]
        public void Counters_persist_while_session_counters_last_one_run()
        {
            var statistics = Services(ClosedPort).Resolve<IStatistics>();
            // Increment returns the new total: the first call gives 1, this one 2, while the
            // session counter is separate and starts at 1.
            statistics.Increment("waves_completed");
            Assert.Equal(2, statistics.Increment("waves_completed"));
            Assert.Equal(1, statistics.IncrementSession("waves_completed"));
            statistics.ResetSession("waves_completed");
            Assert.Equal(0, statistics.GetSessionValue("waves_completed"));
            statistics.IncrementSession("abilities_used");
            ResetWorld();

            statistics = Services(ClosedPort).Resolve<IStatistics>();
            // The persistent counter is still 2 after the restart, but the session counter of
            // abilities_used, raised before the reset, starts at 0 again.
            Assert.Equal((2, 0), (statistics.GetValue("waves_completed"), statistics.GetSessionValue("abilities_used")));
        }

        [Fact]
        public void A_won_wave_becomes_wave_player_and_unit_activity_records_with_the_unit_s_behaviour()
        {
            var container = Services();
            var auth = container.Resolve<IBackendAuthorizationController>();
            Run(auth.TryAuthorizeAsync(default));
            string behaviour = Path.Combine(Application.persistentDataPath, "Stapler.graphml");
            // The unit's behaviour file must exist, since its content comes back later as the
            // uploaded artefact.
            File.WriteAllText(behaviour, "<graphml id=\"stapler\"/>");
            var wave = WaveStatisticData.NewEmpty();
            (wave.LevelIndex, wave.WaveIndex, wave.Tries) = (0, 2, 1);
            wave.PlayerStats[PlayerStats.DroneDamage] = 40;
            wave.UnitInfos["7"] = new StatisticsUnitInfo
            {
                Type = PlayerUnitType.Stapler, BehaviourPath = behaviour, GridPosition = new Vector2Int(3, 4)
            };
            wave.UnitStats["7.Damage"] = 12;
            // With no values given, the battle proxy only collects subscriptions, which
            // sender.Initialize is expected to add for GameWin.
            var battle = Part<IBattle>.Of();
            var sender = container.Instantiate<MatchResultsSender>(new object[]
            {
                Resources.Load<MetricNameConfig>("Settings/MetricNameConfig"),
                Part<IWaveStatistics>.Of(("History", new List<WaveStatisticData> { wave })), Part<IWaveController>.Of(("Level", 0)),
                Part<IBearController>.Of(("CurrentBearId", BearID.Programmer)), battle,
                new GameObject(nameof(EnemySpawner)).AddComponent<EnemySpawner>()
            });
            sender.Initialize();

            // Raised on the player loop context so that asynchronous handlers continue with the
            // frames instead of blocking the test.
            OnPlayerLoop(() => Part<IBattle>.Raise(battle, nameof(IBattle.GameWin)));

            // Uploading is asynchronous; Until runs frames until the wave, player and unit records
            // (three in all) have arrived.
            Until(() => Sent(auth).Length == 3);
            var sent = Sent(auth).ToDictionary(a => (string)a["context_id"], a => a);
            Assert.Equal((0, 2, 1), ((int)sent["wave.programmer"]["metrics"]["level"], (int)sent["wave.programmer"]["metrics"]["wave"],
                (int)sent["wave.programmer"]["metrics"]["try"]));
            Assert.Equal(40, (int)sent["player.level0.programmer"]["metrics"]["drone_damage"]);
            JToken unit = sent["unit.level0.stapler"];
            Assert.Equal((12, 0, 3, 4), ((int)unit["metrics"]["damage"], (int)unit["metrics"]["isDefaultBehaviour"],
                (int)unit["metrics"]["position_x"], (int)unit["metrics"]["position_y"]));
            Assert.Equal("<graphml id=\"stapler\"/>", StandInRequest(HttpMethod.Get, "/artefacts/" + (string)unit["artefact_id"], auth.UserData.Token));
        }

        [Fact]
        public void The_translator_starts_in_russian_and_a_chosen_language_stays_for_the_next_start()
        {
            // Localisation state is reset so the default language comes from a fresh start, not
            // from an earlier test.
            LocalizationManager.StandInReset();
            var translator = Services(ClosedPort).Resolve<ITranslator>();
            Assert.True(translator.IsActiveLanguageRussian);
            Assert.Equal("Программист", translator.Get("Bear.Programmer"));
            int changes = 0;
            translator.LanguageChanged += () => changes++;

            // Each language switch raises LanguageChanged once, so after one next and two previous
            // steps the count is 3.
            translator.SelectNextLanguage();
            Assert.Equal(("English", "Programmer", 1), (translator.ActiveLanguage, translator.Get("Bear.Programmer"), changes));
            translator.SelectPreviousLanguage();
            // Two steps back from English, going through Russian, land on Chinese.
            translator.SelectPreviousLanguage();
            Assert.True(translator.IsActiveLanguageChinese);
            Assert.Equal(3, changes);
            // An unknown term returns an empty string.
            Assert.Equal(string.Empty, translator.Get("No.Such.Term"));
            ResetWorld();
            // Resetting localisation again means Chinese after the restart can only come from the
            // saved choice.
            LocalizationManager.StandInReset();

            Assert.True(Services(ClosedPort).Resolve<ITranslator>().IsActiveLanguageChinese);
        }
    }
}
