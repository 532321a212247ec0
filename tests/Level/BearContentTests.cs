/*
 * Plays levels started from the lobby to check what the chosen bear brings: the Constructor's
 * damage boosts, the Beekeeper's copter and bear attack, and a level-up counted at the level's
 * end. Each test starts through StartFromLobby with a bear and a level index, clears tutorials,
 * buys a unit on Cell and drives waves through the LevelTest helpers. Named, ReturnedLobby and
 * CardNames read the UI back by child object names, and the lobby's ability cards show what the
 * bear has unlocked. Progress for the level-up test is put on the backend over HTTP with the
 * session's token before any wave is played.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.Elements;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Windows;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Level
{
    /// <summary>
    /// The bears' abilities and tools, the achievements' rewards and the experience levels, from a level started in the lobby.
    /// </summary>
    public class BearContentTests : LevelTest
    {
        private static readonly Vector2Int Cell = new Vector2Int(7, 2);

        /// <summary>
        /// Searches inactive children too and throws when no child has the name, so a renamed
        /// prefab field fails the test at once.
        /// </summary>
        private static T Named<T>(Component root, string name) where T : Component =>
            root.GetComponentsInChildren<T>(true).First(c => c.name == name);

        /// <summary>
        /// Polls for the lobby window for up to 20, keeping the found one in the captured variable.
        /// </summary>
        private static GameLobbyWindow ReturnedLobby()
        {
            GameLobbyWindow lobby = null;
            Assert.True(RunUntil(() => (lobby = Object.FindObjectOfType<GameLobbyWindow>()) != null, 20));
            return lobby;
        }

        /// <summary>
        /// Each card's label is its "_name" text, so the result can be compared with translated
        /// ability and tool names.
        /// </summary>
        private static string[] CardNames(GameLobbyWindow lobby) =>
            lobby.GetComponentsInChildren<AbilityCardView>().Select(card => Named<TMP_Text>(card, "_name").text).ToArray();

        private static ITranslator Translator => ProjectContext.Instance.Container.Resolve<ITranslator>();

        [Fact]
        public void The_Constructors_modernization_and_reserve_capacity_raise_the_units_damage_and_the_level_is_still_won()
        {
            StartFromLobby(BearID.Constructor, 0);
            CloseTutorials();
            BuyUnit(Cell);
            PlayerUnit unit = UnitAt(Cell);
            float damage = unit.WeaponBase.Damage;
            bool won = false;
            Battle.GameWin += () => won = true;

            StartWave();
            CloseTutorials();
            // The Constructor's modernization adds 10% at the wave's start: a damage of 10 becomes
            // 11.
            Assert.Equal(damage * 1.1f, unit.WeaponBase.Damage, 3);
            // Invoking the button's onClick uses the bear's active ability as a tap would, and the
            // two frames let the buff be applied.
            Control<UseBearAbilityButton>().GetComponent<Button>().onClick.Invoke();
            Frames(2);
            Assert.True(unit.WeaponBase.HasBuff(DamageBuffType.ReserveCapacity));
            // Reserve capacity multiplies on top of modernization: 11 becomes 11 × 1.25 = 13.75.
            Assert.Equal(damage * 1.1f * 1.25f, unit.WeaponBase.Damage, 3);
            Assert.NotNull(Object.FindObjectOfType<ReserveCapacityEffectController>());

            // Waits up to 120 for the first wave to end, closing any tutorial that pops up on the
            // way.
            Assert.True(RunUntil(() => { CloseTutorials(); return !Battle.IsDefence; }, 120));
            Assert.True(PlayWave());
            Assert.True(RunUntil(() => { CloseTutorials(); return Windows.IsCurrent<GameResultWindow>(); }, 10));
            Assert.True(won);
        }

        [Fact]
        public void A_wave_won_with_the_players_own_behaviour_gives_the_Beekeeper_the_copter_that_the_lobby_shows_and_the_next_level_flies_with_its_bear()
        {
            StartFromLobby(BearID.Beekeeper, 0);
            CloseTutorials();
            BuyUnit(Cell);
            PlayerUnit unit = UnitAt(Cell);
            float health = unit.Health.MaxHP;
            // Giving the unit a behaviour graph loaded from a file, under its own file name, makes
            // the wave count as won with the player's own behaviour.
            string graphml = File.ReadAllText(Path.Combine(Resources.RootDirectory, "Data/Levels/Behaviours/Autoborder.graphml"));
            unit.Robot.SetHsm(Scene.Resolve<IXmlToHsmDataConvertor>().Convert(graphml), false, "own.graphml");
            Assert.True(PlayWave());
            // After that wave the unit's max HP is 10% higher and the Programmer1 achievement is
            // unlocked.
            Assert.Equal(health * 1.1f, unit.Health.MaxHP, 3);
            Assert.True(Scene.Resolve<IAchievementService>().IsUnlocked(AchievementId.Programmer1));

            Hud.OpenMenu();
            Click(Windows.Get<MenuWindow>(), "_exitButton");
            GameLobbyWindow lobby = ReturnedLobby();
            // The lobby then shows four cards, one of them the copter tool now given to the
            // Beekeeper.
            Assert.Equal(4, CardNames(lobby).Length);
            Assert.Contains(Translator.GetToolName(ToolID.Copter), CardNames(lobby));

            // The first level button starts the next level with the same bear.
            lobby.GetComponentsInChildren<LevelButton>(true)[0].Button.onClick.Invoke();
            WaitForBattle();
            CloseTutorials();
            StartWave();
            CloseTutorials();
            CopterMono copter = null;
            Assert.True(RunUntil(() => (copter = Object.FindObjectOfType<CopterMono>()) != null, 2));
            // Two frames let the copter settle before its start position is taken, so the distance
            // check measures flight only.
            Frames(2);
            Vector3 start = copter.transform.position;
            Assert.True(RunUntil(() => Vector3.Distance(copter.transform.position, start) > 1, 10), "the copter's AI flies it");

            Control<UseBearAbilityButton>().GetComponent<Button>().onClick.Invoke();
            BearView bear = Object.FindObjectOfType<BearView>();
            Frames(2);
            Vector3 entered = bear.transform.position;
            Assert.True(RunUntil(() => Vector3.Distance(bear.transform.position, entered) > 1, 5), "the Beekeeper's bear goes after the enemies");
            // Its swings (the clip's events) hurt an enemy before its time is up and the ram on the way back could.
            IWaveStatistics stats = Scene.Resolve<IWaveStatistics>();
            // The Beekeeper damage stat appears only once the bear's attack has hurt an enemy.
            Assert.True(RunUntil(() => stats.Data.PlayerStats.ContainsKey(PlayerStats.BeekeeperDamage), 10), "the bear's attack hurts an enemy");
            // Unity's Vector3 == compares within a tiny tolerance, so the bear must be back at its
            // hide position, not just near it.
            Assert.True(RunUntil(() => bear.transform.position == new Vector3(27.26f, 0f, -13.4f), 20), "the bear goes back to its hide");
        }

        [Fact]
        public void A_level_up_counted_at_the_levels_end_gives_its_reward_and_the_results_and_the_lobby_show_the_levels_experience()
        {
            StartFromLobby(BearID.Programmer, 0);
            CloseTutorials();
            // The user's progress is put on the backend with the session's bearer token: 30 scores
            // at award level 2 for tradition 2.
            var auth = ProjectContext.Instance.Container.Resolve<IBackendAuthorizationController>();
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Put, $"http://127.0.0.1:{Host.BackendStandIn.Port}/user-progress")
                {
                    Content = new StringContent("[{\"tradition_id\":2,\"scores\":30,\"award_level\":2}]", System.Text.Encoding.UTF8, "application/json")
                };
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + auth.UserData.Token);
                Assert.True(client.Send(request).IsSuccessStatusCode);
            }

            Assert.True(PlayWave());
            StartWave();
            Assert.True(RunUntil(() => { CloseTutorials(); return Windows.IsCurrent<GameResultWindow>(); }, 60));
            Click(Windows.Get<GameResultWindow>(), "_buttonExit");
            Assert.True(WaitUntil(() => Windows.IsCurrent<GameStatisticResultWindow>()));
            var results = Windows.Get<GameStatisticResultWindow>();
            // The results show the level's experience as scores over the level's threshold,
            // 30/250, and the slider as 30 / 250 = 0.12.
            Assert.Equal("30/250", Named<TMP_Text>(results, "_bearExperienceText").text);
            Assert.Equal(30f / 250, Named<Slider>(results, "_experienceSlider").value, 3);
            Assert.True(Scene.Resolve<IAchievementService>().IsUnlocked(AchievementId.Jun));

            Click(results, "_continueButton");
            GameLobbyWindow lobby = ReturnedLobby();
            Assert.Equal(4, CardNames(lobby).Length);
            // The reward of the level-up is the Modernization passive, shown among the lobby's
            // four cards.
            Assert.Contains(Translator.GetPassiveAbilityName(PassiveAbilityID.Modernization), CardNames(lobby));
            Assert.Equal("30/250", Named<TMP_Text>(lobby, "_bearLevelProgress").text);
            // The lobby shows the same 30/250 progress and bear level 2.
            Assert.Equal("2", Named<TMP_Text>(lobby, "_bearLevelNumber").text);
        }
    }
}
