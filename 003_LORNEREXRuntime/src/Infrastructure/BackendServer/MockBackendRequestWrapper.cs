/*
 * Stands in for IBackendRequestsWrapper with no network access. Every request completes at once
 * with a neutral value: null for strings, false for the disconnect request, a new empty list for
 * collections, and an ActivityData whose fields are unset. The store methods do nothing, and
 * StoreArtifactCache returns null. Code that treats null or false as failure takes its failure
 * path against this class. For example, TalentAuthorizationController.AuthorizeAsync stops at its
 * empty-login-link check, and UnauthorizeAsync stops when the disconnect returns false.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions.Models;

namespace LORNEREX.Runtime.Infrastructure.BackendServer
{
    public class MockBackendRequestWrapper : IBackendRequestsWrapper
    {
        public UniTask<string> GetTalentLogInLinkAsync(CancellationToken cancellationToken)
        {
            // A null link makes AuthorizeAsync log an error and return Failure before it opens any
            // URL.
            return UniTask.FromResult<string>(null);
        }

        public UniTask<string> GetUserAsync(CancellationToken cancellationToken)
        {
            return UniTask.FromResult<string>(null);
        }

        public UniTask SendUserAsync(string userData, CancellationToken cancellationToken)
        {
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Each call returns a new list, so callers may modify it without affecting later calls.
        /// The force flag is ignored.
        /// </summary>
        public UniTask<List<ServerGameInfo>> GetGamesListAsync(CancellationToken cancellationToken, bool force = false)
        {
            return UniTask.FromResult(new List<ServerGameInfo>());
        }

        public UniTask<List<ServerNewsModel>> GetNewsListAsync(CancellationToken cancellationToken, bool force = false)
        {
            return UniTask.FromResult(new List<ServerNewsModel>());
        }

        public UniTask InitializeCommonStorage(CancellationToken token)
        {
            return UniTask.CompletedTask;
        }

        public UniTask<List<BearTraditionModel>> GetTraditionsListAsync(CancellationToken cancellationToken, bool force = false)
        {
            return UniTask.FromResult(new List<BearTraditionModel>());
        }

        public UniTask<List<ServerUserRewardModel>> GetUserRewardsAsync(CancellationToken cancellationToken, bool force = false)
        {
            return UniTask.FromResult(new List<ServerUserRewardModel>());
        }

        public UniTask<List<ServerToolModel>> GetTraditionToolsAsync(int traditionId, CancellationToken cancellationToken, bool force = false)
        {
            return UniTask.FromResult(new List<ServerToolModel>());
        }

        public UniTask<List<ServerUserProgressModel>> GetUserProgressAsync(CancellationToken cancellationToken, bool force = false)
        {
            return UniTask.FromResult(new List<ServerUserProgressModel>());
        }

        public UniTask<List<ServerAwardModel>> GetAwardsAsync(CancellationToken cancellationToken, bool force = false)
        {
            return UniTask.FromResult(new List<ServerAwardModel>());
        }

        public UniTask<string> GetTalentId(CancellationToken cancellationToken)
        {
            // Returning null here would keep AuthorizeAsync's polling loop running until its token
            // is cancelled; in the document, that path is not reached because the null login link
            // stops the call first.
            return UniTask.FromResult<string>(null);
        }

        public UniTask<bool> RequestDisconnectFromTalent(CancellationToken cancellationToken)
        {
            // False makes UnauthorizeAsync report Failure, so the stored Talent id is kept.
            return UniTask.FromResult<bool>(false);
        }

        public UniTask<string> UploadArtefact(string artefact, CancellationToken token)
        {
            return UniTask.FromResult<string>(null);
        }

        public UniTask<ActivityData> PostActivity(string contextId, JObject metrics, JObject sessions, IReadOnlyDictionary<string, string> additionalInfo, CancellationToken cancellationToken)
        {
            // Id and Scores are left at null, which callers see as an activity with no server id
            // and no score.
            return UniTask.FromResult(new ActivityData());
        }

        public void DeleteAllStoredActivity()
        {
        }

        public void StoreActivityData(string contextId, JObject metrics, JObject sessions, IReadOnlyDictionary<string, string> additionalInfos)
        {
        }

        public string StoreArtifactCache(string content)
        {
            return null;
        }

        public UniTask SendAllStoredActivity()
        {
            return UniTask.CompletedTask;
        }
    }
}
