/*
 * Keeps a backend player identity and a time-limited access token, and puts that token on outgoing
 * requests. Initialize restores saved credentials from the data service, falling back to the
 * playerID/playerSecret pair in PlayerPrefsStorage. TryAuthorizeAsync fills in missing credentials
 * from storage or a register request, then posts them to the issue-token URL. On success it saves
 * the result and raises AfterAuthorization. UserData is the state that every method reads and
 * replaces, and IsValidToken checks it against the injected clock. When the server refuses a
 * token, RequestNewUserData wipes the credentials and authorizes again, and _isRequestingNewUser
 * stops that retry from nesting a second time.
 */
using System;
using System.Net;
using System.Threading;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Infrastructure.DataService;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Data;
using CR.DataService;
using BRAMENEX.DateTimeService;
using BRAMENEX.DeviceInfoService;
using BRAMENEX.LogService;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using Object = UnityEngine.Object;

namespace LORNEREX.Runtime.Infrastructure.BackendServer
{
    using Debug = UnityEngine.Debug;

    public sealed class BackendAuthorizationController : IInitializable, IBackendAuthorizationController
    {
        private readonly string _dataKey;
        private readonly BackendUrlSettings _urlSettings;
        /// <summary>
        /// Set by IssueTokenAsync when the server answers with a protocol error below 500, or with
        /// an empty or already expired token, and reset at the start of every token request.
        /// TryAuthorizeAsync reads it to decide whether to start over with a new player.
        /// </summary>
        private bool _tokenRefused;
        /// <summary>
        /// True only while RequestNewUserData's nested TryAuthorizeAsync runs, so a second refusal
        /// inside that call does not recurse again.
        /// </summary>
        private bool _isRequestingNewUser;
        
        private readonly ApplicationData _applicationData;
        private readonly IDataService _dataService;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IEncryptionService _encryptionService;
        
        public event Action AfterAuthorization;
        
        public BackendUserData UserData { get; private set; }
        
        public BackendAuthorizationController(BackendUrlSettings urlSettings, ApplicationData applicationData, IDataService dataService, 
            IDateTimeProvider dateTimeProvider, IDeviceInfoProvider deviceInfoProvider, IEncryptionService encryptionService)
        {
            _urlSettings = urlSettings;
            _applicationData = applicationData;
            _dataService = dataService;
            _dateTimeProvider = dateTimeProvider;
            _deviceInfoProvider = deviceInfoProvider;
            _encryptionService = encryptionService;

            _dataKey = SaveKeys.BackendDataNameKey;
        }
        
        public bool IsAuthorized { get; private set; }
        
        public void Initialize()
        {
            // The bool result of TryGet is ignored, and the check below treats a null result and
            // an empty UserId alike.
            _dataService.TryGet<BackendUserData>(_dataKey, out var routerUserData);
            UserData = routerUserData;

            if (UserData == null || UserData.UserId.IsNullOrEmpty())
            {
                // A blank instance gives TryGetUserFromStorage something to write into. If storage
                // has no pair, the earlier value, which may be null, is put back, and IsAuthorized
                // below stays false.
                UserData ??= new BackendUserData();

                if (TryGetUserFromStorage() == false)
                {
                    UserData = routerUserData;
                }
            }

            // A token restored from the save counts only if it has not expired by the provider's
            // current time.
            IsAuthorized = UserData != null && !UserData.UserId.IsNullOrEmpty() && IsValidToken();

            if (UserData != null)
            {
                // Only the player id and whether a token exists are logged, never the token or
                // secret.
                StatsLog.Reset("Current auth data: PlayerID=" + UserData.UserId + ", HasToken=" + !string.IsNullOrEmpty(UserData.Token));
            }
        }

        public async UniTask<bool> CanUseBackend(CancellationToken cancellationToken)
        {
            // IsAuthorized alone is not trusted, because the token may have expired since it was
            // set. A token still within its expiry skips all network calls.
            if (IsAuthorized && IsValidToken()) 
                return true;
            var result = await TryAuthorizeAsync(cancellationToken);
            return result == ELoginResult.Success;
        }

        public async UniTask<ELoginResult> TryAuthorizeAsync(CancellationToken cancellationToken)
        {
            if (IsAuthorized && IsValidToken()) 
                return ELoginResult.Success;

            // Fills UserData from PlayerPrefs first, otherwise by registering. The registration
            // result is discarded, so a failed registration is caught by the emptiness check
            // below.
            await GetUserDataAsync(cancellationToken);

            if (UserData.UserId.IsNullOrEmpty() || UserData.PlayerSecret.IsNullOrEmpty())
            {
                return ELoginResult.Failure;
            }

            var result = await IssueTokenAsync(cancellationToken);

            // If the server refuses the token, the credentials are dropped and a fresh player is
            // registered once. This call still reports Failure.
            if (result == ELoginResult.Failure || !IsValidToken()) 
            {
                // Only a refusal starts re-registration. Network errors, 5xx answers and
                // cancellation leave _tokenRefused false and keep the current credentials for a
                // later attempt.
                if (_tokenRefused && !_isRequestingNewUser)
                    await RequestNewUserData(cancellationToken);
                return ELoginResult.Failure;
            }

            // Saving to the data service and to PlayerPrefs happens before AfterAuthorization is
            // raised, so listeners see a saved, authorized state.
            _dataService.Save(_dataKey, UserData);
            IsAuthorized = true;
            SaveUserData();
            AfterAuthorization?.Invoke();
            
            StatsLog.Log("Auth data update,  PlayerID=" + UserData.UserId + ", HasToken=" + !string.IsNullOrEmpty(UserData.Token));
            return result;
        }

        public async UniTask<ELoginResult> AuthorizeWithAsync(string userId, string userSecret, CancellationToken token)
        {
            if (userId.IsNullOrEmpty() || userSecret.IsNullOrEmpty())
            {
                return ELoginResult.Failure;
            }

            // The given credentials are used only when no complete pair is held yet. Otherwise the
            // existing UserData is kept and the arguments are ignored.
            if (UserData == null || string.IsNullOrEmpty(UserData.UserId) || string.IsNullOrEmpty(UserData.PlayerSecret))
            {
                UserData = new BackendUserData
                {
                    UserId = userId,
                    PlayerSecret = userSecret,
                };
            }

            // The pair is written to PlayerPrefs before the token request, so it stays stored even
            // if issuing the token fails.
            SaveUserData();

            var result = await IssueTokenAsync(token);

            // Unlike TryAuthorizeAsync, a refusal here does not start re-registration.
            if (result == ELoginResult.Failure || !IsValidToken()) 
                return ELoginResult.Failure;

            _dataService.Save(_dataKey, UserData);
            IsAuthorized = true;
            AfterAuthorization?.Invoke();
            
            return result;
        }

        public async UniTask RequestNewUserData(CancellationToken cancellationToken)
        {
            // With UserData null and IsAuthorized false, the nested TryAuthorizeAsync skips its
            // token fast path. With the stored pair set to null, the storage lookup fails and
            // CreateNewUserAsync runs.
            UserData = null;
            IsAuthorized = false;
            PlayerPrefsStorage.Set("playerID", null);
            PlayerPrefsStorage.Set("playerSecret", null);

            _isRequestingNewUser = true;
            try
            {
                await TryAuthorizeAsync(cancellationToken);
            }
            finally
            {
                // Reset in finally, so a cancelled or throwing retry cannot block later
                // re-registration.
                _isRequestingNewUser = false;
            }
        }

        public void AddAuthorizationHeaders(UnityWebRequest request)
        {
            // Sends the raw token with no scheme prefix. UserData must be non-null, so call this
            // only after a successful authorization.
            request.SetRequestHeader("Authorization", UserData.Token);
        }
        
        private async UniTask GetUserDataAsync(CancellationToken cancellationToken)
        {
            UserData ??= new BackendUserData();

            if (TryGetUserFromStorage())
                return;

            await CreateNewUserAsync(cancellationToken);
        }

        private void SaveUserData()
        {
            // Both values must be present, so a half-filled pair never overwrites the stored
            // credentials.
            if (UserData.UserId.IsNullOrEmpty())
                return;
            if (UserData.PlayerSecret.IsNullOrEmpty())
                return;

            StatsLog.Log("Saving auth data, PlayerID=" + UserData.UserId + ", HasToken=" + !string.IsNullOrEmpty(UserData.Token));
            PlayerPrefsStorage.Set("playerID", UserData.UserId);
            PlayerPrefsStorage.Set("playerSecret", UserData.PlayerSecret);
        }

        private bool TryGetUserFromStorage()
        {
            // Both keys are read first, and the pair is applied only when both are present and
            // non-empty. Otherwise UserData is left unchanged.
            bool isIdPresent = PlayerPrefsStorage.TryGet("playerID", out string savedPlayerId);
            bool isSecretPresent = PlayerPrefsStorage.TryGet("playerSecret", out string savedPlayerSecret);

            if (isIdPresent == false) 
                return false;
            if (isSecretPresent == false) 
                return false;
            if (savedPlayerId.IsNullOrEmpty()) 
                return false;
            if (savedPlayerSecret.IsNullOrEmpty()) 
                return false;

            UserData.UserId = savedPlayerId;
            UserData.PlayerSecret = savedPlayerSecret;
            Debug.Log("Received user data from storage");
            
            return true;
        }

        private async UniTask<ELoginResult> CreateNewUserAsync(CancellationToken cancellationToken)
        {
            // Registration needs the device id and the application id, and without them no request
            // is sent.
            if (_deviceInfoProvider == null || _deviceInfoProvider.Info == null || _applicationData == null)
            {
                return ELoginResult.Failure;
            }

            var jsonObject = new JObject()
            {
                ["device_id"] = _deviceInfoProvider.Info.Id, ["application_id"] = _applicationData.ApplicationId
            };

            using UnityWebRequest request = UnityWebRequestHelper.PostWithJsonContent(_urlSettings.RegisterUrl, jsonObject.ToString());

            try
            {
                await request.SendWebRequest().WithCancellation(cancellationToken);
            }
            catch (UnityWebRequestException e)
            {
                // A 404 is reported only through LogService, not as a Unity exception log.
                if (request.responseCode != (long)HttpStatusCode.NotFound)
                {
                    Debug.LogException(e);
                }

                LogService.Log<BackendAuthorizationController>(
                    "Backend registration failed. Reason: exception occured during request.\n\n" +
                    e.Message + "\n\n" + UnityWebRequestLogHelper.GetMessage(request) , LogLevel.Error);
                return ELoginResult.Failure;
            }
            catch (OperationCanceledException e)
            {
                Debug.LogException(e);
                
                LogService.Log<BackendAuthorizationController>(
                    "Backend registration failed. Reason: operation canceled.\n\n" +
                    e.Message + "\n\n" + UnityWebRequestLogHelper.GetMessage(request), LogLevel.Error);
                return ELoginResult.Failure;
            }

            if (request.result != UnityWebRequest.Result.Success)
            {
                LogService.Log<BackendAuthorizationController>("Backend registration failed. Reason: unsuccessful request result.\n" +
                                                               UnityWebRequestLogHelper.GetMessage(request), LogLevel.Error);
                return ELoginResult.Failure;
            }

            var responseText = request.downloadHandler.text;

            BackendUserData userData;
            // If UserData already holds a full pair, the response body is not parsed and the
            // existing credentials are kept.
            if (UserData != null && !string.IsNullOrEmpty(UserData.UserId) && !string.IsNullOrEmpty(UserData.PlayerSecret))
            {
                userData = UserData;
            }
            else
            {
                if (TryParseUserDataFromResponse(responseText, out userData) == false)
                {
                    LogService.Log<BackendAuthorizationController>("Can't parse BackendUserData from server response.\n" +
                                                                   $"Response:\n\n{responseText}", LogLevel.Error);
                    return ELoginResult.Failure;
                }
            }

            UserData = userData;
            StatsLog.Log("New user auth data, PlayerID=" + UserData.UserId + ", HasToken=" + !string.IsNullOrEmpty(UserData.Token));

            return ELoginResult.Success;
        }

        private async UniTask<ELoginResult> IssueTokenAsync(CancellationToken cancellationToken)
        {
            // Reset first, so the flag describes only this request.
            _tokenRefused = false;
            if (UserData == null || UserData.UserId.IsNullOrEmpty() || UserData.PlayerSecret.IsNullOrEmpty())
            {
                LogService.Log<BackendAuthorizationController>("Can't issue user token. UserData is invalid.", LogLevel.Error);
                return ELoginResult.Failure;
            }

            // A token that is still valid makes the request unnecessary.
            if (IsValidToken()) 
                return ELoginResult.Success;

            var jsonObject = new JObject()
            {
                ["application_id"] = _applicationData.ApplicationId, ["player_id"] = UserData.UserId, ["player_secret"] = UserData.PlayerSecret
            };

            using UnityWebRequest request = UnityWebRequestHelper.PostWithJsonContent(_urlSettings.IssueTokenUrl, jsonObject.ToString());

            try
            {
                await request.SendWebRequest().WithCancellation(cancellationToken);
            }
            catch (UnityWebRequestException e)
            {
                // Failed responses surface from the await as UnityWebRequestException, so refusal
                // is classified here as well. The result check below covers requests that complete
                // without throwing.
                _tokenRefused = IsRefusal(request);
                if (request.responseCode != (long)HttpStatusCode.NotFound)
                {
                    Debug.LogException(e);
                }
                
                LogService.Log<BackendAuthorizationController>(
                    "Token issue failed. Reason: exception occured during request.\n\n" +
                    e.Message + "\n\n" + UnityWebRequestLogHelper.GetMessage(request), LogLevel.Error);
                return ELoginResult.Failure;
            }
            catch (OperationCanceledException e)
            {
                Debug.LogException(e);
                
                LogService.Log<BackendAuthorizationController>(
                    "Token issue failed. Reason: operation canceled.\n\n" +
                    e.Message + "\n\n" + UnityWebRequestLogHelper.GetMessage(request), LogLevel.Error);
                return ELoginResult.Failure;
            }

            if (request.result != UnityWebRequest.Result.Success)
            {
                _tokenRefused = IsRefusal(request);
                LogService.Log<BackendAuthorizationController>("Token issue failed. Reason: unsuccessful request result.\n" +
                                                               UnityWebRequestLogHelper.GetMessage(request), LogLevel.Error);
                return ELoginResult.Failure;
            }

            var root = JObject.Parse(request.downloadHandler.text);

            UserData.Token = root["token"]?.ToString();
            // A missing expires_in becomes 0, so the expiration equals Now and the check below
            // treats the token as refused. With expires_in = 3600, the expiration is one hour
            // after the provider's Now.
            var expiresIn = root["expires_in"]?.ToObject<int>() ?? 0;
            UserData.TokenExpiration = _dateTimeProvider.Now.AddSeconds(expiresIn);

            if (string.IsNullOrEmpty(UserData.Token) || UserData.TokenExpiration <= _dateTimeProvider.Now)
            {
                _tokenRefused = true;
                return ELoginResult.Failure;
            }

            Debug.Log("User token received");
            return ELoginResult.Success;
        }

        private static bool TryParseUserDataFromResponse(string jsonResponse, out BackendUserData userData)
        {
            userData = null;
            var root = JObject.Parse(jsonResponse);

            try
            {
                userData = new BackendUserData
                {
                    UserId = root["player_id"]?.ToString(), PlayerSecret = root["player_secret"]?.ToString(),
                };
            }
            catch (JsonException e)
            {
                Debug.LogException(e);
                return false;
            }

            // Returns true even when player_id or player_secret is absent, leaving those
            // properties null. TryAuthorizeAsync's emptiness check rejects such data afterwards.
            return userData != null;
        }

        private bool IsValidToken()
        {
            // Expiry must be strictly later than Now, so a token expiring exactly now is already
            // invalid.
            return UserData != null && !string.IsNullOrEmpty(UserData.Token) && UserData.TokenExpiration > _dateTimeProvider.Now;
        }

        private static bool IsRefusal(UnityWebRequest request)
        {
            // A protocol error below 500 counts as a refusal. Connection errors and 5xx answers do
            // not.
            return request.result == UnityWebRequest.Result.ProtocolError
                   && request.responseCode < (long)HttpStatusCode.InternalServerError;
        }
    }
}
