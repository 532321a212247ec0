/*
 * Holds the per-level experience table for bears and computes experience thresholds.
 * InitializeAsync must be awaited before ExperienceCalculator is used: it loads award thresholds
 * from the backend into a map keyed by bear and level. GetExpForNextLevel prefers those thresholds
 * and falls back to the table in BearExperienceSettings.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models;
using LORNEREX.Runtime.Infrastructure.BackendServer;

namespace LORNEREX.Runtime.Data.Experience
{
    [CreateAssetMenu(
        menuName = "Dev/StaticData/Experience/Create Bear Experience Settings",
        fileName = "BearExperienceSettings")]
    public class BearExperienceSettings : ScriptableObject
    {
        public LevelExperienceData[] LevelExperienceDatas;

        public int MaxLevel;

        /// <summary>
        /// Numbers the entries 1..n by array position and sets MaxLevel one past the last; three
        /// entries give levels 1, 2, 3 and MaxLevel 4, and an empty or null table gives 1.
        /// </summary>
        private void OnLevelDataChange()
        {
            if (LevelExperienceDatas == null || LevelExperienceDatas.Length == 0)
            {
                MaxLevel = 1;
                return;
            }

            for (var i = 0; i < LevelExperienceDatas.Length; i++)
            {
                LevelExperienceDatas[i].Level = i + 1;
            }

            MaxLevel = LevelExperienceDatas[^1].Level + 1;
        }
    }

    public class ExperienceCalculator
    {
        private readonly IBackendRequestsWrapper _requests;
        private readonly BearExperienceSettings _settings;
        
        private Dictionary<BearID, Dictionary<int, float>> _requiredExp = new();
        
        public ExperienceCalculator(IBackendRequestsWrapper requests, BearExperienceSettings settings)
        {
            _requests = requests;
            _settings = settings;
        }
        
        public async UniTask InitializeAsync(CancellationToken token)
        {
            List<ServerAwardModel> responseByAwardLevels = await _requests.GetAwardsAsync(token, true);
            
            // The map is replaced before the null check, so a null response leaves it empty and
            // every lookup falls back to the settings.
            _requiredExp = new Dictionary<BearID, Dictionary<int, float>>();
            
            if (responseByAwardLevels == null)
                return;

            foreach (var award in responseByAwardLevels)
            {
                if (award.TraditionId.HasValue)
                {
                    var rawBearId = award.TraditionId.Value;
                    // Awards without a tradition id, or with one outside BearID, are skipped.
                    if (System.Enum.IsDefined(typeof(BearID), rawBearId))
                    {
                        var bearId = (BearID)rawBearId;
                        var level = award.AwardLevel;
                        var score = award.RequiredScores;

                        // The inner map is created once per bear; a repeated level overwrites the
                        // earlier value, so the last award listed wins.
                        _requiredExp.TryAdd(bearId, new Dictionary<int, float>());
                        _requiredExp[bearId][level] = score;
                    }
                }
            }
        }

        /// <summary>
        /// A bear or level the server gave no award for takes the settings' experience for that
        /// level; past the settings' levels it returns 0.
        /// </summary>
        public int GetExpForNextLevel(BearID bear, int currentLevel)
        {
            if (_requiredExp.TryGetValue(bear, out var levelMap))
            {
                if (levelMap.TryGetValue(currentLevel, out var reqScore))
                    return (int)reqScore;
                else
                    return GetSettingsExp(currentLevel); // Level-specific value not found
            }
            return GetSettingsExp(currentLevel); // Bear not found
        }

        private int GetSettingsExp(int level)
        {
            // The first entry whose Level matches wins; the table must not be null here.
            foreach (LevelExperienceData data in _settings.LevelExperienceDatas)
            {
                if (data.Level == level)
                    return data.NeededExperience;
            }

            return 0;
        }
    }
}
