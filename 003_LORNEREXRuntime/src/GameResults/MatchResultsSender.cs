/*
 * Turns each finished wave's statistics into activity records and sends them to the backend. Wave
 * completion, game win and game loss all run one handler. The handler reads the newest wave
 * history entry, stores a wave record, a player record and one record per unit, then asks the
 * request wrapper to send everything stored. Unit figures arrive as flat "unitId.StatName" keys
 * and are regrouped into one model per unit id before the JSON is built. A unit's custom behaviour
 * file is uploaded at most once per sender, and the id it gets back, or an empty string, is kept
 * in a shared map for later waves.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LORNEREX.Runtime.Common;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Statistics;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.GameResults
{
    /// <summary>
    /// Zenject calls Initialize to subscribe to the game events and Dispose to unsubscribe, through
    /// IInitializable and IDisposable.
    /// </summary>
    public sealed class MatchResultsSender : IMatchResultsSender, IDisposable, IInitializable
    {
        private readonly MetricNameConfig _metricNameConfig;
        private readonly IWaveStatistics _waveStatistics;
        private readonly IBackendRequestsWrapper _requests;
        private readonly IContextProvider _contextProvider;
        private readonly IWaveController _waveController;
        private readonly EnemySpawner _enemySpawner;
        private readonly IBearController _bearController;
        private readonly IBattle _battle;
        private readonly IStaticDataService _staticDataService;
        /// <summary>
        /// Maps unit id to its uploaded behaviour artefact id, with an empty string marking a
        /// failed upload. Either value stops that unit's file from being read and uploaded again on
        /// later waves.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _savedArtifactsIDs = new ConcurrentDictionary<string, string>();

        public MatchResultsSender(MetricNameConfig metricNameConfig, IWaveStatistics waveStatistics,
            IBackendRequestsWrapper requests, IContextProvider contextProvider, IWaveController waveController,
            EnemySpawner enemySpawner, IBearController bearController, IBattle battle,
            IStaticDataService staticDataService)
        {
            _staticDataService = staticDataService;
            _metricNameConfig = metricNameConfig;
            _waveStatistics = waveStatistics;
            _requests = requests;
            _contextProvider = contextProvider;
            _waveController = waveController;
            _enemySpawner = enemySpawner;
            _bearController = bearController;
            _battle = battle;
        }

        /// <summary>
        /// One handler serves all three events, so wave completion, a win and a loss each trigger a
        /// full send.
        /// </summary>
        public void Initialize()
        {
            _enemySpawner.WaveCompleted += OnWaveFinished;
            _battle.GameWin += OnWaveFinished;
            _battle.GameLose += OnWaveFinished;
        }

        /// <summary>
        /// Removes the same three subscriptions Initialize added. A handler that is already running
        /// still finishes.
        /// </summary>
        public void Dispose()
        {
            _enemySpawner.WaveCompleted -= OnWaveFinished;
            _battle.GameWin -= OnWaveFinished;
            _battle.GameLose -= OnWaveFinished;
        }

        /// <summary>
        /// This is async void because it is an event handler, so the event source does not wait for
        /// it. Wave and player records are stored at once. Unit records are awaited because they
        /// may need file reads and artefact uploads. Only then is everything flushed in one send.
        /// </summary>
        private async void OnWaveFinished()
        {
            // Uses the last history entry, so this wave's entry must already be in History when
            // the event fires. An empty history cannot be indexed this way.
            WaveStatisticData statisticData = _waveStatistics.History[^1];
            StatsLog.Log($"Wave (level {statisticData.LevelIndex}, wave {statisticData.WaveIndex}, try {statisticData.Tries}) finished");
            SaveWaveActivity(statisticData);
            SavePlayerActivity(statisticData);
            await SaveUnitsActivity(statisticData);

            // Stored records are sent here, only after all three kinds have been stored.
            await _requests.SendAllStoredActivity();
        }

        private void SaveWaveActivity(WaveStatisticData statisticData)
        {
            var sessionsStats = GetSessionsStats(statisticData);

            var waveStats = new JObject
            {
                ["level"] = statisticData.LevelIndex,
                ["wave"] = statisticData.WaveIndex,
                ["try"] = statisticData.Tries,
                ["honey_left"] = statisticData.HoneyLeft,
                ["base_health_left "] = statisticData.BaseHealthLeft,
            };

            // Wave records are keyed by the current bear only, not by the level.
            var waveContextId = _contextProvider.GetContextId(_bearController.CurrentBearId);
            _requests.StoreActivityData(waveContextId, waveStats, sessionsStats);
        }

        private void SavePlayerActivity(WaveStatisticData statisticData)
        {
            var sessionsStats = GetSessionsStats(statisticData);

            var playerStats = new JObject
            {
                ["last_wave"] = statisticData.WaveIndex
            };

            foreach (var (key, value) in statisticData.PlayerStats)
            {
                // Every player stat key needs a name in the metric config, and that name becomes
                // the JSON field.
                string statName = _metricNameConfig.PlayerStatsNames[key];
                playerStats[statName] = value;
            }

            // Enemy counts are added only for levels whose static data has AutoReset set.
            if (_staticDataService.LevelsInfo[_waveController.Level].AutoReset)
            {
                foreach (var (key, value) in statisticData.EnemiesCount)
                {
                    // Turns a PascalCase enum name into snake case. An underscore goes before
                    // every capital letter except the first, then the whole name is lowercased, so
                    // a name like AbcDef becomes the field abc_def_count.
                    string enemyName = System.Text.RegularExpressions.Regex
                        .Replace(key.ToString(), "(?<!^)([A-Z])", "_$1")
                        .ToLower();
                    playerStats[enemyName + "_count"] = value;
                }
            }

            // Player records are keyed by the level and the current bear.
            var playerContextId = _contextProvider.GetContextId(_waveController.Level, _bearController.CurrentBearId);
            _requests.StoreActivityData(playerContextId, playerStats, sessionsStats);
        }

        /// <summary>
        /// Starts one SaveUnitActivity per unit before awaiting any of them, so file reads and
        /// uploads for different units overlap. WhenAll completes when every one has finished.
        /// </summary>
        private async UniTask SaveUnitsActivity(WaveStatisticData statisticData)
        {
            var sessionsStats = GetSessionsStats(statisticData);
            var unitStatsModels = GetStatsModels(statisticData);
            var uploadTasks = new List<UniTask>();

            foreach (var (id, model) in unitStatsModels)
            {
                uploadTasks.Add(SaveUnitActivity(id, statisticData.WaveIndex, model, sessionsStats));
            }

            await UniTask.WhenAll(uploadTasks);
        }

        /// <summary>
        /// Builds one unit's record. For a unit with a custom behaviour it also attaches an
        /// artefact id, uploading the behaviour file first if no id is saved for this unit yet.
        /// </summary>
        private async UniTask SaveUnitActivity(string id, int waveIndex, UnitStatsModel model, JObject sessions)
        {
            var unitStats = new JObject
            {
                ["last_wave"] = waveIndex,
                ["position_x"] = model.GridPosition.x,
                ["position_y"] = model.GridPosition.y,
                ["health_left"] = model.Health,
                ["upgradeLevel"] = model.UpgradeLevel,
            };

            var additionalInfo = new Dictionary<string, string>();

            // Written as 1 or 0 rather than as a JSON boolean.
            unitStats["isDefaultBehaviour"] = model.IsDefaultHsm ? 1 : 0;
            foreach (var (key, value) in model.Stats)
            {
                // Field names come from the config's unit stat names.
                string statName = _metricNameConfig.UnitStatsNames[key];
                unitStats[statName] = value;
            }

            var cts = new CancellationTokenSource();
            if (!model.IsDefaultHsm)
            {
                // A saved entry, even an empty one, skips the read and upload, and later waves
                // reuse it.
                if (!_savedArtifactsIDs.ContainsKey(id))
                {
                    var artefactContent = await File.ReadAllTextAsync(model.ArtefactPath, cts.Token);
                    var artefactId = await _requests.UploadArtefact(artefactContent, cts.Token);

                    // When the returned id is null or empty, the content goes to
                    // StoreArtifactCache instead, and the string it returns is sent as
                    // artefact_path. The empty id is remembered, so later waves send an empty
                    // artefact_id with no path and no retry.
                    if (artefactId.IsNullOrEmpty())
                    {
                        var artifactCacheJson = _requests.StoreArtifactCache(artefactContent);
                        _savedArtifactsIDs[id] = "";
                        additionalInfo["artefact_path"] = artifactCacheJson;
                        StatsLog.Log("Storing with aretfactPath=" + artifactCacheJson);
                    }
                    else
                    {
                        _savedArtifactsIDs[id] = artefactId;
                        StatsLog.Log("Storing with aretfactID=" + _savedArtifactsIDs[id]);
                    }
                }

                additionalInfo["artefact_id"] = _savedArtifactsIDs[id];
            }

            // Unit records are keyed by the level and the unit type. Two units of the same type on
            // one level therefore share a context id, but each still stores its own record.
            var unitContextId = _contextProvider.GetContextId(_waveController.Level, model.Unit);
            _requests.StoreActivityData(unitContextId, unitStats, sessions, additionalInfo);
        }

        public async UniTask<Result<MatchResult>> GetMatchResult()
        {
            var result = new MatchResult
            {
                BearScores = 1,
                UnitScores = 1
            };
            return Result<MatchResult>.Success(result);
        }

        /// <summary>
        /// Builds the same wave payload as SaveWaveActivity but posts it directly and awaits the
        /// response. A null response becomes a failure result.
        /// </summary>
        private async UniTask<Result<ActivityData>> UploadWaveActivity(WaveStatisticData statisticData,
            CancellationToken token)
        {
            var sessionsStats = GetSessionsStats(statisticData);

            var waveMetrics = new JObject
            {
                ["level"] = statisticData.LevelIndex,
                ["wave"] = statisticData.WaveIndex,
                ["try"] = statisticData.Tries,
                ["honey_left"] = statisticData.HoneyLeft,
                ["base_health_left "] = statisticData.BaseHealthLeft,
            };

            var playerContextId = _contextProvider.GetContextId(_bearController.CurrentBearId);
            var activityData = await _requests.PostActivity(playerContextId, waveMetrics, sessionsStats, null, token);
            return activityData == null ? Result<ActivityData>.Failure() : Result<ActivityData>.Success(activityData);
        }

        /// <summary>
        /// Posts the same payload as SavePlayerActivity directly, but without the enemy counts that
        /// AutoReset levels add.
        /// </summary>
        private async UniTask<Result<ActivityData>> UploadPlayerActivity(WaveStatisticData statisticData,
            CancellationToken token)
        {
            var sessionsStats = GetSessionsStats(statisticData);

            var playerMetrics = new JObject
            {
                ["last_wave"] = statisticData.WaveIndex
            };

            foreach (var (key, value) in statisticData.PlayerStats)
            {
                string statName = _metricNameConfig.PlayerStatsNames[key];
                playerMetrics[statName] = value;
            }

            var playerContextId = _contextProvider.GetContextId(_waveController.Level, _bearController.CurrentBearId);
            var activityData =
                await _requests.PostActivity(playerContextId, playerMetrics, sessionsStats, null, token);
            return activityData == null ? Result<ActivityData>.Failure() : Result<ActivityData>.Success(activityData);
        }

        /// <summary>
        /// All unit posts are started inside the loop and then awaited one by one. Failed posts add
        /// nothing, so the sum covers only successful units and the result is always a success. For
        /// example, scores of 2 and 3 plus one failure give 5.
        /// </summary>
        private async UniTask<Result<float>> UploadUnitsActivity(WaveStatisticData statisticData,
            CancellationToken token)
        {
            var sessionsStats = GetSessionsStats(statisticData);
            var unitStatsModels = GetStatsModels(statisticData);
            var uploadTasks = new List<UniTask<Result<float>>>();

            foreach (var (id, model) in unitStatsModels)
            {
                uploadTasks.Add(UploadUnitActivity(id, statisticData.WaveIndex, model, sessionsStats, token));
            }

            float totalScore = 0;
            foreach (var task in uploadTasks)
            {
                var uploadResult = await task;
                if (uploadResult.IsSuccess)
                {
                    totalScore += uploadResult.Value;
                }
            }

            return Result<float>.Success(totalScore);
        }

        /// <summary>
        /// Unlike SaveUnitActivity, a failed artefact upload sends only an empty artefact_id with
        /// no cached path. The passed token is used for the file read, the upload and the post.
        /// </summary>
        private async UniTask<Result<float>> UploadUnitActivity(string id, int waveIndex, UnitStatsModel model,
            JObject sessions,
            CancellationToken token)
        {
            var unitMetrics = new JObject
            {
                ["last_wave"] = waveIndex,
                ["position_x"] = model.GridPosition.x,
                ["position_y"] = model.GridPosition.y,
                ["health_left"] = model.Health,
                ["upgradeLevel"] = model.UpgradeLevel,
            };

            var additionalInfo = new Dictionary<string, string>();

            unitMetrics["isDefaultBehaviour"] = model.IsDefaultHsm ? 1 : 0;
            foreach (var (key, value) in model.Stats)
            {
                string statName = _metricNameConfig.UnitStatsNames[key];
                unitMetrics[statName] = value;
            }

            if (!model.IsDefaultHsm)
            {
                if (!_savedArtifactsIDs.ContainsKey(id))
                {
                    var artefactContent = await File.ReadAllTextAsync(model.ArtefactPath, token);
                    var artefactId = await _requests.UploadArtefact(artefactContent, token);

                    if (artefactId.IsNullOrEmpty())
                    {
                        _savedArtifactsIDs[id] = "";
                    }
                    else
                    {
                        _savedArtifactsIDs[id] = artefactId;
                    }
                }

                additionalInfo["artefact_id"] = _savedArtifactsIDs[id];
            }

            var unitContextId = _contextProvider.GetContextId(_waveController.Level, model.Unit);
            var activityData =
                await _requests.PostActivity(unitContextId, unitMetrics, sessions, additionalInfo, token);
            // A successful post yields the activity's Scores value, or its default when it has
            // none.
            return activityData == null
                ? Result<float>.Failure()
                : Result<float>.Success(activityData.Scores.GetValueOrDefault());
        }

        /// <summary>
        /// One unit's data for a single wave: fixed fields copied from its unit info, plus stat
        /// values summed by stat type.
        /// </summary>
        private sealed class UnitStatsModel
        {
            public string ArtefactPath;
            public bool IsDefaultHsm;
            public PlayerUnitType Unit;
            public Vector2Int GridPosition;
            public float Health;
            public uint UpgradeLevel;

            public readonly Dictionary<UnitStats, float> Stats = new Dictionary<UnitStats, float>();
        }

        /// <summary>
        /// Each key is split on dots. The first part picks the unit, and the second part must parse
        /// as a UnitStats name, or Enum.Parse throws. The unit id must also be present in
        /// UnitInfos. A unit's model is built from the first key seen for it, and later keys only
        /// add to its stats. Entries that map to the same unit and stat are summed: u.S.a = 3 and
        /// u.S.b = 4 both land on stat S and give 7.
        /// </summary>
        private static Dictionary<string, UnitStatsModel> GetStatsModels(WaveStatisticData data)
        {
            var models = new Dictionary<string, UnitStatsModel>();
            foreach (var (combinedName, value) in data.UnitStats)
            {
                string[] splitted = combinedName.Split(".");
                string unitId = splitted[0];

                var statType = Enum.Parse<UnitStats>(splitted[1]);

                StatisticsUnitInfo unitInfo = data.UnitInfos[unitId];
                if (!models.ContainsKey(unitId))
                {
                    var model = new UnitStatsModel
                    {
                        ArtefactPath = unitInfo.BehaviourPath,
                        Unit = unitInfo.Type,
                        IsDefaultHsm = unitInfo.IsDefaultHsm,
                        GridPosition = unitInfo.GridPosition,
                        Health = unitInfo.CurrentHealth,
                        UpgradeLevel = unitInfo.UpgradeLevel
                    };
                    models.Add(unitId, model);
                }

                var unitStatsModel = models[unitId];
                unitStatsModel.Stats.TryAdd(statType, 0);
                unitStatsModel.Stats[statType] += value;
            }

            return models;
        }

        /// <summary>
        /// Every stored or posted record carries these two playthrough GUIDs taken from the wave
        /// entry.
        /// </summary>
        private static JObject GetSessionsStats(WaveStatisticData waveStatisticData) =>
            new()
            {
                ["level_playthrough"] = waveStatisticData.LevelPlaythroughGUID,
                ["wave_playthrough"] = waveStatisticData.WavePlaythroughGUID,
            };
    }
}
