/*
 * Wraps the backend calls for reading and sending user data and for fetching games, news,
 * traditions, rewards, tools, progress and awards. It also handles talent linking, artefact upload
 * and activity reporting. Activity can be posted at once or stored locally and sent later, and the
 * network calls are asynchronous UniTask methods.
 */
using System.Collections.Generic;
using System.Threading;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions.Models;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LORNEREX.Runtime.Infrastructure.BackendServer
{
    public interface IBackendRequestsWrapper
    {
        UniTask<string> GetTalentLogInLinkAsync(CancellationToken cancellationToken);
        UniTask<string> GetUserAsync(CancellationToken cancellationToken);
        UniTask SendUserAsync(string userData, CancellationToken cancellationToken);
        /// <summary>
        /// Several list getters share an optional force flag; callers that omit it pass false.
        /// </summary>
        UniTask<List<ServerGameInfo>> GetGamesListAsync(CancellationToken cancellationToken, bool force = false);
        UniTask<List<ServerNewsModel>> GetNewsListAsync(CancellationToken cancellationToken, bool force = false);
        UniTask InitializeCommonStorage(CancellationToken token);
        UniTask<List<BearTraditionModel>> GetTraditionsListAsync(CancellationToken cancellationToken, bool force = false);
        UniTask<List<ServerUserRewardModel>> GetUserRewardsAsync(CancellationToken cancellationToken, bool force = false);
        /// <summary>
        /// Tools are fetched for one tradition ID, with the token placed before the optional force
        /// flag.
        /// </summary>
        UniTask<List<ServerToolModel>> GetTraditionToolsAsync(int traditionId, CancellationToken cancellationToken, bool force = false);
        UniTask<List<ServerUserProgressModel>> GetUserProgressAsync(CancellationToken cancellationToken, bool force = false);
        UniTask<List<ServerAwardModel>> GetAwardsAsync(CancellationToken cancellationToken, bool force = false);
        UniTask<string> GetTalentId(CancellationToken cancellationToken);
        UniTask<bool> RequestDisconnectFromTalent(CancellationToken cancellationToken);
        UniTask<string> UploadArtefact(string artefact, CancellationToken token);
        /// <summary>
        /// Metrics and sessions travel as Newtonsoft JObject payloads, and the extra info as
        /// read-only string pairs.
        /// </summary>
        UniTask<ActivityData> PostActivity(string contextId, JObject metrics, JObject sessions, IReadOnlyDictionary<string, string> additionalInfo, CancellationToken cancellationToken);
        /// <summary>
        /// Synchronous and without a cancellation token, unlike most members here.
        /// </summary>
        void DeleteAllStoredActivity();
        /// <summary>
        /// Every argument after contextId defaults to null, so a call needs only the context ID.
        /// </summary>
        void StoreActivityData(string contextId, JObject metrics = null, JObject sessions = null, IReadOnlyDictionary<string, string> additionalInfos = null);
        string StoreArtifactCache(string content);
        /// <summary>
        /// The only asynchronous member that takes no cancellation token, so callers cannot cancel
        /// it.
        /// </summary>
        UniTask SendAllStoredActivity();
    }
}
