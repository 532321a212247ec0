/*
 * Drives the main-menu settings screen. Open calls RefreshWindow, which pulls the current state
 * from the injected services into the widgets: user id, whether the launcher package is installed,
 * the three mixer volumes and the talent login state. Subscribe wires each control to a handler
 * that either changes that state (volumes, language, login and logout, tutorial and save resets
 * behind a yes/no popup) or leaves the game through a URL, a mail draft or the clipboard. Login
 * and logout call RefreshWindow again once their await finishes, so the buttons follow the new
 * state.
 */
using System;
using System.Threading;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Music.Mixers;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.TutorialSystem;
using LORNEREX.Runtime.Utils;
using LORNEREX.Runtime.UI.Elements;
using LORNEREX.Runtime.UI.Panels;
using LORNEREX.Runtime.UI.Panels.MainMenu;
using BRAMENEX.WindowsService;
using System.Text;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Windows.MainMenu
{
    public sealed class SettingsWindow : Window
    {
        [SerializeField] private Button _installLauncherButton;
        [SerializeField] private GameObject _launcherInstalledLayout;
        [SerializeField] private Button _launcherInfoButton;
        [SerializeField] private TMP_Text _userIdText;
        [SerializeField] private Button _copyUserIdButton;
        [SerializeField] private FadeOutPopup _fadeOutPopup;
        [SerializeField] private TMP_Text _musicVolumeText;
        [SerializeField] private TMP_Text _sfxVolumeText;
        [SerializeField] private TMP_Text _voiceVolumeText;
        [SerializeField] private Button _supportButton;
        [SerializeField] private Button _talentLogInButton;
        [SerializeField] private Button _talentLogOutButton;
        [SerializeField] private Button _feedbackButton;
        [SerializeField] private Button _resetTutorialButton;
        [SerializeField] private Button _startNewGameButton;
        [SerializeField] private SliderWithButton _musicVolumeSlider;
        [SerializeField] private SliderWithButton _sfxVolumeSlider;
        [SerializeField] private SliderWithButton _voiceVolumeSlider;
        [SerializeField] private Button _backButton;
        [SerializeField] private Button _previousLanguageButton;
        [SerializeField] private Button _nextLanguageButton;

        private IStaticDataService _staticDataService;
        private SavesService _savesService;
        private IMixerService _mixerService;
        private ITranslator _translator;
        private IBackendAuthorizationController _backendAuthorizationController;
        private ITalentAuthorizationController _talentAuthorizationController;
        private IAnalyticsController _analyticsController;
        private IPanelsService _panelsService;

        /// <summary>
        /// Describes the external launcher: its PackageName is checked with IsInstalled, and its
        /// StoreLink is opened by OnLauncherClick.
        /// </summary>
        private LauncherInfo _launcherInfo;
        private BackendUrlSettings _urlSettings;
        private ITutorialController _tutorialController;

        [Inject]
        private void Inject(IBackendAuthorizationController backendAuthorizationController,
            ITalentAuthorizationController talentAuthorizationController,
            IStaticDataService staticDataService,
            SavesService savesService,
            IMixerService mixerService,
            ITranslator translator,
            BackendUrlSettings urlSettings,
            IAnalyticsController analyticsController,
            IPanelsService panelsService,
            LauncherInfo launcherInfo,
            ITutorialController tutorialController)
        {
            _backendAuthorizationController = backendAuthorizationController;
            _talentAuthorizationController = talentAuthorizationController;
            _mixerService = mixerService;
            _translator = translator;
            _savesService = savesService;
            _backendAuthorizationController = backendAuthorizationController;
            _analyticsController = analyticsController;
            _panelsService = panelsService;
            _launcherInfo = launcherInfo;
            _urlSettings = urlSettings;
            _staticDataService = staticDataService;
            _tutorialController = tutorialController;
        }

        public override void Subscribe()
        {
            _installLauncherButton.onClick.AddListener(OnLauncherClick);
            _supportButton.onClick.AddListener(SendToSupport);

            // The info popup gets OnLauncherClick as its Yes action and the install state as read
            // at the moment of the click.
            _launcherInfoButton.onClick.AddListener(() =>
            {
                _panelsService.Show<LauncherInfoPopup, LauncherInfoPopup.OpenData>(new LauncherInfoPopup.OpenData
                {
                    OnYesClick = OnLauncherClick,
                    IsInstalled = _launcherInfo.PackageName.IsInstalled()
                });
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
            });

            _musicVolumeSlider.OnValueChanged += UpdateMusicVolume;
            _sfxVolumeSlider.OnValueChanged += UpdateSfxVolume;
            _voiceVolumeSlider.OnValueChanged += UpdateVoiceVolume;

            _previousLanguageButton.onClick.AddListener(OnPreviousLanguageButtonClicked);
            _nextLanguageButton.onClick.AddListener(OnNextLanguageButtonClicked);
            _backButton.onClick.AddListener(() =>
            {
                // Returns to GameLobbyWindow by closing this window and then opening the lobby.
                WindowsService.Close();
                WindowsService.Open<GameLobbyWindow>();
                SoundService.PlayShotSound(SoundsID.UIButtonClick);
            });
            _copyUserIdButton.onClick.AddListener(OnCopyUserIdClick);
            _feedbackButton.onClick.AddListener(OnFeedbackClick);
            _resetTutorialButton.onClick.AddListener(OnResetTutorialClick);
            _startNewGameButton.onClick.AddListener(OnStartNewGameClick);
            _talentLogInButton.onClick.AddListener(OnAuthorizeClickAsync);
            _talentLogOutButton.onClick.AddListener(OnUnauthorizeClickAsync);
        }

        public override void Unsubscribe()
        {
            // Button listeners include lambdas that cannot be matched for removal, so each
            // button's runtime listeners are cleared as a whole.
            _installLauncherButton.onClick.RemoveAllListeners();
            _supportButton.onClick.RemoveAllListeners();
            _launcherInfoButton.onClick.RemoveAllListeners();
            // Slider events are removed with -= because method-group delegates to the same method
            // compare equal.
            _musicVolumeSlider.OnValueChanged -= UpdateMusicVolume;
            _sfxVolumeSlider.OnValueChanged -= UpdateSfxVolume;
            _voiceVolumeSlider.OnValueChanged -= UpdateVoiceVolume;
            _previousLanguageButton.onClick.RemoveAllListeners();
            _nextLanguageButton.onClick.RemoveAllListeners();
            _backButton.onClick.RemoveAllListeners();
            _copyUserIdButton.onClick.RemoveAllListeners();
            _feedbackButton.onClick.RemoveAllListeners();
            _resetTutorialButton.onClick.RemoveAllListeners();
            _startNewGameButton.onClick.RemoveAllListeners();
            _talentLogInButton.onClick.RemoveAllListeners();
            _talentLogOutButton.onClick.RemoveAllListeners();
        }

        public override void Open()
        {
            base.Open();

            RefreshWindow();

            // The feedback button follows the backend login, not the talent login shown by the
            // log-in and log-out buttons.
            _feedbackButton.SetActive(_backendAuthorizationController.IsAuthorized);
        }

        private void RefreshLanguageTitle()
        {
            // Finds the first descendant named LanguageTitle, inactive ones included, by walking
            // every child Transform; if none exists the method does nothing.
            Transform languageTitleRoot = null;
            foreach (var transform in GetComponentsInChildren<Transform>(true))
            {
                if (transform.name == "LanguageTitle")
                {
                    languageTitleRoot = transform;
                    break;
                }
            }

            if (languageTitleRoot == null)
                return;

            // Удаляем автоперевод, чтобы текст не перетирался системой локализации.
            Localize[] localizes = languageTitleRoot.GetComponentsInChildren<Localize>(true);
            foreach (Localize localize in localizes)
                Destroy(localize);

            // Only the first TMP_Text under the root gets the fixed caption, and nothing is
            // written if the root has none.
            TMP_Text text = languageTitleRoot.GetComponentInChildren<TMP_Text>(true);
            if (text != null)
                text.text = "Язык · Language · 语言";
        }

        private void RefreshWindow()
        {
            RefreshLanguageTitle();

            BackendUserData userData = _backendAuthorizationController.UserData;
            // With no user data the text becomes just #, which OnCopyUserIdClick later treats as
            // empty; a user id of 12345 shows as #12345.
            _userIdText.text = $"#{userData?.UserId}";

            // Exactly one of the install button and the installed layout is visible, chosen by
            // IsInstalled on the launcher package name.
            bool isInstalled = _launcherInfo.PackageName.IsInstalled();
            _installLauncherButton.gameObject.SetActive(!isInstalled);
            _launcherInstalledLayout.SetActive(isInstalled);

            // Each volume is both set on its slider and displayed directly, because the slider
            // raises its change event only when the value differs. Without the direct call, the
            // label would stay stale whenever the mixer volume equals the slider's current value.
            _musicVolumeSlider.SetValue(_mixerService.MusicVolume);
            DisplayMusicVolume(_mixerService.MusicVolume);

            _sfxVolumeSlider.SetValue(_mixerService.SFXVolume);
            DisplaySfxVolume(_mixerService.SFXVolume);

            _voiceVolumeSlider.SetValue(_mixerService.VoiceVolume);
            DisplayVoiceValue(_mixerService.VoiceVolume);

            // The log-in and log-out buttons are shown exclusively, from the talent authorization
            // state.
            bool isAuthorized = _talentAuthorizationController.IsAuthorized;
            _talentLogInButton.gameObject.SetActive(!isAuthorized);
            _talentLogOutButton.gameObject.SetActive(isAuthorized);
        }

        private void OnLauncherClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            Application.OpenURL(_launcherInfo.StoreLink);
        }

        private void OnFeedbackClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            Application.OpenURL("https://t.me/+exampleFeedbackGroup");
        }

        private void OnResetTutorialClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            
            // Nothing is reset until the player confirms; the popup's Yes action runs
            // ResetTutorial.
            var model = new PanelYesNoPopUp.OpenModel
            {
                Title = Translator.Get("Windows.Settings.ResetTutorial"),
                IsBold = false,
                OnYesClick = () =>
                {
                    ResetTutorial();
                }
            };
            
            PanelsService.Show<PanelYesNoPopUp, PanelYesNoPopUp.OpenModel>(model);
        }

        /// <summary>
        /// Used on its own by the reset-tutorial confirmation and as the first step of
        /// StartNewGame.
        /// </summary>
        private void ResetTutorial()
        {
            _tutorialController.ResetProgress();
            _savesService.Reset();
        }

        private void OnStartNewGameClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            
            var model = new PanelYesNoPopUp.OpenModel
            {
                Title = Translator.Get("Windows.Settings.StartNewGame"),
                IsBold = false,
                OnYesClick = () =>
                {
                    StartNewGame();
                }
            };
            
            PanelsService.Show<PanelYesNoPopUp, PanelYesNoPopUp.OpenModel>(model);
        }

        private void StartNewGame()
        {
            ResetTutorial();

            // The loop starts at 1, so the entry at index 0 keeps its value while all later ones
            // are locked; with five entries, indices 1 to 4 become false.
            for (int i = 1; i < _savesService.PlayerInfo.UnlockedLevels.Count; i++)
            {
                _savesService.PlayerInfo.UnlockedLevels[i] = false;
            }

            // The unlock changes are made before this Reset call, and IsNewGame is set only after
            // it.
            _savesService.Reset();
            _savesService.IsNewGame = true;
        }

        private void OnCopyUserIdClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            // Reads the id back from the label by stripping the # prefix, so #12345 gives 12345; a
            // bare # from missing user data gives an empty string and the method stops.
            string userIdString = _userIdText.text.Replace("#", "");

            if (userIdString.IsNullOrEmpty())
                return;
            
            _fadeOutPopup.Show();
            ClipboardUtils.CopyToClipboard(userIdString);
        }

        private void SendToSupport()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            // Gathers app, platform, device and save details into one line separated by vertical
            // bars, appended after the translated body text so they travel with the message.
            StringBuilder body = new StringBuilder();
            body.Append($"-----\n");
            body.Append($"Package name: {Application.identifier} | ");
            body.Append($"App version: {UnityWebRequestHelper.ClientVersionValue} | ");
            body.Append($"Platform: {Application.platform} | ");
            body.Append($"Language: {Application.systemLanguage} | ");
            body.Append($"InstallMode: {Application.installMode} | ");
            body.Append($"Build GUID: {Application.buildGUID} | ");
            body.Append($"Saves {_savesService.PlayerInfo} |");
            body.Append($"Device: {SystemInfo.deviceModel} |");
            body.Append($"OS: {SystemInfo.operatingSystem}");

            // Subject and body are escaped separately because each becomes one query parameter of
            // the mailto link; the recipient is the support email from static data.
            string subject = EscapeURL(Translator.Get("Support.Subject"));
            string messageBody = EscapeURL($"{Translator.Get("Support.Body")}.\n\n{body}");
            string deviceId =  _staticDataService.GetPlayerSupportSettings().SupportEmail;
            Application.OpenURL($"mailto:{deviceId}?subject={subject}&body={messageBody}");
        }

        private string EscapeURL(string url)
        {
            // UnityWebRequest.EscapeURL turns spaces into +, which mail clients can show
            // literally, so each + becomes %20; a literal + in the input has already become %2B
            // and is left untouched. For example, Hi there becomes Hi+there and then Hi%20there.
            return UnityWebRequest.EscapeURL(url).Replace("+", "%20");
        }

        /// <summary>
        /// Slider handlers push the value to the mixer and then update the label; the SFX and voice
        /// handlers below follow the same pattern.
        /// </summary>
        private void UpdateMusicVolume(float value)
        {
            _mixerService.SetMusicVolume(value);
            DisplayMusicVolume(value);
        }

        private void DisplayMusicVolume(float value)
        {
            // Shown as a whole percent: the value is clamped to 0..1, scaled by 100 and truncated,
            // so 0.756 shows 75, 1.3 shows 100 and -0.2 shows 0.
            _musicVolumeText.text = $"{(int)(Mathf.Clamp01(value) * 100)}";
        }

        private void UpdateSfxVolume(float value)
        {
            _mixerService.SetSFXVolume(value);
            DisplaySfxVolume(value);
        }

        private void UpdateVoiceVolume(float value)
        {
            _mixerService.SetVoiceVolume(value);
            DisplayVoiceValue(value);
        }

        private void DisplayVoiceValue(float value)
        {
            _voiceVolumeText.text = $"{(int)(Mathf.Clamp01(value) * 100)}";
        }

        private void DisplaySfxVolume(float value)
        {
            _sfxVolumeText.text = $"{(int)(Mathf.Clamp01(value) * 100)}";
        }
        
        /// <summary>
        /// Language changes go straight to the translator; the window does not refresh itself
        /// afterward.
        /// </summary>
        private void OnPreviousLanguageButtonClicked()
        {
            _translator.SelectPreviousLanguage();
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
        }

        private void OnNextLanguageButtonClicked()
        {
            _translator.SelectNextLanguage();
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
        }

        private async void OnAuthorizeClickAsync()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            // The token source lets the loading panel's cancel action cancel the pending
            // authorization through its token.
            CancellationTokenSource cts = new CancellationTokenSource();

            PanelsService.Show<LoadingPanel, LoadingPanel.OpenModel>(new LoadingPanel.OpenModel
                { MessageTerm = "LoadingPanel.TalentAuth", OnCancel = () => cts.Cancel() });

            CancellationToken cancellationToken = cts.Token;

            SendTryAuthorizeInTalentEvent();

            ELoginResult result = await _talentAuthorizationController.AuthorizeAsync(cancellationToken);

            // Closes the loading panel and refreshes the window whatever the result, so the log-in
            // and log-out buttons match the controller's state before any error appears.
            PanelsService.Close();

            RefreshWindow();

            // Only a Success result sends the success event. The attempt event has already been
            // sent before the await.
            if (result != ELoginResult.Success)
            {
                PanelsService.Show<ErrorPanel, string>(Translator.Get("ErrorPopUp.TryAgainLater"));
                return;
            }

            SendAuthorizeInTalentEvent();
        }

        private async void OnUnauthorizeClickAsync()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            CancellationTokenSource cts = new CancellationTokenSource();
            // Same flow as login, but the loading panel gets no message term and no analytics
            // events are sent.
            PanelsService.Show<LoadingPanel, LoadingPanel.OpenModel>(new LoadingPanel.OpenModel
                { OnCancel = () => cts.Cancel() });

            CancellationToken cancellationToken = cts.Token;

            ELoginResult result = await _talentAuthorizationController.UnauthorizeAsync(cancellationToken);

            PanelsService.Close();

            RefreshWindow();

            if (result != ELoginResult.Success)
            {
                PanelsService.Show<ErrorPanel, string>(Translator.Get("ErrorPopUp.TryAgainLater"));
            }
        }

        /// <summary>
        /// Sent only after a Success result from AuthorizeAsync.
        /// </summary>
        private void SendAuthorizeInTalentEvent()
        {
            CustomAnalyticsParameters parameters = new CustomAnalyticsParameters();
            parameters.AddParameter("Id", string.Empty);
            _analyticsController.SendCustomEvent(AnalyticEventType.AuthorizeInTalent, parameters, true);
        }

        /// <summary>
        /// Marks the login attempt as coming from this settings screen through the Source
        /// parameter.
        /// </summary>
        private void SendTryAuthorizeInTalentEvent()
        {
            CustomAnalyticsParameters parameters = new CustomAnalyticsParameters();
            parameters.AddParameter("Source", "Settings");
            _analyticsController.SendCustomEvent(AnalyticEventType.TryAuthorizeInTalent, parameters, true);
        }
    }
}
