/*
 * Wraps every backend HTTP call and keeps activity records on disk until they can be sent. Read
 * endpoints fetch JSON lists and cache each list in a field on this instance until a forced
 * refresh. Authorized endpoints first await the authorization controller and then attach its
 * headers. Every request goes through ProcessRequestAsync, which adds client headers and turns
 * every failure into false. StoreActivityData and StoreArtifactCache write encrypted files under
 * persistentDataPath/Activities and rotate a shared IV kept in PlayerPrefs. SendAllStoredActivity
 * reads those files in batches, uploads artefacts, posts activities, deletes what was sent and
 * backs off exponentially after a failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions.Models;
using LORNEREX.Runtime.Data;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.Utils;
using CommonStorage;
using CR.DataService;
using BRAMENEX.LogService;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Pool;
using Logger = BRAMENEX.LogService.Logger;

namespace LORNEREX.Runtime.Infrastructure.BackendServer
{
    using Debug = UnityEngine.Debug;

    public sealed class BackendRequestsWrapper : IBackendRequestsWrapper
    {
        #region Constants
        
        /// <summary>
        /// PlayerPrefs key for the IV. Each Encrypt call is given the stored IV and its returned IV
        /// replaces it. Each Decrypt call reads whatever value is stored at that moment.
        /// </summary>
        private const string IVDataKey = "BackendRequestsWrapper_IV";
        /// <summary>
        /// PlayerPrefs key holding the last creation index issued, stored as a decimal string so it
        /// survives restarts.
        /// </summary>
        private const string ActivityCreationIndexKey = "ActivityCreationIndexKey";

        /// <summary>
        /// Cap on the number of full batches of 20 files sent in one flush, so one call of
        /// SendAllStoredActivity sends at most 100 files.
        /// </summary>
        private const int MaxBatchesPerFlush = 5;
        /// <summary>
        /// Pause between full batches. It uses realtime delay, so Time.timeScale does not stretch
        /// it.
        /// </summary>
        private const int BatchDelayMs = 500;

        /// <summary>
        /// Backoff starts at 30 s and doubles with each consecutive failure until it reaches the
        /// cap: 30, 60, 120, 240 and then 300 s.
        /// </summary>
        private const float BaseRetryCooldownSeconds = 30f;
        private const float MaxRetryCooldownSeconds = 300f;

        #endregion
        
        #region Fields
        
        private readonly ApplicationData _applicationData;
        private readonly IBackendAuthorizationController _authorizationController;
        private readonly Models.BackendUrlSettings _urlSettings;
        private readonly IAppVersionProvider _appVersionProvider;
        private readonly IEncryptionService _encryptionService;
        
        /// <summary>
        /// Each list cache is null until the first successful fetch. A failed fetch, forced or not,
        /// returns null and leaves any earlier list in place.
        /// </summary>
        private List<ServerNewsModel> _newsCache;
        private List<ServerGameInfo> _gamesCache;
        private List<BearTraditionModel> _traditionsCache;
        private List<ServerUserRewardModel> _userRewardsCache;
        private List<ServerUserProgressModel> _userProgressCache;
        private List<ServerAwardModel> _awardsCache;
        /// <summary>
        /// Tool lists are cached per tradition id, so fetching one tradition does not replace
        /// another.
        /// </summary>
        private readonly Dictionary<int, List<ServerToolModel>> _traditionToolsCache = new();

        /// <summary>
        /// Suffix added to stored activity file names. It is not persisted, so it starts at 0 for
        /// each instance, and DeleteAllStoredActivity resets it.
        /// </summary>
        private int _activityStoreNumber;
        /// <summary>
        /// Set while a flush runs so that a second call to SendAllStoredActivity returns at once.
        /// </summary>
        private bool _sendingInProcess;
        /// <summary>
        /// Time.realtimeSinceStartup value before which SendAllStoredActivity returns without doing
        /// anything.
        /// </summary>
        private float _nextSendAllowedTime;
        /// <summary>
        /// Exponent for ApplyRetryBackoff. It is reset to 0 by a clean flush or by having no
        /// Activities directory.
        /// </summary>
        private int _consecutiveFailures;

        #endregion

        #region Constructor
        
        public BackendRequestsWrapper(IEncryptionService encryptionService,
            ApplicationData applicationData,
            Models.BackendUrlSettings urlSettings,
            IAppVersionProvider appVersionProvider,
            IBackendAuthorizationController authorizationController)
        {
            _encryptionService = encryptionService;
            _applicationData = applicationData;
            _urlSettings = urlSettings;
            _appVersionProvider = appVersionProvider;
            _authorizationController = authorizationController;
        }

        #endregion

        #region Public

        public async UniTask InitializeCommonStorage(CancellationToken token)
        {
            // Package names come from the backend games list when it is non-empty. If the list is
            // null because the fetch failed, or is empty, the names configured in ApplicationData
            // are used instead.
            var berlogaGames = await GetGamesListAsync(token);
            IEnumerable<string> packageNames = berlogaGames is { Count: > 0 }
                ? berlogaGames.Select(info => info.PackageName)
                : _applicationData.VelrevanAppsPackageNames;

            CommonStorageController.Initialize(packageNames);
        }
        
        public async UniTask<List<BearTraditionModel>> GetTraditionsListAsync(CancellationToken cancellationToken, bool force = false)
        {
            // Cache pattern used by every list getter: return the cached list unless force is set,
            // and cache only a successful parse.
            if (_traditionsCache != null && !force)
            {
                return _traditionsCache;
            }

            using UnityWebRequest request = UnityWebRequest.Get(_urlSettings.GetTraditionsList);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(GetTraditionsListAsync)))
            {
                return null;
            }

            // Enumerating a parsed JToken yields its children, so a root array maps one element to
            // one model.
            var jTokens = JToken.Parse(request.downloadHandler.text);

            _traditionsCache = jTokens.Select(token => token.ToObject<BearTraditionModel>()).ToList();

            return _traditionsCache;
        }

        public async UniTask<List<ServerNewsModel>> GetNewsListAsync(CancellationToken cancellationToken, bool force = false)
        {
            if (_newsCache != null && !force)
            {
                return _newsCache;
            }

            using UnityWebRequest request = UnityWebRequest.Get(_urlSettings.GetNewsList);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(GetNewsListAsync)))
            {
                return null;
            }

            // This endpoint wraps its list in an object under "results". A missing key is logged
            // and returns null without touching the cache.
            JToken tokens = JObject.Parse(request.downloadHandler.text)["results"];

            if (tokens == null)
            {
                LogService.Log<BackendRequestsWrapper>("Can't get news list. Error while parsing response.",
                    LogLevel.Error);

                return null;
            }

            _newsCache = tokens.Select(token => token.ToObject<ServerNewsModel>()).ToList();

            return _newsCache;
        }

        public async UniTask<List<ServerToolModel>> GetTraditionToolsAsync(int traditionId,
            CancellationToken cancellationToken, bool force = false)
        {
            // The force flag is checked after the lookup, so a forced call still refetches a
            // tradition that was cached before.
            if (_traditionToolsCache.TryGetValue(traditionId, out List<ServerToolModel> resultEarlier) && !force)
            {
                return resultEarlier;
            }

            string requestUrl = _urlSettings.GetTraditionToolsList(traditionId);
            using UnityWebRequest request = UnityWebRequest.Get(requestUrl);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(GetTraditionToolsAsync)))
            {
                return null;
            }

            var jTokens = JArray.Parse(request.downloadHandler.text);

            // Replaces only this tradition's entry. Entries for other tradition ids stay as they
            // are.
            _traditionToolsCache[traditionId] = jTokens.Select(token => token.ToObject<ServerToolModel>()).ToList();

            return _traditionToolsCache[traditionId];
        }

        public async UniTask<List<ServerUserProgressModel>> GetUserProgressAsync(
            CancellationToken cancellationToken, bool force = false)
        {
            if (_userProgressCache != null && !force)
            {
                return _userProgressCache;
            }

            // User-specific endpoints need the authorization check before the request is built. A
            // refusal returns null, and the cache is left unchanged.
            if (!await _authorizationController.CanUseBackend(cancellationToken))
            {
                LogService.Log<BackendRequestsWrapper>("Can't send request to backend. Not authorized. Aborting!",
                    LogLevel.Error);

                return null;
            }

            using UnityWebRequest request = UnityWebRequest.Get(_urlSettings.GetUserProgress);

            // Headers must be attached before ProcessRequestAsync sends the request.
            // ProcessRequestAsync only adds the client headers.
            _authorizationController.AddAuthorizationHeaders(request);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(GetUserProgressAsync)))
            {
                return null;
            }

            JArray jTokens = JArray.Parse(request.downloadHandler.text);
            _userProgressCache = jTokens.Select(token => token.ToObject<ServerUserProgressModel>()).ToList();

            return _userProgressCache;
        }

        public async UniTask<List<ServerAwardModel>> GetAwardsAsync(CancellationToken cancellationToken,
            bool force = false)
        {
            if (_awardsCache != null && !force)
            {
                return _awardsCache;
            }

            using UnityWebRequest request = UnityWebRequest.Get(_urlSettings.GetAwardsList);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(GetAwardsAsync)))
            {
                return null;
            }

            JArray jTokens = JArray.Parse(request.downloadHandler.text);

            _awardsCache = jTokens.Select(token => token.ToObject<ServerAwardModel>()).ToList();

            return _awardsCache;
        }

        public async UniTask<List<ServerGameInfo>> GetGamesListAsync(CancellationToken cancellationToken,
            bool force = false)
        {
            if (_gamesCache != null && !force)
            {
                return _gamesCache;
            }

            using UnityWebRequest request = UnityWebRequest.Get(_urlSettings.GetGamesList);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(GetGamesListAsync)))
            {
                return null;
            }

            JArray jTokens = JArray.Parse(request.downloadHandler.text);

            _gamesCache = jTokens.Select(token => token.ToObject<ServerGameInfo>()).ToList();

            return _gamesCache;
        }

        public async UniTask<List<ServerUserRewardModel>> GetUserRewardsAsync(CancellationToken cancellationToken,
            bool force = false)
        {
            if (_userRewardsCache != null && !force)
            {
                return _userRewardsCache;
            }

            if (!await _authorizationController.CanUseBackend(cancellationToken))
            {
                LogService.Log<BackendRequestsWrapper>("Can't send request to backend. Not authorized. Aborting!",
                    LogLevel.Error);

                return null;
            }

            using UnityWebRequest request = UnityWebRequest.Get(_urlSettings.GetUserAwards);

            _authorizationController.AddAuthorizationHeaders(request);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(GetUserRewardsAsync)))
            {
                return null;
            }

            JArray jTokens = JArray.Parse(request.downloadHandler.text);

            _userRewardsCache = jTokens.Select(token => token.ToObject<ServerUserRewardModel>()).ToList();

            return _userRewardsCache;
        }

        /// <summary>
        /// On success this returns the response body, the login link. It returns string.Empty,
        /// not null, on every failure.
        /// </summary>
        public async UniTask<string> GetTalentLogInLinkAsync(CancellationToken cancellationToken)
        {
            if (!await _authorizationController.CanUseBackend(cancellationToken))
            {
                LogService.Log<BackendRequestsWrapper>("Can't send request to backend. Not authorized. Aborting!",
                    LogLevel.Error);

                return string.Empty;
            }

            using UnityWebRequest request = UnityWebRequest.Get(_urlSettings.RequestTalentLoginUrl);

            _authorizationController.AddAuthorizationHeaders(request);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(GetTalentLogInLinkAsync)))
            {
                return string.Empty;
            }

            return request.downloadHandler.text;
        }

        public async UniTask<bool> RequestDisconnectFromTalent(CancellationToken cancellationToken)
        {
            if (!await _authorizationController.CanUseBackend(cancellationToken))
            {
                LogService.Log<BackendRequestsWrapper>("Can't send request to backend. Not authorized. Aborting!",
                    LogLevel.Error);

                return false;
            }

            // Built with only a URL and switched to POST. No body is sent and no response text is
            // read, so the caller receives only whether the call succeeded.
            using var request = new UnityWebRequest(_urlSettings.RequestTalentDisconnect);

            request.method = "POST";
            _authorizationController.AddAuthorizationHeaders(request);

            return await ProcessRequestAsync(request, cancellationToken, nameof(RequestDisconnectFromTalent));
        }

        public async UniTask<string> GetUserAsync(CancellationToken cancellationToken)
        {
            if (!await _authorizationController.CanUseBackend(cancellationToken))
            {
                LogService.Log<BackendRequestsWrapper>("Can't send request to backend. Not authorized. Aborting!",
                    LogLevel.Error);

                return null;
            }

            using UnityWebRequest request = UnityWebRequest.Get(_urlSettings.User);

            _authorizationController.AddAuthorizationHeaders(request);

            // Returns the raw response body, or null on any failure.
            return !await ProcessRequestAsync(request, cancellationToken, nameof(GetUserAsync))
                ? null
                : request.downloadHandler.text;
        }

        public async UniTask<string> GetTalentId(CancellationToken cancellationToken)
        {
            if (!await _authorizationController.CanUseBackend(cancellationToken))
            {
                LogService.Log<BackendRequestsWrapper>("Can't send request to backend. Not authorized. Aborting!",
                    LogLevel.Error);

                return null;
            }

            // The player-data URL is built from the user id in the authorization controller. The
            // query flag asks the server to include talent_id. If that field is missing, the
            // method returns null.
            string memberId = _authorizationController.UserData.UserId;
            string requestUrl = _urlSettings.GetPlayerDataUrl(memberId) + "?get_talent_id=true";
            using UnityWebRequest request = UnityWebRequest.Get(requestUrl);

            _authorizationController.AddAuthorizationHeaders(request);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(GetTalentId)))
            {
                return null;
            }

            JObject json = JObject.Parse(request.downloadHandler.text);

            return json["talent_id"]?.ToString();
        }

        public async UniTask SendUserAsync(string userData, CancellationToken cancellationToken)
        {
            if (!await _authorizationController.CanUseBackend(cancellationToken))
            {
                LogService.Log<BackendRequestsWrapper>("Can't send request to backend. Not authorized. Aborting!",
                    LogLevel.Error);

                return;
            }

            // Sent as a PATCH with an empty name, avatar id 0 and the caller's string as progress.
            // The result of ProcessRequestAsync is ignored, so a failure is only logged.
            var json = new JObject
            {
                ["name"] = "",
                ["avatarId"] = 0,
                ["progress"] = userData
            };

            using UnityWebRequest request = UnityWebRequestHelper.PatchWithJsonContent(_urlSettings.User, json.ToString());

            _authorizationController.AddAuthorizationHeaders(request);
            await ProcessRequestAsync(request, cancellationToken, nameof(SendUserAsync));
        }

        public async UniTask<ActivityData> PostActivity(string contextId, JObject metrics, JObject sessions,
            IReadOnlyDictionary<string, string> additionalInfo, CancellationToken cancellationToken)
        {
            if (!await _authorizationController.CanUseBackend(cancellationToken))
            {
                LogService.Log<BackendRequestsWrapper>("Can't send request to backend. Not authorized. Aborting!",
                    LogLevel.Error);

                return null;
            }

            // Same payload shape as StoreActivityData, except that no creation_index is added
            // here.
            var json = new JObject
            {
                ["app_version"] = GetSafeAppVersion(),
                ["context_id"] = contextId,
                ["sessions"] = sessions
            };

            if (metrics != null)
            {
                json["metrics"] = metrics;
            }

            // Entries with null or empty values are skipped. Because they are assigned last, a key
            // such as context_id or sessions overwrites the field set above.
            if (additionalInfo != null)
            {
                foreach (KeyValuePair<string, string> info in additionalInfo)
                {
                    if (!string.IsNullOrEmpty(info.Value))
                    {
                        json[info.Key] = info.Value;
                    }
                }
            }

            Logger.Log<BackendRequestsWrapper>($"PostActivity:\n{json}", LogLevel.Debug);

            // The activity endpoint takes a JSON array, so a single activity is wrapped in an
            // array of one. The batch sender posts larger arrays to the same URL.
            var jsons = new JArray();
            jsons.Add(json);

            string postString = jsons.ToString(Formatting.None);

            using UnityWebRequest request = UnityWebRequestHelper.PostWithJsonContent(_urlSettings.PostPlayerActivity, postString);

            _authorizationController.AddAuthorizationHeaders(request);

            if (!await ProcessRequestAsync(request, cancellationToken, nameof(PostActivity)))
            {
                return null;
            }

            // The response is a list of activities. The first one is returned, or null when the
            // list is missing or empty.
            List<ActivityData> activityList =
                JsonConvert.DeserializeObject<List<ActivityData>>(request.downloadHandler.text);
            ActivityData resultActivity = activityList?.FirstOrDefault();

            Logger.Log<BackendRequestsWrapper>(
                $"ActivityResponse: id: {resultActivity?.Id} score: {resultActivity?.Scores ?? 0f}",
                LogLevel.Debug);
            
            return resultActivity;
        }

        public async UniTask SendAllStoredActivity()
        {
            // Skips the call while another flush is running or while the backoff cooldown has not
            // yet passed.
            if (_sendingInProcess || Time.realtimeSinceStartup < _nextSendAllowedTime)
            {
                return;
            }

            _sendingInProcess = true;

            // Counts files picked up for sending, including files later skipped, deleted or left
            // unsent. It is logged in the finally block.
            var localSendCounter = 0;

            try
            {
                StatsLog.Log("Sending all cached activities...");

                LogService.Log<TalentAuthorizationController>("Trying to Send All Stored Activity.", LogLevel.Debug);

                // The token for this flush's awaits comes from a local source rather than from the
                // caller.
                using var localStoreCts = new CancellationTokenSource();
                try
                {
                    if (!await _authorizationController.CanUseBackend(localStoreCts.Token))
                    {
                        LogService.Log<TalentAuthorizationController>(
                            "SendAllStoredActivity Not Authorized, Abort.", LogLevel.Debug);

                        // Not being authorized counts as a failure, so the next attempt is delayed
                        // by the backoff.
                        ApplyRetryBackoff();
                        return;
                    }

                    string storePath = Path.Combine(Application.persistentDataPath, "Activities");
                    string storedIV = PlayerPrefs.GetString(IVDataKey);

                    // With no Activities directory there is nothing to send. This counts as a
                    // clean run and clears the failure count.
                    if (!Directory.Exists(storePath))
                    {
                        _consecutiveFailures = 0;
                        return;
                    }

                    var directoryInfo = new DirectoryInfo(storePath);

                    // The pooled list goes back to the pool when the scope ends, so it must not be
                    // kept after the method returns.
                    using var _ = CollectionPool<List<FileInfo>, FileInfo>.Get(out List<FileInfo> currentBatch);

                    var batchesProcessed = 0;
                    var anyBatchFailed = false;

                    // Files are grouped in the order GetFiles returns them. Each group of 20 is
                    // sent as soon as it is complete.
                    foreach (FileInfo file in directoryInfo.GetFiles("*.data"))
                    {
                        currentBatch.Add(file);
                        localSendCounter++;

                        if (currentBatch.Count < 20)
                        {
                            continue;
                        }

                        // The batch is cleared whatever the outcome. Files that were not sent stay
                        // on disk for a later flush.
                        bool batchSent = await SendFileStoredActivity(currentBatch, storedIV, localStoreCts);
                        currentBatch.Clear();
                        batchesProcessed++;

                        // Any failed batch ends the flush, so later files wait for the backoff to
                        // pass.
                        if (!batchSent)
                        {
                            anyBatchFailed = true;
                            break;
                        }

                        // After the fifth batch the loop stops. With 120 files, 100 are sent now
                        // and the remaining 20 are sent by a later call.
                        if (batchesProcessed >= MaxBatchesPerFlush)
                        {
                            break;
                        }

                        await UniTask.Delay(BatchDelayMs,
                            DelayType.Realtime,
                            PlayerLoopTiming.Update,
                            localStoreCts.Token);
                    }

                    // Sends the leftover partial batch of 1 to 19 files. For example, 47 files
                    // become two batches of 20 and then one batch of 7.
                    if (!anyBatchFailed && batchesProcessed < MaxBatchesPerFlush && currentBatch.Count > 0)
                    {
                        bool batchSentAfterLoop = await SendFileStoredActivity(currentBatch, storedIV, localStoreCts);
                        if (!batchSentAfterLoop)
                        {
                            anyBatchFailed = true;
                        }
                    }

                    if (anyBatchFailed)
                    {
                        ApplyRetryBackoff();
                    }
                    else
                    {
                        _consecutiveFailures = 0;
                        // Stopping at the batch cap is not a failure. A short 5-second cooldown
                        // lets the next call continue with the remaining files.
                        if (batchesProcessed >= MaxBatchesPerFlush)
                        {
                            _nextSendAllowedTime = Time.realtimeSinceStartup + 5f;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is treated like any other failure and triggers backoff.
                    ApplyRetryBackoff();
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Unexpected error in SendAllStoredActivity: {ex}");
                    ApplyRetryBackoff();
                }
            }
            finally
            {
                // Cleared in finally so that an exception or early return cannot leave later
                // flushes blocked.
                _sendingInProcess = false;
                StatsLog.Log($"{localSendCounter} activities total");
            }
        }

        /// <summary>
        /// Computes the cooldown as base × 2^(failures−1), capped at 300. For example, the third
        /// consecutive failure gives 30 × 4 = 120 s, and the sixth gives 960 s, which is capped to
        /// 300.
        /// </summary>
        private void ApplyRetryBackoff()
        {
            _consecutiveFailures++;
            float cooldown = Mathf.Min(
                BaseRetryCooldownSeconds * Mathf.Pow(2f, _consecutiveFailures - 1),
                MaxRetryCooldownSeconds);
            _nextSendAllowedTime = Time.realtimeSinceStartup + cooldown;
            StatsLog.Log($"SendAllStoredActivity backed off for {cooldown:F0}s (failures={_consecutiveFailures})");
        }

        /// <summary>
        /// Prepares one batch, file by file: decrypt, parse, fill in the app version, then upload
        /// any artefact and put its id in place of the local path. Unreadable or permanently
        /// rejected files are deleted and skipped. A transient artefact failure returns false
        /// before anything is posted, leaving every file of the batch on disk.
        /// </summary>
        private async UniTask<bool> SendFileStoredActivity(List<FileInfo> files, string storedIV, 
            CancellationTokenSource cts)
        {
            using var _ = CollectionPool<List<(FileInfo, JObject, string)>, (FileInfo, JObject, string)>.Get(out var items);
            
            foreach (FileInfo file in files)
            {
                string jsonString;
                try
                {
                    using (var reader = new StreamReader(file.OpenRead()))
                    {
                        jsonString = await reader.ReadToEndAsync();
                        // Decrypts with the IV currently in PlayerPrefs, not one stored with the
                        // file. A decrypt error sends the file to the delete branch below.
                        jsonString = _encryptionService.Decrypt(jsonString, storedIV);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error decrypting file {file.Name}: {ex}");
                    StatsLog.Log($"Error decrypting file {file.Name}: {ex}. Corrupted file deleted");
                    // Files that cannot be read or decrypted are deleted, so they are not retried
                    // on every flush.
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                    continue;
                }

                JObject activityObject;
                try
                {
                    activityObject = JObject.Parse(jsonString);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error parsing file {file.Name}: {ex}. Content: {jsonString}");
                    StatsLog.Log($"Error parsing file {file.Name}: {ex}. Content: [{jsonString}]. Corrupter file deleted");
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                    continue;
                }

                // Fills in app_version when it is missing, JSON null, blank or the literal text
                // "null", using the same fallback rule as GetSafeAppVersion.
                if (activityObject["app_version"] == null || 
                    activityObject["app_version"].Type == JTokenType.Null ||
                    string.IsNullOrWhiteSpace(activityObject["app_version"].ToString()) ||
                    activityObject["app_version"].ToString() == "null")
                {
                    activityObject["app_version"] = GetSafeAppVersion();
                }

                // artefact_path is a local path and is removed before posting. After a successful
                // upload, artefact_id takes its place.
                string artefactPath = "";
                if (activityObject.TryGetValue("artefact_path", out JToken artefactPathToken))
                {
                    activityObject.Remove("artefact_path");
                    artefactPath = artefactPathToken.Value<string>();

                    // If the path is empty or the artefact file no longer exists, the activity is
                    // still sent, just without an artefact_id.
                    if (!string.IsNullOrEmpty(artefactPath) && File.Exists(artefactPath))
                    {
                        string artefact;
                        try
                        {
                            // The artefact is encrypted with the same PlayerPrefs IV scheme as the
                            // activity, so it is decrypted the same way.
                            artefact = await File.ReadAllTextAsync(artefactPath, cts.Token);
                            artefact = _encryptionService.Decrypt(artefact, storedIV);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError($"Error decrypting artefact {artefactPath}: {ex}");
                            StatsLog.Log($"Error decrypting artefact {artefactPath}: {ex}. Deleting corrupted activity {file.Name}");
                            DeleteStoredArtifact(artefactPath);
                            if (file.Exists)
                            {
                                file.Delete();
                            }
                            continue;
                        }

                        (string artefactId, long artefactStatus, bool success) =
                            await UploadArtefactInternal(artefact, cts.Token);

                        if (!success)
                        {
                            // HTTP 400 and 422 are treated as permanent rejections, so both the
                            // artefact and its activity are deleted rather than retried.
                            if (artefactStatus == 400 || artefactStatus == 422)
                            {
                                StatsLog.Log($"Permanent artefact error ({artefactStatus}) for {file.Name}. Deleting activity and artefact.");
                                DeleteStoredArtifact(artefactPath);
                                if (file.Exists)
                                {
                                    file.Delete();
                                }
                                continue;
                            }

                            // Any other failure aborts the batch. This includes status 0 from the
                            // authorization check, a 2xx response with an empty id and network
                            // errors.
                            StatsLog.Log($"Aborting batch: transient error ({artefactStatus}) uploading artefact {artefactPath}");
                            return false;
                        }

                        activityObject["artefact_id"] = artefactId;
                        StatsLog.Log("Try send with artefactID=" + artefactId + " from cashed activity");
                    }
                }

                items.Add((file, activityObject, artefactPath));
            }

            // If every file was dropped, there is nothing to post. Returning true lets the flush
            // move on to the next batch.
            if (items.Count == 0)
            {
                return true;
            }

            return await SendPreparedBatchAsync(items, cts.Token);
        }

        /// <summary>
        /// Posts the prepared activities as one array and deletes their files and artefacts on
        /// success. On 400 or 422 it splits the batch in two and retries each half recursively
        /// until single bad items are isolated and deleted. If the left half fails for another
        /// reason, the right half is not attempted.
        /// </summary>
        private async UniTask<bool> SendPreparedBatchAsync(List<(FileInfo File, JObject ActivityObject, string ArtefactPath)> items, CancellationToken token)
        {
            if (items.Count == 0)
            {
                return true;
            }

            // Joined names are used only for the failure log.
            var fileNames = string.Join(", ", items.Select(x => x.File.Name));

            var postArray = new JArray();
            foreach ((FileInfo _, JObject activityObject, string _) in items)
            {
                // Null activity objects are left out of the posted array.
                if (activityObject != null)
                {
                    postArray.Add(activityObject);
                }
            }

            if (postArray.Count == 0)
            {
                return true;
            }

            string postString = postArray.ToString(Formatting.None);
            using UnityWebRequest request = UnityWebRequestHelper.PostWithJsonContent(_urlSettings.PostPlayerActivity, postString);
            _authorizationController.AddAuthorizationHeaders(request);

            if (!await ProcessRequestAsync(request, token, nameof(SendFileStoredActivity)))
            {
                StatsLog.Log($"Failed sending activity {fileNames} (status={request.responseCode})");

                // Only these two statuses lead to bisection. Other failures return false and keep
                // every file.
                if (request.responseCode == 400 || request.responseCode == 422)
                {
                    // A single rejected item is dropped together with its artefact. Returning true
                    // keeps the flush going.
                    if (items.Count == 1)
                    {
                        (FileInfo file, JObject activityObject, string artefactPath) single = items[0];
                        StatsLog.Log($"Server rejected single activity {single.file.Name} with HTTP {request.responseCode}. Deleting.");
                        DeleteStoredArtifact(single.artefactPath);
                        if (single.file.Exists)
                        {
                            single.file.Delete();
                        }
                        return true;
                    }

                    // The halves differ by at most one item: 7 items split into 3 and 4. With one
                    // bad item among 20, the splits go 20 → 10 → 5 → 2 or 3 → 1, and each good
                    // half is posted and deleted along the way.
                    var mid = items.Count / 2;
                    StatsLog.Log($"Batch of {items.Count} rejected with HTTP {request.responseCode}. Bisecting to isolate invalid files.");

                    List<(FileInfo, JObject, string)> leftHalf = items.GetRange(0, mid);
                    List<(FileInfo, JObject, string)> rightHalf = items.GetRange(mid, items.Count - mid);

                    if (!await SendPreparedBatchAsync(leftHalf, token))
                    {
                        return false;
                    }

                    return await SendPreparedBatchAsync(rightHalf, token);
                }

                return false;
            }

            List<ActivityData> activityList = JsonConvert.DeserializeObject<List<ActivityData>>(request.downloadHandler.text);
            
            // A null or empty response list returns true before the deletion loop. The files stay
            // on disk and are posted again by a later flush.
            if (activityList is null || activityList.Count == 0)
            {
                return true;
            }

            foreach (ActivityData responseActivity in activityList)
            {
                Logger.Log<BackendRequestsWrapper>(
                    $"ActivityResponse: id: {responseActivity?.Id} score: {responseActivity?.Scores ?? 0f}",
                    LogLevel.Debug);

                StatsLog.Log($"Activity successfully sent, id={responseActivity?.Id}");
            }

            // Files and their artefacts are deleted only after the server has returned a non-empty
            // activity list.
            foreach ((FileInfo file, JObject _, string artefactPath) in items)
            {
                // An empty artefactPath is harmless here. Path.Combine yields the Artifacts
                // directory itself, and File.Exists returns false for a directory.
                DeleteStoredArtifact(artefactPath);
                
                if (file.Exists)
                {
                    StatsLog.Log($"Deleting {file.Name}");
                    file.Delete();
                }
            }

            return true;
        }

        /// <summary>
        /// Encrypts the content into a new GUID-named .graphml file under Activities/Artifacts and
        /// returns its full path. That path is what SendFileStoredActivity expects in an activity's
        /// artefact_path.
        /// </summary>
        public string StoreArtifactCache(string content)
        {
            string fileName = Guid.NewGuid() + ".graphml";

            Logger.Log<BackendRequestsWrapper>($"StoreArtifactCache:\n{content} {fileName}", LogLevel.Debug);

            string storePath = Path.Combine(Application.persistentDataPath, "Activities", "Artifacts");

            if (!Directory.Exists(storePath))
            {
                Directory.CreateDirectory(storePath);
            }

            string storedIV = PlayerPrefs.GetString(IVDataKey);
            (string encrypted, string newIV) = _encryptionService.Encrypt(content.ToString(), storedIV);

            // The new IV is saved before the file is written. Decryption always reads the IV
            // current in PlayerPrefs.
            PlayerPrefs.SetString(IVDataKey, newIV);
            PlayerPrefs.Save();

            string fullPath = Path.Combine(storePath, fileName);

            File.WriteAllText(fullPath, encrypted);

            StatsLog.Log($"Artifact {fileName} saved");

            return fullPath;
        }

        /// <summary>
        /// The file name is a yyMMdd_HHmmss timestamp with tenths of a second, followed by the
        /// per-instance counter and .data. Only *.data files are picked up by the flush and by
        /// DeleteAllStoredActivity.
        /// </summary>
        public void StoreActivityData(string contextId, JObject metrics, JObject sessions,
            IReadOnlyDictionary<string, string> additionalInfos)
        {
            string fileName =
                $"{DateTime.Now:yyMMdd_HHmmssf}_{_activityStoreNumber}.data".Replace(" ", "").Replace(":", "-");

            // The counter keeps file names distinct when several activities are stored within the
            // same tenth of a second.
            _activityStoreNumber++;

            var json = new JObject
            {
                ["app_version"] = GetSafeAppVersion(),
                ["context_id"] = contextId,
                ["sessions"] = sessions
            };

            // A metrics object is created when none is given, so every stored activity carries a
            // creation_index.
            metrics ??= new JObject();
            metrics["creation_index"] = GetNextActivityCreationIndex();
            json["metrics"] = metrics;

            if (additionalInfos != null)
            {
                foreach (KeyValuePair<string, string> info in additionalInfos)
                {
                    if (!string.IsNullOrEmpty(info.Value))
                    {
                        json[info.Key] = info.Value;
                    }
                }
            }

            Logger.Log<BackendRequestsWrapper>(
                $"StoreActivityData:\n{json} {fileName}", LogLevel.Debug);

            // The IV is rotated in PlayerPrefs in the same way as in StoreArtifactCache.
            string storedIV = PlayerPrefs.GetString(IVDataKey);
            (string encrypted, string newIV) = _encryptionService.Encrypt(json.ToString(), storedIV);

            PlayerPrefs.SetString(IVDataKey, newIV);
            PlayerPrefs.Save();

            string storePath = Path.Combine(Application.persistentDataPath, "Activities");

            if (!Directory.Exists(storePath))
            {
                Directory.CreateDirectory(storePath);
            }

            string fullPath = Path.Combine(storePath, fileName);

            // Creates or truncates the file first. The writer then replaces its contents with the
            // encrypted text.
            File.WriteAllBytes(fullPath, Array.Empty<byte>());

            using var sw = new StreamWriter(fullPath, false);
            sw.Write(encrypted);
            sw.Close();

            StatsLog.Log($"Activity {fileName} for context {contextId} saved");
        }

        /// <summary>
        /// Reads the last index, adds one, saves it and returns it. For example, a stored "41"
        /// becomes 42. NumberStyles.None rejects signs and whitespace, and a value that cannot be
        /// parsed returns 0 without changing the stored key.
        /// </summary>
        private uint GetNextActivityCreationIndex()
        {
            string currentValue = PlayerPrefs.GetString(ActivityCreationIndexKey, "0");
            if (UInt32.TryParse(currentValue, NumberStyles.None, CultureInfo.InvariantCulture, out uint uintValue))
            {
                uintValue += 1;
                PlayerPrefs.SetString(ActivityCreationIndexKey, uintValue.ToString());
                PlayerPrefs.Save();
                LogService.Log<BackendRequestsWrapper>($"Incremented creation index: {uintValue}",LogLevel.Debug);
                return uintValue;
            }
            
            LogService.Log<BackendRequestsWrapper>($"Could not parse {currentValue} to uint", LogLevel.Error);
            return 0;
        }
        
        /// <summary>
        /// Callers pass the full path returned by StoreArtifactCache. Path.Combine returns a rooted
        /// second argument unchanged, so that exact file is deleted.
        /// </summary>
        private void DeleteStoredArtifact(string fileName)
        {
            LogService.Log<TalentAuthorizationController>("Trying to DeleteStoreArtifact - " + fileName + ".",
                LogLevel.Debug);

            string storePath = Path.Combine(Application.persistentDataPath, "Activities", "Artifacts");

            if (!Directory.Exists(storePath))
            {
                return;
            }

            string fullPath = Path.Combine(storePath, fileName);

            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        private void DeleteStoredActivity(string fileName)
        {
            LogService.Log<TalentAuthorizationController>("Trying to DeleteStoredAcitivity - " + fileName + ".",
                LogLevel.Debug);

            string storePath = Path.Combine(Application.persistentDataPath, "Activities");

            if (!Directory.Exists(storePath))
            {
                return;
            }

            string fullPath = Path.Combine(storePath, fileName);

            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }

        /// <summary>
        /// Deletes only *.data files in Activities. Artefact files under Activities/Artifacts are
        /// left as they are. Also resets the file-name counter.
        /// </summary>
        public void DeleteAllStoredActivity()
        {
            StatsLog.Log("Deleting all stored activities");

            LogService.Log<TalentAuthorizationController>("Trying to DeleteAllStoredActivity.", LogLevel.Debug);

            string storePath = Path.Combine(Application.persistentDataPath, "Activities");

            if (Directory.Exists(storePath))
            {
                var directoryInfo = new DirectoryInfo(storePath);
                FileInfo[] files = directoryInfo.GetFiles("*.data");

                foreach (FileInfo file in files)
                {
                    file.Delete();
                    StatsLog.Log($"Deleting {file.Name}");
                }
            }

            _activityStoreNumber = 0;
        }

        /// <summary>
        /// Falls back to the helper's client version when the provider gives null, whitespace or
        /// the literal text "null".
        /// </summary>
        private string GetSafeAppVersion()
        {
            string version = _appVersionProvider.CurrentVersion;
            if (string.IsNullOrWhiteSpace(version) || version == "null")
            {
                return UnityWebRequestHelper.ClientVersionValue;
            }
            return version;
        }

        /// <summary>
        /// Returns the artefact id, or an empty string on any failure. The status code is
        /// discarded.
        /// </summary>
        public async UniTask<string> UploadArtefact(string artefact, CancellationToken token)
        {
            (string id, _, _) = await UploadArtefactInternal(artefact, token);
            return id;
        }

        /// <summary>
        /// Returns (id, HTTP status, success). The status is 0 when the authorization check fails.
        /// Success also requires a non-empty id, so a 2xx response with an empty body still counts
        /// as a failure.
        /// </summary>
        private async UniTask<(string, long, bool)> UploadArtefactInternal(string artefact, CancellationToken token)
        {
            // string.GetHashCode is used only as a label that ties together the log lines of one
            // upload.
            var hash = artefact.GetHashCode();
            StatsLog.Log($"Uploading artefact {hash}");

            if (!await _authorizationController.CanUseBackend(token))
            {
                LogService.Log<BackendRequestsWrapper>("Can't send request to backend. Not authorized. Aborting!",
                    LogLevel.Error);
                StatsLog.Log($"Uploading artefact {hash} failed (cant send)");
                return (string.Empty, 0, false);
            }

            // Newlines are stripped before the body bytes and the SHA-1 checksum header are
            // computed, so the checksum matches the bytes actually sent.
            artefact = artefact.RemoveNewLines();
            var bytes = Encoding.UTF8.GetBytes(artefact);
            using UnityWebRequest request = UnityWebRequest.Put(_urlSettings.UploadArtefact, bytes);

            // UnityWebRequest.Put is used to attach the raw byte upload handler. The method is
            // then switched to POST.
            request.method = "POST";
            request.SetRequestHeader("Content-Type", "application/Cyberiada-GraphML");
            request.SetRequestHeader("X-Artefact-Type", "1");
            request.SetRequestHeader("X-Checksum", HashUtils.Sha1(artefact));

            _authorizationController.AddAuthorizationHeaders(request);

            if (!await ProcessRequestAsync(request, token, nameof(UploadArtefact)))
            {
                StatsLog.Log($"Uploading artefact {hash} failed (status={request.responseCode})");
                return (string.Empty, request.responseCode, false);
            }

            // The id comes back as a JSON string, so its quotes are removed.
            string artefactId = request.downloadHandler.text.Remove("\"");

            StatsLog.Log($"Uploaded artefact {hash}, id={artefactId}");
            return (artefactId, request.responseCode, !string.IsNullOrEmpty(artefactId));
        }
        
        /// <summary>
        /// Common send path for every request. It adds client headers, awaits the request with the
        /// caller's token and returns true only for a successful result. UniTask reports failed
        /// requests as UnityWebRequestException and cancellation as OperationCanceledException.
        /// Both are logged and turned into false, so callers read status through
        /// request.responseCode and dispose the request themselves.
        /// </summary>
        private static async UniTask<bool> ProcessRequestAsync(UnityWebRequest request, CancellationToken token,
            string methodName)
        {
            UnityWebRequestHelper.AddClientHeaders(request);
            try
            {
                await request.SendWebRequest().WithCancellation(token);
            }
            catch (UnityWebRequestException exception)
            {
                // A 404 is kept out of the Unity error console but is still logged through
                // LogService below.
                if(request.responseCode != 404)
                {
                    Debug.LogError(exception);
                }
                    
                LogService.Log<BackendRequestsWrapper>(
                    "Request from " + methodName + " failed. Exception occured during request.\n\n" +
                    UnityWebRequestLogHelper.GetMessage(request), LogLevel.Error);

                return false;
            }
            catch (OperationCanceledException)
            {
                LogService.Log<BackendRequestsWrapper>(
                    "Request from " + methodName + " failed. Operation canceled.\n\n" +
                    UnityWebRequestLogHelper.GetMessage(request), LogLevel.Error);

                return false;
            }

            // Checks the result in case the request completed without an exception but was not
            // successful.
            if (request.result != UnityWebRequest.Result.Success)
            {
                LogService.Log<BackendRequestsWrapper>(
                    "Request from " + methodName + " failed. Request completed with errors." +
                    UnityWebRequestLogHelper.GetMessage(request), LogLevel.Error);

                return false;
            }

            return true;
        }

        #endregion
    }
}
