/*
 * Links the player to a Talent account through the backend and keeps the resulting id.
 * AuthorizeAsync first makes sure a backend session exists and gets a login link. It then opens
 * the link in the browser and polls the backend every two seconds until an id arrives. After that
 * it saves the id through IDataService and flushes stored activity. UnauthorizeAsync reverses
 * this: it requests a disconnect, flushes and then deletes stored activity, clears the saved id
 * and asks the backend controller for new user data. Initialize restores the saved id, so
 * IsAuthorized holds across restarts.
 */
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using CR.DataService;
using BRAMENEX.LogService;
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Device;
using Zenject;
using Application = UnityEngine.Device.Application;

namespace LORNEREX.Runtime.Infrastructure.BackendServer
{
    public sealed class TalentAuthorizationController : ITalentAuthorizationController, IInitializable
    {
        /// <summary>
        /// The storage key is the literal text "TalentId". Renaming the property changes the key
        /// and orphans ids saved earlier.
        /// </summary>
        private const string DataKey = nameof(TalentId);

        private readonly IBackendAuthorizationController _backendAuthorizationController;
        private readonly IDataService _dataService;
        private readonly IBackendRequestsWrapper _backendRequests;

        private readonly Action<ELoginResult> _onAuthorizationCompleted;

        /// <summary>
        /// This is raised right before the browser is opened, so listeners can react before the app
        /// may lose focus.
        /// </summary>
        public event Action OnBeforeOpenExternalLink;

        public TalentAuthorizationController(
            IBackendAuthorizationController backendAuthorizationController,
            IDataService dataService,
            IBackendRequestsWrapper backendRequests)
        {
            _backendAuthorizationController = backendAuthorizationController;
            _dataService = dataService;
            _backendRequests = backendRequests;
        }

        #region Public properties

        /// <summary>
        /// This is true for any non-empty id, including one restored by Initialize without
        /// contacting the server.
        /// </summary>
        public bool IsAuthorized => TalentId.IsNullOrEmpty() == false;
        public string TalentId { get; private set; }

        #endregion

        public void Initialize()
        {
            // The bool result is ignored, so on a miss TalentId takes whatever TryGet leaves in
            // the out value.
            _dataService.TryGet(DataKey, out string storedId);
            TalentId = storedId;
        }

        public async UniTask<ELoginResult> AuthorizeAsync(CancellationToken cancellationToken)
        {
            // The backend login is attempted only when the backend cannot be used yet; an existing
            // session is reused as is.
            if (await _backendAuthorizationController.CanUseBackend(cancellationToken) == false)
            {
                var authResult = await _backendAuthorizationController.TryAuthorizeAsync(cancellationToken);
                if (authResult != ELoginResult.Success)
                {
                    LogService.Log<TalentAuthorizationController>(
                        "Talent authorization failed. Can't authorize on backend server.",
                        LogLevel.Error);
                    return ELoginResult.Failure;
                }
            }

            string loginLink = await _backendRequests.GetTalentLogInLinkAsync(cancellationToken);
            if (string.IsNullOrEmpty(loginLink))
            {
                LogService.Log<TalentAuthorizationController>(
                    "Talent authorization failed. Empty login link returned from backend.",
                    LogLevel.Error);
                return ELoginResult.Failure;
            }

            // Subscribers run synchronously here, before OpenURL.
            OnBeforeOpenExternalLink?.Invoke();
            Application.OpenURL(loginLink);

            // If TalentId is already set when the call starts, this loop never runs, and the same
            // id is saved again below. Otherwise the id from each poll overwrites TalentId. The
            // loop ends only on a non-empty id or on cancellation. For example, if the id appears
            // on the third poll, the call returns about six seconds after the link opens.
            while (TalentId.IsNullOrEmpty())
            {
                string newId = await _backendRequests.GetTalentId(cancellationToken);
                TalentId = newId;

                LogService.Log<TalentAuthorizationController>(
                    $"Trying to get TalentID = '{TalentId}'...",
                    LogLevel.Debug);
                try
                {
                    // The delay follows every poll, including the one that succeeds, so success is
                    // reported two seconds after the id arrives.
                    await Task.Delay(2000, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    LogService.Log<TalentAuthorizationController>("Talent authorization was cancelled.", LogLevel.Debug);
                    return ELoginResult.Failure;
                }
            }

            if (TalentId.IsNullOrEmpty())
            {
                LogService.Log<TalentAuthorizationController>(
                    "Talent authorization failed. TalentId is null or empty.",
                    LogLevel.Error);
                return ELoginResult.Failure;
            }

            LogService.Log<TalentAuthorizationController>(
                $"Successfully connected to Talent Account.",
                LogLevel.Debug);

            // The id is persisted only after a successful poll, so a cancelled attempt leaves the
            // stored value unchanged.
            _dataService.Save(DataKey, TalentId);

            // Activity queued while the account was not linked gets a send attempt once the link
            // exists.
            await _backendRequests.SendAllStoredActivity();

            return ELoginResult.Success;
        }

        public async UniTask<ELoginResult> UnauthorizeAsync(CancellationToken cancellationToken)
        {
            if (await _backendAuthorizationController.CanUseBackend(cancellationToken) == false)
            {
                var authResult = await _backendAuthorizationController.TryAuthorizeAsync(cancellationToken);
                if (authResult != ELoginResult.Success)
                {
                    LogService.Log<TalentAuthorizationController>(
                        "Talent unauthorization failed. Can't authorize on backend server.",
                        LogLevel.Error);
                    return ELoginResult.Failure;
                }
            }

            // If the disconnect fails, nothing local changes: the id and the stored activity stay
            // as they are.
            bool requestDisconnectResult = await _backendRequests.RequestDisconnectFromTalent(cancellationToken);
            if (requestDisconnectResult == false)
            {
                LogService.Log<TalentAuthorizationController>(
                    $"Talent unauthorization failed. Request failed.",
                    LogLevel.Error);
                return ELoginResult.Failure;
            }

            // Sending happens before deleting, so queued activity gets one send attempt before the
            // store is cleared.
            await _backendRequests.SendAllStoredActivity();
            _backendRequests.DeleteAllStoredActivity();

            // The id is cleared in memory and saved as null, so Initialize restores no id after a
            // restart.
            TalentId = null;
            _dataService.Save(DataKey, TalentId);

            // New backend user data is requested only after the Talent link is dropped.
            await _backendAuthorizationController.RequestNewUserData(cancellationToken);

            LogService.Log<TalentAuthorizationController>(
                "Successfully disconnected from Talent Account.",
                LogLevel.Debug);
            return ELoginResult.Success;
        }
    }
}
