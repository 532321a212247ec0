/*
 * Keeps each bear's persistent progress in BearsData, stored under one save key. Initialize loads
 * it, adds entries for bears from static data, rebuilds tool lists from the tools provider and
 * grants the LED tool. After that, every mutating method saves immediately. UpdateBearsExperience
 * overwrites experience and level with backend values and raises OnBearLevelUp for each bear whose
 * level rose. Initialize must run before any property or per-bear method, because they all read
 * _data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models;
using LORNEREX.Runtime.Data.Experience;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Data;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.Services;
using Cysharp.Threading.Tasks;
using CR.DataService;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LORNEREX.Runtime.Meta
{
    using Debug = UnityEngine.Debug;

    public sealed class BearService : IBearService
    {
        public event Action<BearID> OnBearLevelUp;

        private readonly string _dataKey;
        private readonly IDataService _dataService;
        private readonly IStaticDataService _staticDataService;
        private readonly ExperienceCalculator _experienceCalculator;
        private readonly IBackendRequestsWrapper _requests;
        private readonly IToolsProvider _toolsProvider;
        /// <summary>
        /// Filled only by Initialize, in the order static data lists the bears.
        /// </summary>
        private readonly List<BearID> _allBears = new List<BearID>();

        private BearsData _data;

        public BearService(IBackendRequestsWrapper requests,
            IDataService dataService,
            IStaticDataService staticDataService,
            ExperienceCalculator experienceCalculator,
            IToolsProvider toolsProvider)
        {
            _requests = requests;
            _toolsProvider = toolsProvider;
            _experienceCalculator = experienceCalculator;
            _dataService = dataService;
            _staticDataService = staticDataService;
            _dataKey = SaveKeys.BearsDataNameKey;
        }

        public IReadOnlyList<BearID> AllBears => _allBears;
        public BearID ProfileBear => _data.ProfileBear;
        public BearInfo Info => GetInfo(ProfileBear);
        public BearGender Gender => GetGender(ProfileBear);
        public int Level => Info.Level;
        public int Exp => Info.Experience;
        public int ExpForLevelUp => GetExpForLevelUp(ProfileBear);
        /// <summary>
        /// Multiplying by 1f forces float division: 50 exp of a 200 requirement gives 0.25. A zero
        /// requirement yields infinity, or NaN when Exp is also zero.
        /// </summary>
        public float ExpPercent => Exp * 1f / ExpForLevelUp;

        public void Initialize()
        {
            // A fresh BearsData, with its randomly chosen profile bear, is passed as the fallback
            // value for this key.
            _dataService.TryGet(_dataKey, out _data, new BearsData());
            
            bool hasChanges = false;
            
            // Existing saved entries are left as they are. Only bears missing from the save get a
            // new entry seeded with their static abilities and a gender picked with roughly even
            // odds.
            foreach ((BearID bearID, BearStaticData bearStaticData) in _staticDataService.Bears)
            {
                _allBears.Add(bearID);
                
                if (!_data.Infos.ContainsKey(bearID))
                {
                    BearInfo info = new BearInfo()
                    {
                        ActiveAbilities = bearStaticData.ActiveAbilities.ToList(),
                        PassiveAbilities = bearStaticData.PassiveAbilities.ToList(),
                        Gender = UnityEngine.Random.value > .5f ? BearGender.Male : BearGender.Female
                    };

                    _data.Infos.Add(bearID, info);
                    hasChanges = true;
                }
            }
            
            // Saves once, and only when at least one new entry was added.
            if (hasChanges)
            {
                _dataService.Save(_dataKey, _data);
            }

            // Every enum value is visited. ProcessTradition skips None, and every other value
            // needs an entry by now, or the dictionary indexer in GetInfo throws
            // KeyNotFoundException.
            foreach (BearID bearID in Enum.GetValues(typeof(BearID)))
            {
                ProcessTradition(bearID);
            }
            
            // Runs after the tool lists are rebuilt. Each call adds LED and saves only if the bear
            // does not already have it.
            UnlockTool(BearID.Beekeeper, ToolID.LED);
            UnlockTool(BearID.Programmer, ToolID.LED);
            UnlockTool(BearID.Constructor, ToolID.LED);
        }

        /// <summary>
        /// Backend values replace local ones rather than being added to them. With a null response
        /// nothing changes and nothing is saved.
        /// </summary>
        public async UniTask UpdateBearsExperience(CancellationToken token)
        {
            List<ServerUserProgressModel> models = await _requests.GetUserProgressAsync(token, true);
            if (models is null) return;

            foreach (var model in models)
            {
                // Entries without a tradition id, or whose id is not a defined BearID, are
                // skipped. Any defined id must already have an entry in Infos, or the indexer
                // throws.
                if (model.TraditionId == null) continue;
                int rawID = model.TraditionId.Value;

                if (Enum.IsDefined(typeof(BearID), rawID))
                {
                    BearID bearID = (BearID)rawID;
                    int exp = model.Scores;
                    int level = model.RewardLevel;
                    int previousLevel = _data.Infos[bearID].Level;

                    _data.Infos[bearID].Experience = exp;
                    _data.Infos[bearID].Level = level;
                    // Fires only when the level goes up: 3 to 4 raises the event, while 4 to 4 or
                    // 4 to 3 does not.
                    if (level > previousLevel)
                        OnBearLevelUp?.Invoke(bearID);
                }
            }
            // Saves after the loop, even when no model matched a bear.
            _dataService.Save(_dataKey, _data);
        }

        /// <summary>
        /// Rebuilds one bear's tool list from the tools provider. It clears the list and then adds
        /// only unlocked tools whose Id is 1 or 2, cast to ToolID, so tools the bear had before
        /// that are not among these are dropped. The Contains check keeps duplicates out. Nothing
        /// is saved here; the list is persisted by the next Save call.
        /// </summary>
        private void ProcessTradition(BearID bearID)
        {
            if (bearID == BearID.None) return;
            
            IReadOnlyList<ToolModel> tools = _toolsProvider.GetTraditionTools(bearID);            
            BearInfo info = GetInfo(bearID);
            info.Tools.Clear();
            
            foreach (var tool in tools)
            {
                if (tool.Id is not (1 or 2)) continue;

                if (tool.IsUnlocked && !info.Tools.Contains((ToolID)tool.Id))
                {
                    info.Tools.Add((ToolID)tool.Id);
                }
            }
        }

        /// <summary>
        /// Only logs an error and changes nothing; experience is now set from server data in
        /// UpdateBearsExperience.
        /// </summary>
        public void AddExp(BearID bear, int exp)
        {
            Debug.LogError("Can't add exp to bear. This isn't longer supported. Now exp come from server");
        }

        public BearGender GetGender(BearID bear)
        {
            return GetInfo(bear).Gender;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a bear that has no entry. All per-bear methods and the
        /// profile properties go through this lookup.
        /// </summary>
        public BearInfo GetInfo(BearID bear)
        {
            return _data.Infos[bear];
        }

        /// <summary>
        /// The bear is stored and saved without checking that it has an entry, so the profile
        /// properties only work for bears that do.
        /// </summary>
        public void SelectBear(BearID bear)
        {
            _data.ProfileBear = bear;
            _dataService.Save(_dataKey, _data);
        }

        public void ChangeGender(BearGender gender)
        {
            ChangeGender(ProfileBear, gender);
        }

        public void ChangeGender(BearID bear, BearGender gender)
        {
            GetInfo(bear).Gender = gender;
            _dataService.Save(_dataKey, _data);
        }

        /// <summary>
        /// Adds without a Contains check, so repeated calls store the id more than once, unlike
        /// UnlockTool.
        /// </summary>
        public void UnlockPassiveAbility(BearID bear, PassiveAbilityID id)
        {
            GetInfo(bear).PassiveAbilities.Add(id);
            _dataService.Save(_dataKey, _data);
        }

        public void UnlockTool(BearID bear, ToolID id)
        {
            BearInfo info = GetInfo(bear);

            if (!info.Tools.Contains(id))
            {
                info.Tools.Add(id);
                _dataService.Save(_dataKey, _data);
            }            
        }

        public void UnlockActiveAbility(BearID bear, ActiveAbilityID id)
        {
            GetInfo(bear).ActiveAbilities.Add(id);
            _dataService.Save(_dataKey, _data);
        }

        /// <summary>
        /// Returns without saving when the ability is absent. List.Remove deletes only the first
        /// occurrence of the id.
        /// </summary>
        public void LockPassiveAbility(BearID bear, PassiveAbilityID id)
        {
            var info = GetInfo(bear);

            if (!info.PassiveAbilities.Contains(id))
            {
                return;
            }

            info.PassiveAbilities.Remove(id);
            _dataService.Save(_dataKey, _data);
        }

        /// <summary>
        /// Same pattern as LockPassiveAbility: save only when the tool was present, and remove only
        /// its first occurrence.
        /// </summary>
        public void LockTool(BearID bear, ToolID id)
        {
            var info = GetInfo(bear);

            if (!info.Tools.Contains(id))
            {
                return;
            }

            info.Tools.Remove(id);
            _dataService.Save(_dataKey, _data);
        }

        /// <summary>
        /// Returns without saving when the ability is absent. Only the first occurrence is removed.
        /// </summary>
        public void LockActiveAbility(BearID bear, ActiveAbilityID id)
        {
            var info = GetInfo(bear);
            if (!info.ActiveAbilities.Contains(id))
            {
                return;
            }

            info.ActiveAbilities.Remove(id);
            _dataService.Save(_dataKey, _data);
        }

        /// <summary>
        /// The requirement depends on both the bear and its current level, and the experience
        /// calculator computes it.
        /// </summary>
        public int GetExpForLevelUp(BearID bear)
        {
            var info = GetInfo(bear);
            return _experienceCalculator.GetExpForNextLevel(bear, info.Level);
        }
    }
}
