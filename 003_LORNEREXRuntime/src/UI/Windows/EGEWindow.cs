/*
 * Window for authorizing in Talent. It shows either a log-in button or a logged-in state, plus a
 * button that opens a configured URL. A log-in click shows a cancellable loading panel, sends a
 * try event and awaits authorization, then closes the panel and refreshes the buttons. A result
 * other than success shows an error panel, and a success sends a second analytics event.
 */
using System.Threading;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Panels.MainMenu;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.UI.Windows
{
    public class EGEWindow : Window
    {
        [Header("EGE")]
        [SerializeField] private Button _talentLogInButton;
        [SerializeField] private GameObject _talentLogInState;

        [Space]
        [SerializeField] private Button _urlButton;
        [SerializeField] private string _url;

        private ITalentAuthorizationController _talentAuthorizationController;
        private IAnalyticsController _analyticsController;
        
        [Zenject.Inject]
        private void Inject(ITalentAuthorizationController talentAuthorizationController, IAnalyticsController analyticsController)
        {
            _talentAuthorizationController = talentAuthorizationController;
            _analyticsController = analyticsController;
        }

        /// <summary>
        /// Runs in the editor when serialized values change and forces the canvases to update.
        /// </summary>
        private void OnValidate() 
            => Canvas.ForceUpdateCanvases();

        public override void Subscribe()
        {
            _talentLogInButton.onClick.AddListener(OnAuthorizeClickAsync);
            _urlButton.onClick.AddListener(OpenURL);
        }

        public override void Unsubscribe()
        {
            // Removes every listener on these buttons, not just the ones added in Subscribe.
            _talentLogInButton.onClick.RemoveAllListeners();
            _urlButton.onClick.RemoveAllListeners();
        }

        public override void Open()
        {
            base.Open();
            // Refreshed on each open so the buttons match the current authorization state.
            RefreshWindow();
        }

        private void RefreshWindow()
        {
            bool authorized = _talentAuthorizationController.IsAuthorized;
            _talentLogInButton.gameObject.SetActive(!authorized);
            _talentLogInState.gameObject.SetActive(authorized);
        }

        private void OpenURL() 
            => Application.OpenURL(_url);

        private async void OnAuthorizeClickAsync()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            // The loading panel's cancel callback cancels this source, and its token is passed to
            // the authorization call.
            var cts = new CancellationTokenSource();
            PanelsService.Show<LoadingPanel, LoadingPanel.OpenModel>(new LoadingPanel.OpenModel()
            {
                MessageTerm = "LoadingPanel.TalentAuth",
                OnCancel = () => { cts.Cancel(); },
            });

            var cancellationToken = cts.Token;
            
            SendTryAuthorizeInTalentEvent();
            
            var result = await _talentAuthorizationController.AuthorizeAsync(cancellationToken);
            
            // The loading panel is closed and the buttons are refreshed before the result is
            // checked, so this also happens on failure.
            PanelsService.Close();
            RefreshWindow();
            
            // Any result other than Success shows the try-again error and skips the success event.
            if (result != Infrastructure.BackendServer.Models.ELoginResult.Success)
            {
                PanelsService.Show<ErrorPanel, string>(Translator.Get("ErrorPopUp.TryAgainLater"));
                return;
            }
            
            SendAuthorizeInTalentEvent();
        }

        private void SendAuthorizeInTalentEvent()
        {
            var analyticsParameters = new CustomAnalyticsParameters();
            analyticsParameters.AddParameter("Id", string.Empty);
            _analyticsController.SendCustomEvent(AnalyticEventType.AuthorizeInTalent, analyticsParameters);
        }
        
        private void SendTryAuthorizeInTalentEvent()
        {
            var analyticsParameters = new CustomAnalyticsParameters();
            // Records the attempt with its source set to Settings.
            analyticsParameters.AddParameter("Source", "Settings");
            _analyticsController.SendCustomEvent(AnalyticEventType.TryAuthorizeInTalent, analyticsParameters);
        }
    }
}
