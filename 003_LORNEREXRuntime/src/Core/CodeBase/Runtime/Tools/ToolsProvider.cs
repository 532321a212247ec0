/*
 * Loads the tool catalogue once at startup and answers lookups by tradition. In the editor with
 * online loading off, it copies the built-in ToolsDatabase as it is. Otherwise it loads each
 * tradition's tools concurrently, trying the server first, then a per-tradition cache, then the
 * database. Once all of them are loaded, it fetches the user's rewards and progress to set unlock
 * flags, levels and score thresholds on those same ToolModel objects. _tools and _bearTools hold
 * the same instances, so a change made through one view shows in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions;
using LORNEREX.Runtime.Data;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using Cysharp.Threading.Tasks;
using CR.DataService;
using BRAMENEX.LogService;
using Sirenix.Utilities;
using UnityEngine;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Tools
{
    public sealed class ToolsProvider : IToolsProvider
    {
        private readonly ToolsDatabase _database;
        private readonly DebugSettings _debugSettings;
        private readonly ITraditionsProvider _traditionsProvider;
        private readonly IDataService _dataService;
        private readonly IBackendRequestsWrapper _requests;

        /// <summary>
        /// Tools grouped by tradition; each list holds the same objects that are in _tools.
        /// </summary>
        private readonly Dictionary<BearID, List<ToolModel>> _bearTools = new();
        private readonly List<ToolModel> _tools = new();

        public IReadOnlyList<ToolModel> Tools => _tools;

        public ToolsProvider(ToolsDatabase database, DebugSettings debugSettings, ITraditionsProvider traditionsProvider,
                             IDataService dataService, IBackendRequestsWrapper requests)
        {
            _database = database;
            _debugSettings = debugSettings;
            _traditionsProvider = traditionsProvider;
            _dataService = dataService;
            _requests = requests;
        }

        public async UniTask InitializeAsync()
        {
            // The offline editor path fills only the two collections; unlock and progress data are
            // never fetched, so tools keep their database values.
            if (Application.isEditor && _debugSettings.LoadOnlineData == false)
            {
                _tools.AddRange(_database.Tools);
                foreach (ToolModel toolModel in _database.Tools)
                {
                    BearID bearId = toolModel.TraditionId;
                    if (!_bearTools.ContainsKey(bearId))
                    {
                        _bearTools[bearId] = new List<ToolModel>();
                    }

                    _bearTools[bearId].Add(toolModel);
                }
            }
            else
            {
                CancellationTokenSource cts = new CancellationTokenSource();
                // All traditions from ITraditionsProvider load at the same time, and each call
                // adds to the shared collections.
                await UniTask.WhenAll(_traditionsProvider.Traditions.Select(traditionModel =>
                    InitializeTraditionToolsAsync(traditionModel.Id, cts.Token)));

                // Runs only after every tradition's tools are in _tools, because both steps look
                // tools up there by Id and would otherwise find nothing.
                await UniTask.WhenAll(SetUnlockedStatusAsync(cts), SetToolsProgressAsync(cts));
            }
        }

        public IReadOnlyList<ToolModel> GetTraditionTools(BearID bear)
        {
            // An unknown tradition gives an empty array instead of null, so callers can enumerate
            // the result without a check.
            return _bearTools.TryGetValue(bear, out List<ToolModel> traditionTools)
                ? traditionTools
                : Array.Empty<ToolModel>();
        }

        private async UniTask SetUnlockedStatusAsync(CancellationTokenSource cts)
        {
            List<ServerUserRewardModel> userRewards = await _requests.GetUserRewardsAsync(cts.Token);
            // If the user has no rewards, the award catalogue is not requested and no tool gets
            // unlocked.
            if (userRewards.IsNullOrEmpty())
            {
                return;
            }

            // A HashSet, so an award received more than once is handled only once.
            var receivedRewards = userRewards.Select(reward => reward.AwardId).ToHashSet();

            List<ServerAwardModel> awards = await _requests.GetAwardsAsync(cts.Token);
            foreach (int awardId in receivedRewards)
            {
                // If the catalogue request returns null, award is null for every id and nothing is
                // unlocked.
                ServerAwardModel award = awards?.FirstOrDefault(x => x.Id == awardId);
                if (award is not null && award.InstrumentId.HasValue)
                {
                    int? toolId = award.InstrumentId;
                    // Only the first tool with that Id is marked.
                    ToolModel targetTool = _tools.FirstOrDefault(tool => tool.Id == toolId);
                    if (targetTool is not null)
                    {
                        targetTool.IsUnlocked = true;
                    }
                }
            }
        }

        private async UniTask SetToolsProgressAsync(CancellationTokenSource cts)
        {
            List<ServerUserProgressModel> userProgress = await _requests.GetUserProgressAsync(cts.Token);
            List<ServerAwardModel> awards = await _requests.GetAwardsAsync(cts.Token);
            // Entries with a null InstrumentId fail the > 0 test and are dropped. Two entries with
            // the same InstrumentId make ToDictionary throw.
            Dictionary<int, ServerUserProgressModel> progressMap = userProgress?
                .Where(progress => progress.InstrumentId > 0)
                .ToDictionary(
                    progress => progress.InstrumentId ?? 0,
                    progress => progress
                ) ?? new Dictionary<int, ServerUserProgressModel>();

            foreach (ToolModel tool in _tools)
            {
                bool exists = progressMap.TryGetValue(tool.Id, out ServerUserProgressModel progress);
                // Example: progress with RewardLevel 2 and Scores 150 gives Level 2 and Scores
                // 150; with no entry the tool is reset to level 1 with 0 scores.
                tool.Level = exists ? progress.RewardLevel : 1;
                tool.Scores = exists ? progress.Scores : 0;
                tool.NextScores = 1;

                // The threshold shown is the one for the level after the current one, e.g. level 2
                // looks for an award with AwardLevel 3.
                int nextLevel = tool.Level + 1;
                if (awards is null || awards.Count == 0)
                {
                    tool.NextScores = 1;
                }
                else
                {
                    ServerAwardModel award = awards.FirstOrDefault(award => award.InstrumentId == tool.Id && award.AwardLevel == nextLevel);
                    // Example: an award with InstrumentId 7, AwardLevel 3 and RequiredScores 300
                    // gives NextScores 300 for tool 7 at level 2; if there is no such award,
                    // NextScores stays 1.
                    tool.NextScores = award?.RequiredScores ?? 1;
                }
            }
        }

        private async UniTask InitializeTraditionToolsAsync(int traditionId, CancellationToken token)
        {
            BearID bearID = (BearID)traditionId;
            // The list is created before the await, so GetTraditionTools finds a list for this
            // tradition even if the server returns nothing.
            if (!_bearTools.ContainsKey(bearID))
            {
                _bearTools[bearID] = new List<ToolModel>();
            }

            List<ServerToolModel> toolsList = await _requests.GetTraditionToolsAsync(traditionId, token);
            // A null from the server is the only thing that triggers a fallback; an empty list
            // counts as a valid answer.
            if (toolsList is null)
            {
                // On a cache hit, the code below builds tools from the cached list and saves it
                // back under the same key.
                if (_dataService.TryGet(GetDataKey(traditionId), out toolsList))
                {
                    LogService.Log<ToolsProvider>($"Используется закэшированный список инструментов для традиции #{traditionId} ({bearID}", LogLevel.Debug);
                }
                else
                {
                    LogService.Log<ToolsProvider>($"Используется зашитый в билд список инструментов для традиции #{traditionId} ({bearID}", LogLevel.Debug);
                    // The database fallback returns early, so it is never written to the cache and
                    // a later cache read can only return server data.
                    ToolModel[] toolModels = _database.Tools.Where(x => x.TraditionId == bearID).ToArray();
                    _bearTools[bearID].AddRange(toolModels);
                    _tools.AddRange(toolModels);
                    return;
                }
            }

            foreach (ServerToolModel serverModel in toolsList)
            {
                ToolModel toolModel = ToolModel.FromServerModel(serverModel);
                _bearTools[bearID].Add(toolModel);
                _tools.Add(toolModel);
            }

            // Saves after every server or cache load; an empty server list replaces any earlier
            // cache for this tradition.
            _dataService.Save(GetDataKey(traditionId), toolsList);
        }

        /// <summary>
        /// Example: tradition 3 gives the key "ToolsCache_3".
        /// </summary>
        private static string GetDataKey(int traditionId) => $"ToolsCache_{traditionId}";
    }
}
