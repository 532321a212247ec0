/*
 * Debug panel that shows backend and Talent authorization state and sends single requests through
 * the authorization controller and the requests wrapper. Each button passes a label and a
 * token-taking function to Run, which starts RunAsync without awaiting it. While _runningRequest
 * is set, a Cancel button replaces the request buttons. The result or the error message goes into
 * _lastResponse, which is shown in a scroll area under either view.
 */
using System;
using System.Threading;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using BRAMENEX.DebugSystem;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Debug
{
    /// <summary>
    /// Shows the backend session and the Talent link, and sends single requests through the game's
    /// own wrappers; one request runs at a time and its answer is shown below.
    /// </summary>
    public sealed class ServerDebugPanel : IDebugPanel
    {
        [Inject] private readonly IBackendAuthorizationController _authController;
        [Inject] private readonly ITalentAuthorizationController _talentController;
        [Inject] private readonly IBackendRequestsWrapper _requests;
        [Inject] private readonly BackendUrlSettings _urlSettings;

        /// <summary>
        /// Set only while a request runs: the token source that Cancel triggers and the label shown
        /// in the meantime. RunAsync's finally clears both together.
        /// </summary>
        private CancellationTokenSource _requestTokenSource;
        private string _runningRequest;
        /// <summary>
        /// Starts empty, so the response area shows nothing until the first request ends.
        /// </summary>
        private string _lastResponse = string.Empty;
        private Vector2 _scroll;

        public string Name => "Server";

        public void Draw()
        {
            BackendUserData user = _authController.UserData;

            GUILayout.Label($"Server: {_urlSettings.ServerUrl}");
            GUILayout.Label($"Authorized: {_authController.IsAuthorized}");
            // UserData can be null before authorization, so both of its fields fall back to a
            // dash.
            GUILayout.Label($"User: {user?.UserId ?? "-"}, token until {user?.TokenExpiration.ToString() ?? "-"}");
            GUILayout.Label($"Talent: {(_talentController.IsAuthorized ? _talentController.TalentId : "not linked")}");

            // Hiding the request buttons while a request runs is what keeps requests to one at a
            // time; otherwise a second request would overwrite the single token source.
            if (_runningRequest != null)
            {
                GUILayout.Label($"Running: {_runningRequest}...");
                if (GUILayout.Button("Cancel"))
                {
                    _requestTokenSource.Cancel();
                }
            }
            else
            {
                DrawRequests();
            }

            _scroll = GUILayout.BeginScrollView(_scroll, GUILayout.MaxHeight(200));
            GUILayout.TextArea(_lastResponse);
            GUILayout.EndScrollView();
        }

        private void DrawRequests()
        {
            GUILayout.BeginHorizontal();
            // Each result is turned into text for display: bools through ToString and objects as
            // indented JSON.
            if (GUILayout.Button("Can use backend"))
                Run("Can use backend", async token => (await _authController.CanUseBackend(token)).ToString());

            if (GUILayout.Button("Authorize"))
                Run("Authorize", async token => (await _authController.TryAuthorizeAsync(token)).ToString());

            if (GUILayout.Button("New user data"))
                Run("New user data", async token =>
                {
                    await _authController.RequestNewUserData(token);
                    return JsonConvert.SerializeObject(_authController.UserData, Formatting.Indented);
                });
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Get user"))
                Run("Get user", token => _requests.GetUserAsync(token));

            if (GUILayout.Button("Get Talent id"))
                Run("Get Talent id", token => _requests.GetTalentId(token));

            if (GUILayout.Button("Get rewards"))
                Run("Get rewards", async token =>
                    JsonConvert.SerializeObject(await _requests.GetUserRewardsAsync(token, true), Formatting.Indented));
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            // The wrapper call takes no token, so pressing Cancel leaves it to finish on its own.
            if (GUILayout.Button("Send stored activity"))
                Run("Send stored activity", async _ =>
                {
                    await _requests.SendAllStoredActivity();
                    return "Sent";
                });

            // Runs synchronously and writes its note straight to the response area without going
            // through Run.
            if (GUILayout.Button("Delete stored activity"))
            {
                _requests.DeleteAllStoredActivity();
                _lastResponse = "Stored activity deleted";
            }
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Fire-and-forget: Forget lets the task keep running after Draw returns, and the panel's
        /// fields carry its state between frames.
        /// </summary>
        private void Run(string requestName, Func<CancellationToken, UniTask<string>> request) =>
            RunAsync(requestName, request).Forget();

        private async UniTask RunAsync(string requestName, Func<CancellationToken, UniTask<string>> request)
        {
            _runningRequest = requestName;
            _requestTokenSource = new CancellationTokenSource();

            try
            {
                string response = await request(_requestTokenSource.Token);
                _lastResponse = $"{requestName}: {response}";
            }
            catch (Exception exception)
            {
                // Any exception, such as one raised by a cancelled token, becomes a failure line,
                // and nothing is rethrown.
                _lastResponse = $"{requestName} failed: {exception.Message}";
            }
            finally
            {
                // Cleared in finally so the request buttons come back after success, failure or
                // cancellation alike.
                _requestTokenSource.Dispose();
                _requestTokenSource = null;
                _runningRequest = null;
            }
        }
    }
}
