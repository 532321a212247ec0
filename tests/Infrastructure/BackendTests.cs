/*
 * Drives the backend client services end to end against a local test server. Each test builds a
 * fresh container through Services, resolves the authorization controller and the requests
 * wrapper, and pumps their UniTask work to completion with Run. ResetWorld separates phases that
 * stand for separate launches, so the checks after it rely only on what the services persisted.
 * Passing ClosedPort makes requests fail, which exercises the offline paths: cached lists,
 * built-in lists and activity files kept for later. StandInRequest seeds or reads server-side data
 * directly, without going through the client.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using CR.DataService;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Infrastructure.DataService;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;
using Xunit;

namespace Game.Tests.Infrastructure
{
    public class BackendTests : ProjectServicesTest
    {
        /// <summary>
        /// Builds a fresh container pointed at server and returns the two services most tests need;
        /// null means the local test server (Services uses server ?? StandIn). The container itself
        /// is dropped, so tests that need other services call Services directly.
        /// </summary>
        private static (IBackendAuthorizationController, IBackendRequestsWrapper) Backend(string server = null)
        {
            var container = Services(server);
            return (container.Resolve<IBackendAuthorizationController>(), container.Resolve<IBackendRequestsWrapper>());
        }

        [Fact]
        public void A_new_player_registers_and_its_token_is_reused_after_a_restart()
        {
            var (auth, _) = Backend();
            // Before any login the controller reports not authorized.
            Assert.False(auth.IsAuthorized);

            // With no stored credentials, TryAuthorizeAsync registers a new player; Run pumps
            // frames until the task ends and fails after 30 s.
            Assert.Equal(ELoginResult.Success, Run(auth.TryAuthorizeAsync(default)));
            BackendUserData user = auth.UserData;
            Assert.False(string.IsNullOrEmpty(user.Token));
            // The new player's id is persisted under the "playerID" prefs key, which is how a
            // later container finds the same player.
            Assert.True(PlayerPrefsStorage.TryGet("playerID", out string storedId) && storedId == user.UserId);
            ResetWorld();

            (auth, _) = Backend();
            // After the restart the controller is already authorized from persisted data before
            // any request, and logging in again must keep both the id and the token.
            Assert.True(auth.IsAuthorized);
            Assert.Equal(ELoginResult.Success, Run(auth.TryAuthorizeAsync(default)));
            Assert.Equal((user.UserId, user.Token), (auth.UserData.UserId, auth.UserData.Token));
        }

        [Fact]
        public void An_expired_token_is_issued_anew_for_the_same_player()
        {
            var container = Services();
            var auth = container.Resolve<IBackendAuthorizationController>();
            Run(auth.TryAuthorizeAsync(default));
            BackendUserData user = auth.UserData;
            string oldToken = user.Token;
            // Backdates the expiry by one second and saves the user under the backend data key, so
            // the next container loads an expired token.
            user.TokenExpiration = DateTime.UtcNow.AddSeconds(-1);
            container.Resolve<IDataService>().Save(SaveKeys.BackendDataNameKey, user);
            ResetWorld();

            // A token request that cannot reach the server keeps the player's credentials.
            (auth, _) = Backend(ClosedPort);
            // The refresh fails, yet UserData and the prefs id still name the same player, so a
            // later online attempt can reissue a token for that player.
            Assert.Equal(ELoginResult.Failure, Run(auth.TryAuthorizeAsync(default)));
            Assert.Equal(user.UserId, auth.UserData?.UserId);
            Assert.True(PlayerPrefsStorage.TryGet("playerID", out string storedId) && storedId == user.UserId);
            ResetWorld();

            (auth, _) = Backend();
            // An expired token counts as not authorized; the online login then issues a different
            // token for the unchanged user id.
            Assert.False(auth.IsAuthorized);
            Assert.Equal(ELoginResult.Success, Run(auth.TryAuthorizeAsync(default)));
            Assert.Equal(user.UserId, auth.UserData.UserId);
            Assert.NotEqual(oldToken, auth.UserData.Token);
        }

        [Fact]
        public void Refused_credentials_make_a_new_player_and_a_refused_token_gets_no_data()
        {
            // Seeds credentials the server does not know. Login reports Failure but still ends
            // authorized, as a newly registered player with a different id.
            PlayerPrefsStorage.Set("playerID", "unknown player");
            PlayerPrefsStorage.Set("playerSecret", "wrong secret");
            var (auth, requests) = Backend();

            Assert.Equal(ELoginResult.Failure, Run(auth.TryAuthorizeAsync(default)));
            Assert.True(auth.IsAuthorized);
            Assert.NotEqual("unknown player", auth.UserData.UserId);

            // A token the server never issued makes GetUserAsync return null rather than throw.
            auth.UserData.Token = "forged";
            Assert.Null(Run(requests.GetUserAsync(default)));
        }

        [Fact]
        public void User_progress_sent_to_the_server_comes_back()
        {
            var (_, requests) = Backend();

            // Progress is sent as a raw JSON string and comes back as the string value of the
            // user's progress field, not as a nested object.
            Run(requests.SendUserAsync("{\"level\":3}", default));

            var user = JObject.Parse(Run(requests.GetUserAsync(default)));
            Assert.Equal("{\"level\":3}", (string)user["progress"]);
        }

        [Fact]
        public void Lists_are_cached_until_a_forced_request()
        {
            // The server's award list is replaced before the first fetch and again after it. A
            // plain second fetch must return the same cached instance; only force: true reaches
            // the server and sees the entry with id 2.
            StandInRequest(HttpMethod.Put, "/awards", json: "[{\"id\":1,\"tradition_id\":1,\"award_level\":1,\"required_scores\":10}]");
            var (_, requests) = Backend();
            var awards = Run(requests.GetAwardsAsync(default));
            StandInRequest(HttpMethod.Put, "/awards", json: "[{\"id\":2,\"tradition_id\":1,\"award_level\":2,\"required_scores\":20}]");

            Assert.Same(awards, Run(requests.GetAwardsAsync(default)));
            Assert.Equal(2, Run(requests.GetAwardsAsync(default, force: true)).Single().Id);
        }

        [Fact]
        public void Traditions_and_tools_come_from_the_server_then_the_cache_offline_then_the_built_in_lists()
        {
            // Seeds two traditions, one tool (id 2) for tradition 1, none for tradition 3, and
            // award 7 for tool 2 at award_level 3 needing 50 scores.
            StandInRequest(HttpMethod.Put, "/traditions", json: "[{\"id\":1,\"name\":\"Builders\"},{\"id\":3,\"name\":\"Keepers\"}]");
            StandInRequest(HttpMethod.Put, "/traditions/1/instruments", json: "[{\"id\":2,\"tradition_id\":1,\"name\":\"Lamp\"}]");
            StandInRequest(HttpMethod.Put, "/traditions/3/instruments", json: "[]");
            StandInRequest(HttpMethod.Put, "/awards", json: "[{\"id\":7,\"instrument_id\":2,\"award_level\":3,\"required_scores\":50}]");
            (string[] traditions, string[] tools, ToolModel lamp) Load(string server)
            {
                var container = Services(server);
                var traditionsProvider = container.Resolve<ITraditionsProvider>();
                var toolsProvider = container.Resolve<IToolsProvider>();
                var auth = container.Resolve<IBackendAuthorizationController>();
                // Only the online run logs in and seeds this player's earned award and progress,
                // because those routes take the player's token.
                if (server == null)
                {
                    Run(auth.TryAuthorizeAsync(default));
                    StandInRequest(HttpMethod.Put, "/user-awards", auth.UserData.Token, "[{\"award_id\":7}]");
                    StandInRequest(HttpMethod.Put, "/user-progress", auth.UserData.Token,
                        "[{\"tradition_id\":1,\"instrument_id\":2,\"scores\":30,\"award_level\":2}]");
                }
                Run(traditionsProvider.InitializeAsync());
                Run(toolsProvider.InitializeAsync());
                // Returns the tradition names, the names of the tools GetTraditionTools gives for
                // BearID.Constructor, and the tool with id 2 (null if absent).
                return (traditionsProvider.Traditions.Select(t => t.Name).ToArray(),
                    toolsProvider.GetTraditionTools(BearID.Constructor).Select(t => t.Name).ToArray(),
                    toolsProvider.Tools.FirstOrDefault(t => t.Id == 2));
            }

            var online = Load(null);
            Assert.Equal(new[] { "Builders", "Keepers" }, online.traditions);
            Assert.Equal(new[] { "Lamp" }, online.tools);
            // The seeded progress (30 scores, award_level 2) makes tool 2 unlocked at level 2 with
            // 30 scores. NextScores 50 is the required_scores of award 7, the seeded level-3
            // award.
            Assert.Equal((true, 2, 30, 50), (online.lamp.IsUnlocked, online.lamp.Level, online.lamp.Scores, online.lamp.NextScores));
            ResetWorld();

            // Offline after an online run, the lists equal the online ones, so they come from what
            // that run persisted.
            var cached = Load(ClosedPort);
            Assert.Equal(online.traditions, cached.traditions);
            Assert.Equal(online.tools, cached.tools);
            ResetWorld();
            // With PlayerPrefs also cleared, offline loading falls back to the TraditionsDatabase
            // asset and a built-in tool list.
            PlayerPrefs.DeleteAll();

            var builtIn = Load(ClosedPort);
            Assert.Equal(Resources.Load<TraditionsDatabase>("Settings/TraditionsDatabase").Traditions.Select(t => t.Name), builtIn.traditions);
            Assert.Equal(new[] { "LED", "Copter" }, builtIn.tools);
        }

        [Fact]
        public void Stored_activity_is_sent_in_order_of_creation_and_then_deleted()
        {
            var (auth, requests) = Backend();
            // Each stored activity becomes a .data file under persistentDataPath/Activities; the
            // second one carries a session_time metric.
            requests.StoreActivityData("common.launch_game");
            requests.StoreActivityData("common.closing_game", new JObject { ["session_time"] = 5 });
            Assert.Equal(2, StoredActivities().Length);

            // Sending uploads every stored file and deletes it. The read-back is sorted by
            // creation_index, which must count 1 and 2 in storing order, and each entry must carry
            // a non-empty app_version.
            Run(requests.SendAllStoredActivity());

            Assert.Empty(StoredActivities());
            var sent = JArray.Parse(StandInRequest(HttpMethod.Get, "/activities", auth.UserData.Token))
                .OrderBy(a => (int)a["metrics"]["creation_index"]).ToArray();
            Assert.Equal(new[] { "common.launch_game", "common.closing_game" }, sent.Select(a => (string)a["context_id"]));
            Assert.Equal(new[] { 1, 2 }, sent.Select(a => (int)a["metrics"]["creation_index"]));
            Assert.Equal(5, (int)sent[1]["metrics"]["session_time"]);
            Assert.All(sent, a => Assert.False(string.IsNullOrEmpty((string)a["app_version"])));
        }

        [Fact]
        public void Artefacts_upload_directly_or_from_the_cache_with_their_activity()
        {
            var (auth, requests) = Backend();
            // A direct upload returns the artefact id; the stored copy reads back without the
            // newlines.
            string direct = Run(requests.UploadArtefact("<graphml>\n<node/>\n</graphml>", default));
            Assert.Equal("<graphml><node/></graphml>", StandInRequest(HttpMethod.Get, "/artefacts/" + direct, auth.UserData.Token));

            // StoreArtifactCache returns a file path, and the activity refers to it through an
            // artefact_path entry. Sending uploads that file, puts artefact_id in place of
            // artefact_path on the sent activity, and deletes the cache file.
            string cache = requests.StoreArtifactCache("<graphml id=\"cached\"/>");
            requests.StoreActivityData("unit.level0.stapler", null, null,
                new System.Collections.Generic.Dictionary<string, string> { ["artefact_path"] = cache });
            Run(requests.SendAllStoredActivity());

            var activity = JArray.Parse(StandInRequest(HttpMethod.Get, "/activities", auth.UserData.Token)).Single();
            Assert.Null(activity["artefact_path"]);
            Assert.Equal("<graphml id=\"cached\"/>",
                StandInRequest(HttpMethod.Get, "/artefacts/" + (string)activity["artefact_id"], auth.UserData.Token));
            Assert.False(File.Exists(cache));
        }

        [Fact]
        public void Talent_account_links_through_the_login_link_and_unlinks()
        {
            var container = Services();
            var talent = container.Resolve<ITalentAuthorizationController>();
            var auth = container.Resolve<IBackendAuthorizationController>();

            // Linking keeps the current backend player: TalentId is "talent-" plus that player's
            // id, and the last URL opened is the redirect-complete link.
            Assert.Equal(ELoginResult.Success, Run(talent.AuthorizeAsync(default)));
            string player = auth.UserData.UserId;
            Assert.Equal("talent-" + player, talent.TalentId);
            Assert.Equal("https://accounts.example/deeplink_redirect_complete", Application.LastOpenedURL);
            ResetWorld();

            // A new container still sees the link as authorized. Unlinking leaves the backend on a
            // different player id.
            container = Services();
            talent = container.Resolve<ITalentAuthorizationController>();
            Assert.True(talent.IsAuthorized);
            Assert.Equal(ELoginResult.Success, Run(talent.UnauthorizeAsync(default)));
            Assert.False(talent.IsAuthorized);
            Assert.NotEqual(player, container.Resolve<IBackendAuthorizationController>().UserData.UserId);
        }

        [Fact]
        public void Offline_requests_fail_quietly_and_stored_activity_waits_for_the_server()
        {
            // Offline, login fails and GetUserAsync and GetAwardsAsync return null instead of
            // throwing. SendAllStoredActivity keeps the file, and the next online container sends
            // it and deletes it.
            var (auth, requests) = Backend(ClosedPort);
            Assert.Equal(ELoginResult.Failure, Run(auth.TryAuthorizeAsync(default)));
            Assert.Null(Run(requests.GetUserAsync(default)));
            Assert.Null(Run(requests.GetAwardsAsync(default)));
            requests.StoreActivityData("common.launch_game");
            Run(requests.SendAllStoredActivity());
            Assert.Single(StoredActivities());
            ResetWorld();

            (_, requests) = Backend();
            Run(requests.SendAllStoredActivity());
            Assert.Empty(StoredActivities());
        }
    }
}
