/*
 * Checks the main menu lobby and the windows and popups reached from it. The constructor boots the
 * game to the lobby and closes the first-launch welcome tutorial, so each test begins with the
 * lobby current. Controls are found under a root by object name with Child and pressed by invoking
 * their onClick through Click. Services come from the running scene's container through Get.
 * Scene-state transitions are read back with States, which picks them out of the recorded game
 * log.
 */
using System.Linq;
using BRAMENEX.GameStateMachineService;
using LORNEREX.Runtime;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.Music.Mixers;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.TutorialSystem;
using LORNEREX.Runtime.UI.Elements;
using LORNEREX.Runtime.UI.Onboarding;
using LORNEREX.Runtime.UI.Panels;
using LORNEREX.Runtime.UI.Windows;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Menu
{
    public class LobbyTests : MenuTest
    {
        /// <summary>
        /// CloseWelcome waits for the tutorial panel the boot opens. Without it, that panel stays
        /// current above the lobby.
        /// </summary>
        public LobbyTests()
        {
            Boot();
            CloseWelcome();
        }

        /// <summary>
        /// The scene's container is looked up on each call, so a resolve always uses the scene that
        /// is running.
        /// </summary>
        private T Get<T>() => Scene.Resolve<T>();

        /// <summary>
        /// GetComponentsInChildren without includeInactive skips hidden cards, so only the shown
        /// cards are read, in hierarchy order.
        /// </summary>
        private string[] CardNames() => Lobby.GetComponentsInChildren<AbilityCardView>()
            .Select(card => Child<TMP_Text>(card, "_name").text).ToArray();

        [Fact]
        public void Picking_a_bear_and_its_skin_shows_its_ability_and_tool_cards()
        {
            var bears = Get<IBearService>();
            var translator = Get<ITranslator>();
            // Turning the bear's toggle on is what selects it, and the service's ProfileBear is
            // expected to follow.
            Lobby.GetComponentsInChildren<ButtonBearSelect>().Single(b => b.Type == BearID.Programmer).Toggle.isOn = true;

            Assert.Equal(BearID.Programmer, bears.ProfileBear);
            // The cards are expected in this order: active ability, passive ability, then tool.
            Assert.Equal(new[]
            {
                translator.GetActiveAbilityName(ActiveAbilityID.Overload), translator.GetPassiveAbilityName(PassiveAbilityID.Cashback),
                translator.GetToolName(ToolID.LED)
            }, CardNames());

            BearGender before = bears.GetGender(BearID.Programmer);
            // The right skin button must change the bear's gender from the value read just before
            // it.
            Click(Lobby, "_selectRightSkinButton");
            Assert.NotEqual(before, bears.GetGender(BearID.Programmer));

            // A bear with every ability locked shows its tools alone.
            var beekeeper = bears.GetInfo(BearID.Beekeeper);
            // ToList gives a List so ForEach can lock each of the bear's abilities, leaving only
            // its tools to be shown.
            beekeeper.ActiveAbilities.ToList().ForEach(id => bears.LockActiveAbility(BearID.Beekeeper, id));
            beekeeper.PassiveAbilities.ToList().ForEach(id => bears.LockPassiveAbility(BearID.Beekeeper, id));
            Lobby.GetComponentsInChildren<ButtonBearSelect>().Single(b => b.Type == BearID.Beekeeper).Toggle.isOn = true;
            Assert.Equal(beekeeper.Tools.Select(translator.GetToolName), CardNames());
        }

        [Fact]
        public void A_level_without_a_save_starts_a_new_game_in_its_scene()
        {
            // No save is set up, so this press must start a new game and end the logged states
            // with the scene load.
            Child<LevelButton>(Lobby, "Level1").Button.onClick.Invoke();

            Assert.True(Get<SavesService>().IsNewGame);
            Assert.Equal("LoadSceneState", States().Last());
            // WaitUntil fails the test if the StartLevel scene is not active within 15 seconds.
            WaitUntil(() => SceneManager.GetActiveScene().name == "StartLevel");
        }

        [Fact]
        public void With_an_unfinished_save_another_level_or_bear_asks_and_the_same_one_continues()
        {
            var saves = Get<SavesService>();
            // Last level 0 with the profile's own bear makes an unfinished save of the first
            // level; the lobby is opened again after the save is changed.
            saves.PlayerInfo.LastLevelNumber = 0;
            saves.PlayerInfo.Bear = Get<IBearService>().ProfileBear;
            Windows.Open<GameLobbyWindow>();

            // Level2 differs from the saved level, so the press must raise the reset-save popup,
            // whose title comes from the translator key. No is then pressed on it.
            Child<LevelButton>(Lobby, "Level2").Button.onClick.Invoke();
            Assert.True(Panels.IsCurrent<PanelYesNoPopUp>());
            Assert.Equal(Get<ITranslator>().Get("YesNoPopUpPanel.ResetSave"), Child<TMP_Text>(Panels.Get<PanelYesNoPopUp>(), "_title").text);
            Click(Panels.Get<PanelYesNoPopUp>(), "_noButton");

            // Level1 matches the save, so it continues the game rather than starting a new one.
            Child<LevelButton>(Lobby, "Level1").Button.onClick.Invoke();

            Assert.False(saves.IsNewGame);
            Assert.Equal("LoadSceneState", States().Last());
        }

        [Fact]
        public void Settings_change_volumes_language_and_copy_the_user_id()
        {
            Click(Lobby, "_settingsButton");
            var settings = Windows.Get<SettingsWindow>();
            // The language title is one fixed text in three languages, not a translated one.
            Assert.Equal("Язык · Language · 语言", Child<TMP_Text>(settings, "LanguageTitle").text);
            var mixer = Get<IMixerService>();
            var translator = Get<ITranslator>();

            Click(Child<SliderWithButton>(settings, "MusicVolume"), "_minusButton");
            // One minus press must leave the music volume at 0.9, compared to three decimals, with
            // the text showing it as 90.
            Assert.Equal(0.9f, mixer.MusicVolume, 3);
            Assert.Equal("90", Child<TMP_Text>(settings, "_musicVolumeText").text);

            Click(settings, "_nextLanguageButton");
            // Next language moves to English and previous comes back to Russian, so the test
            // starts in Russian.
            Assert.Equal("English", translator.ActiveLanguage);
            Click(settings, "_previousLanguageButton");
            Assert.Equal("Russian", translator.ActiveLanguage);

            Click(settings, "_copyUserIdButton");
            Assert.Equal(Get<IBackendAuthorizationController>().UserData.UserId, GUIUtility.systemCopyBuffer);

            Click(settings, "_backButton");
            Assert.True(Windows.IsCurrent<GameLobbyWindow>());
            // Back returns to the lobby, which must still show three bear buttons.
            Assert.Equal(3, Lobby.GetComponentsInChildren<ButtonBearSelect>().Length);
        }

        [Fact]
        public void Settings_reset_the_tutorial_or_start_a_new_game_after_a_yes()
        {
            var tutorial = Get<ITutorialController>();
            var saves = Get<SavesService>();
            // The second level is unlocked first so the later checks can tell which reset clears
            // progress: the tutorial reset keeps it, the new game clears it.
            saves.PlayerInfo.UnlockedLevels[1] = true;
            Click(Lobby, "_settingsButton");
            var settings = Windows.Get<SettingsWindow>();

            Click(settings, "_resetTutorialButton");
            // No must leave the welcome step completed; only the following yes resets it.
            Click(Panels.Get<PanelYesNoPopUp>(), "_noButton");
            Assert.True(tutorial.IsCompleted(ETutorialStep.Welcome));
            Click(settings, "_resetTutorialButton");
            Click(Panels.Get<PanelYesNoPopUp>(), "_yesButton");
            Assert.False(tutorial.IsCompleted(ETutorialStep.Welcome));
            Assert.True(saves.PlayerInfo.UnlockedLevels[1]);

            Click(settings, "_startNewGameButton");
            Click(Panels.Get<PanelYesNoPopUp>(), "_yesButton");

            Assert.False(saves.PlayerInfo.UnlockedLevels[1]);
            Assert.True(saves.IsNewGame);
            // After yes, the popup must no longer be visible.
            Assert.False(Panels.IsVisible<PanelYesNoPopUp>());
        }

        [Fact]
        public void Settings_sign_in_to_Talent_through_the_backend()
        {
            Click(Lobby, "_settingsButton");
            var settings = Windows.Get<SettingsWindow>();

            Click(settings, "_talentLogInButton");
            Assert.True(Panels.IsCurrent<LORNEREX.Runtime.UI.Panels.MainMenu.LoadingPanel>());
            WaitUntil(() => Get<ITalentAuthorizationController>().IsAuthorized
                && !Panels.IsVisible<LORNEREX.Runtime.UI.Panels.MainMenu.LoadingPanel>());

            Assert.Equal("https://accounts.example/deeplink_redirect_complete", Application.LastOpenedURL);
            // The log-out button being active is the settings window's sign of being signed in.
            Assert.True(Child<UnityEngine.UI.Button>(settings, "_talentLogOutButton").gameObject.activeSelf);
        }

        [Fact]
        public void The_engagement_popup_shows_when_asked_and_signs_in_to_Talent()
        {
            var achievements = Get<IAchievementService>();
            // The request is made before MainMenuState is entered again, and entering the state is
            // what shows the popup.
            achievements.RequestEngagementNotificationShow();
            Get<IGameStateMachine>().Enter<MainMenuState>();
            Assert.True(Panels.IsCurrent<PanelEngagementPopUp>());

            Click(Panels.Get<PanelEngagementPopUp>(), "_proceedButton");
            WaitUntil(() => Get<ITalentAuthorizationController>().IsAuthorized && !Panels.IsVisible<PanelEngagementPopUp>());

            // Proceeding through the popup must clear the flag, so it is not shown again.
            Assert.False(achievements.ShouldShowEngagementNotification);
        }

        [Fact]
        public void EGE_and_documentation_windows_open_from_the_lobby()
        {
            Click(Lobby, "_egeButton");
            Click(Windows.Get<EGEWindow>(), "_urlButton");
            Assert.Equal("https://learning-platform.example/ege/", Application.LastOpenedURL);
            // Closes the current window so the lobby is current again for the next button.
            Windows.Close();

            Click(Lobby, "_documentationButton");
            var documentation = Windows.Get<DocumentationWindow>();
            // The interface button shows the info page, back returns to the home page, and close
            // must leave the lobby current.
            Click(documentation, "_interfaceButton");
            Assert.True(Child<Transform>(documentation, "_infoPage").gameObject.activeSelf);
            Click(documentation, "_backButton");
            Assert.True(Child<Transform>(documentation, "_homePage").gameObject.activeSelf);
            Click(documentation, "_closeButton");
            Assert.True(Windows.IsCurrent<GameLobbyWindow>());
        }

        [Fact]
        public void The_input_popup_keeps_only_digits_for_numbers()
        {
            string confirmed = null;
            // WholeNumbers makes the field keep digits only. OnConfirm receives the field's text
            // when confirm is pressed.
            Panels.Show<PanelInputPopUp, PanelInputPopUp.OpenModel>(new PanelInputPopUp.OpenModel
            {
                Title = "Level", ContentType = PanelInputPopUp.InputType.WholeNumbers, OnConfirm = text => confirmed = text
            });

            // Typing 4a2 is expected to confirm as 42, with the letter dropped, and the panel
            // hides afterwards.
            Child<TMP_InputField>(Panels.Get<PanelInputPopUp>(), "_input").SimulateTyping("4a2");
            Click(Panels.Get<PanelInputPopUp>(), "_confirmButton");

            Assert.Equal("42", confirmed);
            Assert.False(Panels.IsVisible<PanelInputPopUp>());
        }

        [Fact]
        public void Quit_asks_the_application_to_quit()
        {
            Click(Lobby, "_quitButton");

            // The quit button must set the quit request rather than end the test process.
            Assert.True(Application.IsQuitRequested);
        }
    }
}
