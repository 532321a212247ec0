/*
 * Checks the game's start-up path: taking over the former game's prefs and schemes, upgrading and
 * loading encrypted saves, counting launches and sending analytics. The constructor hooks
 * Debug.Logged so every logged analytics send is appended to _analytics, which the tests read as
 * the record of what was sent and in what order. Start points the backend URL settings at StandIn,
 * starts the host on the player loop and waits for the given launch event, and SentContexts asks
 * that backend which activity contexts the client posted. Between steps, ResetWorld is followed by
 * fresh services or a fresh Start, and the assertions after it expect whatever was saved before it
 * to be read back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using BRAMENEX.DeviceInfoService;
using CR.DataService;
using Host;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Infrastructure.DataService;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.Statistics;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Zenject;
using Xunit;

namespace Game.Tests.Infrastructure
{
    public class StartupTests : ProjectServicesTest
    {
        /// <summary>
        /// Payloads of the analytics sends logged since this instance was built, in log order; each
        /// entry starts with the event name, e.g. "FirstEditorOpen with parameters ...".
        /// </summary>
        private readonly List<string> _analytics = new List<string>();

        public StartupTests()
        {
            // Messages without the send marker are ignored; for the rest only the text after the
            // marker is kept, which is why the tests match entries with StartsWith on the event
            // name.
            Debug.Logged += (type, message) =>
            {
                const string sent = "[Analytics]</color> Send event ";
                // An ordinal search keeps the match independent of the current culture.
                int at = message.IndexOf(sent, StringComparison.Ordinal);
                if (at >= 0)
                {
                    _analytics.Add(message.Substring(at + sent.Length));
                }
            };
        }

        /// <summary>Starts the game as Program does (the backend settings pointed at this run's stand-in).</summary>
        private DiContainer Start(string launchEvent)
        {
            // The settings asset is loaded and its UrlSettings are filled so the test, news,
            // awards and activities requests all go to the URL in StandIn.
            var settings = Resources.Load<BackendServerSettings>("Settings/BackendServerSettings");
            Data.Populate(settings, new JObject { ["UrlSettings"] = JObject.FromObject(new
            {
                TestServerUrl = StandIn, NewsServerUrl = StandIn, AwardsTestServerUrl = StandIn, ActivitiesTestServerUrl = StandIn
            }) });
            // GameHost.Start has to run inside the player loop; it begins at the main menu scene.
            OnPlayerLoop(() => GameHost.Start(AssetName.Scene.MainMenu));
            // Blocks until the launch event is logged; callers pass "FirstGameOpen" on empty saves
            // and "NextGameOpen" after a previous start, so the wait also proves which of the two
            // was sent.
            Until(() => _analytics.Any(e => e.StartsWith(launchEvent)));
            // The project-wide container is returned so tests resolve the same services the
            // running game uses.
            return ProjectContext.Instance.Container;
        }

        /// <summary>
        /// Returns the context ids of the activities the backend holds for the current user, e.g.
        /// "common.launch_game"; before authorization it returns an empty array instead of
        /// querying, so an Until around it keeps polling until the client has logged in and posted.
        /// </summary>
        private static string[] SentContexts(DiContainer project)
        {
            var auth = project.Resolve<IBackendAuthorizationController>();
            return auth.IsAuthorized
                ? JArray.Parse(StandInRequest(HttpMethod.Get, "/activities", auth.UserData.Token)).Select(a => (string)a["context_id"]).ToArray()
                : new string[0];
        }

        [Fact]
        public void The_start_migrates_and_loads_the_saves_counts_launches_and_reports_each_session()
        {
            // A first start on empty saves must send FirstGameOpen, set the migration flag, create
            // the player save and count one launch.
            var project = Start("FirstGameOpen");
            Assert.True(PlayerPrefs.HasKey(ApiaryDefenceSavesMigrator.MigrationCompletedFlag));
            Assert.True(project.Resolve<IDataService>().TryGet(SaveKeys.PlayerSaveNameKey, out PlayerInfo _));
            Assert.Equal(1, project.Resolve<IStatistics>().GetValue("app_launch"));
            Until(() => SentContexts(project).Contains("common.launch_game"));
            // Lets the first session run 400 frames on the player loop before the world is reset.
            OnPlayerLoop(() => Frames(400));
            ResetWorld();

            // The second start on the same saves must send NextGameOpen; its payload carries the
            // launch count, now 2, and FirstGameOpen must still appear only once across both
            // starts.
            project = Start("NextGameOpen");
            Assert.Contains("\"AppLaunch\": \"2\"", _analytics.Single(e => e.StartsWith("NextGameOpen")));
            Assert.Single(_analytics, e => e.StartsWith("FirstGameOpen"));
            // A GameExit event is expected after the restart, reporting zero waves completed
            // because no wave was played.
            Until(() => _analytics.Any(e => e.StartsWith("GameExit")));
            Assert.Contains("\"WavesCompletedInSession\": \"0\"", _analytics.Single(e => e.StartsWith("GameExit")));
            Until(() => SentContexts(project).Contains("common.closing_game"));
        }

        [Fact]
        public void One_time_events_are_sent_once_across_restarts_with_the_common_parameters()
        {
            // With services built on ClosedPort no player id is known, so the common parameters
            // carry "PlayerId": "null".
            Services(ClosedPort).Resolve<IAnalyticsController>().TrySendUniqueCustomEvent(AnalyticEventType.FirstEditorOpen);
            ResetWorld();
            var analytics = Services(ClosedPort).Resolve<IAnalyticsController>();
            // After ResetWorld the unique event was already recorded, so this second
            // TrySendUniqueCustomEvent must log nothing; of the three sends only two entries
            // appear.
            analytics.TrySendUniqueCustomEvent(AnalyticEventType.FirstEditorOpen);
            analytics.SendCustomEvent(AnalyticEventType.OpenEditor, addCommonParams: false);

            Assert.Equal(2, _analytics.Count);
            Assert.StartsWith("FirstEditorOpen with parameters", _analytics[0]);
            Assert.Contains("\"PlayerId\": \"null\"", _analytics[0]);
            Assert.Contains($"\"AppInstallVersion\": \"{UnityWebRequestHelper.ClientVersionValue}\"", _analytics[0]);
            // OpenEditor was sent with addCommonParams false, so its parameter object is empty.
            Assert.EndsWith("{}", _analytics[1]);
        }

        [Fact]
        public void Saves_of_older_versions_are_brought_up_to_date_once_on_load()
        {
            // Marking the former game's migration as done, which the last test shows makes Migrate
            // do nothing, leaves only the save upgrade to exercise.
            PlayerPrefs.SetInt(ApiaryDefenceSavesMigrator.MigrationCompletedFlag, 1);
            var encryption = Services(ClosedPort).Resolve<IEncryptionService>();
            // Builds a save as older versions wrote it: JsonDataEncoder output whose type names
            // are then rewritten to the older assembly and namespace spellings, so loading must
            // map them back.
            string old = new JsonDataEncoder().Encode(new Dictionary<string, object>
            {
                ["DeviceInfo"] = new DeviceInfo("old device"),
                ["AnalyticsSave"] = new AnalyticsSaveData { SavedEvents = new List<AnalyticEventType> { AnalyticEventType.FirstGameOpen } },
                ["Launcher"] = "org.privomex.berloga",
                ["WaveStatisticsHistory"] = new List<int> { 1 },
                [SaveKeys.BackendDataNameKey] = new BackendUserData { UserId = "old player" },
                [SaveKeys.PlayerSaveNameKey] = new PlayerInfo { CurrentBear = BearID.Programmer },
                ["AchievementData"] = new AchievementData { ShouldShowEngagementNotification = true },
            })
                .Replace($"\"{typeof(DeviceInfo).FullName}, Game\"",
                    "\"LORNEREX.Runtime.Infrastructure.DeviceInfoService.DeviceInfo, BB_Runtime, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null\"")
                .Replace("LORNEREX.Runtime.Analytics.", "LORNEREX.Runtime.CustomAnalytics.");
            (string encrypted, string iv) = encryption.Encrypt(old, null);
            // The encrypted save and its IV go under the prefs keys DataService reads at load.
            PlayerPrefs.SetString(DataService.StoragePrefsKey, encrypted);
            PlayerPrefs.SetString(DataService.IvPrefsKey, iv);
            // The next Services call starts from the prefs written above.
            ResetWorld();

            var container = Services(ClosedPort);
            var saves = container.Resolve<IDataService>();
            // DeviceInfo saved under its old type name still loads with its id.
            Assert.Equal("old device", container.Resolve<IDeviceInfoProvider>().Info.Id);
            Assert.True(saves.TryGet("AnalyticsSave", out AnalyticsSaveData analytics) && analytics.SavedEvents.Single() == AnalyticEventType.FirstGameOpen);
            // The upgrade replaces the old launcher id with the new one.
            Assert.True(saves.TryGet("Launcher", out string launcher) && launcher == "org.privomex.apiarydefence");
            // The upgrade drops the old wave history and the old backend user data.
            Assert.False(saves.TryGet("WaveStatisticsHistory", out object _));
            Assert.False(saves.TryGet(SaveKeys.BackendDataNameKey, out object _));
            // The old PlayerInfo.CurrentBear becomes BearsData.ProfileBear, and the Beekeeper's
            // active abilities gain MyWayOut.
            Assert.True(saves.TryGet(SaveKeys.BearsDataNameKey, out BearsData bears) && bears.ProfileBear == BearID.Programmer);
            Assert.Contains(ActiveAbilityID.MyWayOut, bears.Infos[BearID.Beekeeper].ActiveAbilities);
            // AchievementData is moved to the AchievementsData key with its flag kept and the old
            // key removed.
            Assert.True(saves.TryGet("AchievementsData", out AchievementsData achievements) && achievements.ShouldShowEngagementNotification);
            Assert.False(saves.TryGet("AchievementData", out object _));

            // Values written after the upgrade must survive the next load, including the one only
            // Set before the Save, showing the upgrade does not run and drop them again.
            saves.Set("WaveStatisticsHistory", new List<int> { 2 });
            saves.Save(SaveKeys.BackendDataNameKey, new BackendUserData { UserId = "new player" });
            ResetWorld();
            saves = Services(ClosedPort).Resolve<IDataService>();
            Assert.True(saves.TryGet("WaveStatisticsHistory", out List<int> history) && history.Single() == 2);
            Assert.True(saves.TryGet(SaveKeys.BackendDataNameKey, out BackendUserData user) && user.UserId == "new player");
        }

        [Fact]
        public void The_former_game_s_prefs_identity_and_schemes_are_taken_over_once()
        {
            // A fake HOME holds the former game's prefs file and a separate folder holds its user
            // schemes.
            string home = Path.Combine(DataRoot, "home");
            string oldPrefs = Path.Combine(home, ".config", "unity3d", "privomex", "Защита пасеки");
            string oldSchemes = Path.Combine(DataRoot, "apps", "Защита пасеки", "UserSchemes");
            Directory.CreateDirectory(oldPrefs);
            Directory.CreateDirectory(oldSchemes);
            // String prefs in this prefs file are written as Base64 of their UTF-8 bytes, so Text
            // encodes each value that way.
            static string Text(string value) => Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
            // Besides the identity, the int and the float, a Stapler_ pref maps the scheme file of
            // the same name to its display name.
            File.WriteAllText(Path.Combine(oldPrefs, "prefs"), "<unity_prefs version_major=\"1\" version_minor=\"1\">\n" +
                $"<pref name=\"playerID\" type=\"string\">{Text("old player")}</pref>\n" +
                $"<pref name=\"playerSecret\" type=\"string\">{Text("old secret")}</pref>\n" +
                $"<pref name=\"Stapler_638000000000000000\" type=\"string\">{Text("My stapler")}</pref>\n" +
                "<pref name=\"Volume\" type=\"int\">7</pref>\n<pref name=\"Music\" type=\"float\">0.5</pref>\n</unity_prefs>\n");
            File.WriteAllText(Path.Combine(oldSchemes, "Stapler_638000000000000000.graphml"),
                "<graphml xmlns=\"http://graphml.graphdrawing.org/xmlns\"><graph id=\"G\"><node id=\"n0\"/></graph></graphml>");
            RunScene(GameHost.Installer(typeof(BRAMENEX.LogService.LogServiceInstaller)));
            string savedHome = Environment.GetEnvironmentVariable("HOME");
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("ru");
            // HOME leads the migrator to the fake old prefs, and GAME_PERSISTENT_DATA moves the
            // new persistent data path under DataRoot.
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", Path.Combine(DataRoot, "apps", "LORNEREX"));
            try
            {
                ApiaryDefenceSavesMigrator.Migrate();

                // Int and float prefs are copied with their types and values.
                Assert.Equal((7, 0.5f), (PlayerPrefs.GetInt("Volume"), PlayerPrefs.GetFloat("Music")));
                Assert.True(PlayerPrefsStorage.TryGet("playerID", out string id) && id == "old player");
                // The scheme file is renamed to its display name from the pref, "My
                // stapler.graphml", and its content gains the date built from the ticks in its old
                // name.
                string scheme = Path.Combine(Application.persistentDataPath, "UserSchemes", "My stapler.graphml");
                string migrated = File.ReadAllText(scheme);
                Assert.Contains("Stapler", migrated);
                Assert.Contains(new DateTime(638000000000000000).ToString(CultureInfo.InvariantCulture), migrated);
                Assert.True(PlayerPrefs.HasKey(ApiaryDefenceSavesMigrator.MigrationCompletedFlag));

                // Deleting the migrated scheme and migrating again must not recreate it, since the
                // flag set by the first run stops a second one.
                File.Delete(scheme);
                ApiaryDefenceSavesMigrator.Migrate();
                Assert.False(File.Exists(scheme));
            }
            finally
            {
                // The culture and HOME get their saved values back, while GAME_PERSISTENT_DATA is
                // set to DataRoot.
                CultureInfo.CurrentCulture = culture;
                Environment.SetEnvironmentVariable("HOME", savedHome);
                Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", DataRoot);
            }
        }
    }
}
