/*
 * Keeps the player's achievement state: which achievements are unlocked, their progress, and which
 * rewards have been handed out. All of it is saved as one AchievementsData object under a fixed
 * key. Initialize must run first. It loads that object, adds a default entry for every achievement
 * in static data, and grants any reward still owed. Live achievement objects are then passed to
 * Add, which restores their progress and listens for their events. Every unlock or increment
 * updates the saved object and saves it, and RewardIssued ensures each reward is given only once.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Services.Achievements;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using CR.DataService;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// Achievement info laid out per bear, created with empty maps for three bears. The service
    /// below loads and saves AchievementsData instead.
    /// </summary>
    [Serializable]
    public sealed class AchievementData
    {
        public bool ShouldShowEngagementNotification = false;
        public Dictionary<BearID, Dictionary<AchievementId, PlayerAchievementInfo>> AchievementsInfo =
            new Dictionary<BearID, Dictionary<AchievementId, PlayerAchievementInfo>>()
            {
                { BearID.Beekeeper, new Dictionary<AchievementId, PlayerAchievementInfo>() },
                { BearID.Programmer, new Dictionary<AchievementId, PlayerAchievementInfo>() },
                { BearID.Constructor, new Dictionary<AchievementId, PlayerAchievementInfo>() },
            };
    }

    /// <summary>
    /// The saved form: progress and unlock flag for each achievement, plus the ids whose reward has
    /// already been given.
    /// </summary>
    [Serializable]
    public sealed class AchievementsData
    {
        public bool ShouldShowEngagementNotification = false;
        public Dictionary<AchievementId, PlayerAchievementInfo> AchievementsInfo = new Dictionary<AchievementId, PlayerAchievementInfo>();
        public HashSet<AchievementId> RewardIssued = new HashSet<AchievementId>();
    }

    public class AchievementService : IAchievementService, IInitializable
    {
        public event Action<AchievementBase> AchievementUnlocked;

        public bool ShouldShowEngagementNotification
        {
            get { return _data.ShouldShowEngagementNotification; }
        }

        public IReadOnlyDictionary<AchievementId, AchievementStaticDataBase> AllAchievements
        {
            get { return _all; }
        }

        public IReadOnlyList<AchievementId> UnlockedAchievements
        {
            get { return _unlockedAchievements; }
        }

        public IReadOnlyList<AchievementId> LockedAchievements
        {
            get { return _lockedAchievements; }
        }

        /// <summary>
        /// PlayerPrefs key marking that the one-time Copter grant in Initialize has already run.
        /// </summary>
        private const string AchievementMigrationFlag = "ApiaryDefenceAchievementMigrationFlag";

        private readonly AchievementRewardService _rewardService;
        private readonly IStaticDataService _staticDataService;
        private readonly IDataService _dataService;

        private readonly Dictionary<AchievementId, AchievementStaticDataBase> _all = new();
        private readonly List<AchievementId> _unlockedAchievements = new List<AchievementId>();
        private readonly List<AchievementId> _lockedAchievements = new List<AchievementId>();

        private readonly string _dataKey;
        private AchievementsData _data;

        public AchievementService(
            AchievementRewardService rewardService,
            IStaticDataService staticDataService,
            IDataService dataService)
        {
            _rewardService = rewardService;
            _staticDataService = staticDataService;
            _dataService = dataService;

            _dataKey = SaveKeys.AchievementsDataNameKey;
        }

        public void Initialize()
        {
            // Loads the saved object, with a new AchievementsData passed as the default.
            _dataService.TryGet<AchievementsData>(_dataKey, out _data, new AchievementsData());

            _unlockedAchievements.AddRange(_data.AchievementsInfo.Where(x => x.Value.IsUnlocked).Select(x => x.Key));

            bool saveRequired = false;
            foreach (var (name, staticData) in _staticDataService.Achievements)
            {
                _all.Add(name, staticData);
                // TryAdd returns false for ids already in the save, so existing progress is kept.
                // A save is needed only when static data contains ids the save lacks.
                saveRequired |= _data.AchievementsInfo.TryAdd(name, new PlayerAchievementInfo()
                {
                    IsUnlocked = false,
                    Progress = 0,
                });
            }

            // Grants rewards for achievements saved as unlocked but missing from RewardIssued.
            foreach (var (id, info) in _data.AchievementsInfo)
            {
                if (_data.RewardIssued.Contains(id) == false && info.IsUnlocked)
                {
                    TryGiveReward(id);
                }
            }

            // Runs once while the flag key stays in PlayerPrefs. When the other migration key
            // exists and the Copter reward is already recorded, that reward is given again without
            // the RewardIssued check, and then the flag is set.
            if (PlayerPrefs.HasKey("apiary_defence_migration_completed")
                && PlayerPrefs.HasKey(AchievementMigrationFlag) == false
                && _data.RewardIssued.Contains(AchievementId.Copter))
            {
                GiveRewardUnchecked(AchievementId.Copter);
                PlayerPrefs.SetInt(AchievementMigrationFlag, 1);
            }

            // Reward grants save on their own, so this save covers only the new default entries.
            if (saveRequired)
            {
                _dataService.Save(_dataKey, _data);
            }
        }

        public bool IsUnlocked(AchievementId id)
        {
            return _unlockedAchievements.Contains(id);
        }

        /// <summary>
        /// Already-unlocked achievements are skipped and get no event handlers. Others get their
        /// saved progress back through SetProgressUnchecked and join the locked list.
        /// </summary>
        public void Add(AchievementBase achievement)
        {
            var id = achievement.BaseData.Id;
            if (_unlockedAchievements.Contains(id))
                return;
            achievement.Unlocked += OnAchievementUnlocked;
            achievement.OnIncrement += OnAchievementIncrement;

            if (_data.AchievementsInfo.TryGetValue(id, out var info))
            {
                achievement.SetProgressUnchecked(info.Progress);
            }

            _lockedAchievements.Add(id);
        }

        public void Add(IEnumerable<AchievementBase> achievements)
        {
            foreach (var a in achievements)
            {
                Add(a);
            }
        }

        /// <summary>
        /// Indexes the saved entry directly, so this needs Initialize to have run. The id is
        /// appended with no duplicate check.
        /// </summary>
        public void RegisterUnlockedAchievement(AchievementId name)
        {
            _unlockedAchievements.Add(name);

            if (_lockedAchievements.Contains(name))
            {
                _lockedAchievements.Remove(name);
            }

            TryGiveReward(name);

            _data.AchievementsInfo[name].IsUnlocked = true;
            _dataService.Save(_dataKey, _data);
        }

        /// <summary>
        /// Reverses registration: the id goes back to the locked list, any issued reward is taken
        /// back, and the saved flag is cleared.
        /// </summary>
        public void UnregisterUnlockedAchievement(AchievementId name)
        {
            _lockedAchievements.Add(name);

            if (_unlockedAchievements.Contains(name))
            {
                _unlockedAchievements.Remove(name);
            }

            TryRemoveReward(name);

            _data.AchievementsInfo[name].IsUnlocked = false;
            _dataService.Save(_dataKey, _data);
        }

        public void RequestEngagementNotificationShow()
        {
            _data.ShouldShowEngagementNotification = true;
            _dataService.Save(_dataKey, _data);
        }

        public void EngagementNotificationShowed()
        {
            _data.ShouldShowEngagementNotification = false;
            _dataService.Save(_dataKey, _data);
        }

        private void OnAchievementUnlocked(AchievementBase achievement)
        {
            var data = achievement.BaseData;
            RegisterUnlockedAchievement(data.Id);
            // Registration has already put the id in RewardIssued, so this call gives nothing
            // more.
            TryGiveReward(data.Id);

            AchievementUnlocked?.Invoke(achievement);
        }

        private void TryGiveReward(AchievementId id)
        {
            if (_data.RewardIssued.Contains(id))
                return;

            GiveRewardUnchecked(id);
        }

        /// <summary>
        /// Records the id, then calls the data service's parameterless Save instead of the keyed
        /// one.
        /// </summary>
        private void GiveRewardUnchecked(AchievementId id)
        {
            var staticData = _staticDataService.Achievements[id];
            _rewardService.GiveReward(staticData);

            _data.RewardIssued.Add(id);
            _dataService.Save();
        }

        /// <summary>
        /// Returns early unless a reward is recorded, so unregistering twice removes the reward
        /// only once.
        /// </summary>
        private void TryRemoveReward(AchievementId id)
        {
            if (_data.RewardIssued.Contains(id) == false)
                return;

            var staticData = _staticDataService.Achievements[id];
            _rewardService.RemoveReward(staticData);

            _data.RewardIssued.Remove(id);
            _dataService.Save();
        }

        /// <summary>
        /// Copies the current progress into the saved entry and saves on every increment.
        /// </summary>
        private void OnAchievementIncrement(AchievementBase achievement)
        {
            var name = achievement.BaseData.Id;
            _data.AchievementsInfo[name].Progress = achievement.CurrentProgress;
            _dataService.Save(_dataKey, _data);
        }
    }
}
