/*
 * Loads all static game data from Resources once, in the constructor, and serves it through
 * read-only views. Bears, achievements, abilities, tools and player unit configs are indexed into
 * dictionaries by their IDs. Level settings come from the LevelsInfo asset's WaveGroupList; the
 * scene and ambient providers index this list by level. Build and player-support settings are
 * single assets returned as loaded.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Data.PlayerSupport;
using LORNEREX.Runtime.Gameplay.Data;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.Services
{
    public class StaticDataService : IStaticDataService
    {
        /// <summary>
        /// Each access to these properties builds a new shallow copy. Callers cannot change the
        /// internal collections, but the copy is allocated on every read.
        /// </summary>
        public IReadOnlyDictionary<BearID, BearStaticData> Bears => new Dictionary<BearID, BearStaticData>(_bears);
        public IReadOnlyDictionary<AchievementId, AchievementStaticDataBase> Achievements => 
            new Dictionary<AchievementId, AchievementStaticDataBase>(_achievements);

        public IReadOnlyDictionary<ActiveAbilityID, ActiveAbilityStaticData> ActiveAbilities =>
            new Dictionary<ActiveAbilityID, ActiveAbilityStaticData>(_activeAbilities);

        public IReadOnlyDictionary<PassiveAbilityID, PassiveAbilityStaticData> PassiveAbilities =>
            new Dictionary<PassiveAbilityID, PassiveAbilityStaticData>(_passiveAbilities);

        public IReadOnlyDictionary<ToolID, ToolStaticData> Tools => new Dictionary<ToolID, ToolStaticData>(_tools);
        public IReadOnlyList<LevelSettings> LevelsInfo => new List<LevelSettings>(_levelsInfo);

        private Dictionary<BearID, BearStaticData> _bears;
        private Dictionary<AchievementId, AchievementStaticDataBase> _achievements;
        /// <summary>
        /// Unit configs are keyed by the pair (unit type, level) and are exposed only as a sequence
        /// of values.
        /// </summary>
        private Dictionary<(PlayerUnitType type, uint level), PlayerUnitConfig> _playerUnitConfigs;
        private Dictionary<ActiveAbilityID, ActiveAbilityStaticData> _activeAbilities;
        private Dictionary<PassiveAbilityID, PassiveAbilityStaticData> _passiveAbilities;
        private Dictionary<ToolID, ToolStaticData> _tools;
        private List<LevelSettings> _levelsInfo;
        private BuildInfo _buildInfo;
        private PlayerSupportSettings _playerSupportSettings;
        private readonly LauncherInfo _launcherInfo;

        public StaticDataService()
        {
            LoadData();
        }

        private void LoadData()
        {
            // ToDictionary throws ArgumentException if two assets share an ID, so IDs must be
            // unique within each folder.
            _bears = Resources.LoadAll<BearStaticData>(AssetDirectory.StaticData.Bears)
                .ToDictionary(x => x.ID, x => x);
            
            _achievements = Resources.LoadAll<AchievementStaticDataBase>(AssetDirectory.StaticData.Achievements)
                .ToDictionary(x => x.Id, x => x);
            
            _playerUnitConfigs = Resources.LoadAll<PlayerUnitConfig>(AssetDirectory.StaticData.PlayerUnits)
                .ToDictionary(x => (x.PlayerUnitType, x.Level), x => x);
            
            // Active abilities, passive abilities and tools share one folder. LoadAll<T> returns
            // only assets of type T, so each dictionary holds only its own type.
            _activeAbilities = Resources.LoadAll<ActiveAbilityStaticData>(AssetDirectory.StaticData.Abilities)
                .ToDictionary(x => x.ID, x => x);
            
            _passiveAbilities = Resources.LoadAll<PassiveAbilityStaticData>(AssetDirectory.StaticData.Abilities)
                .ToDictionary(x => x.ID, x => x);
            
            _tools = Resources.LoadAll<ToolStaticData>(AssetDirectory.StaticData.Abilities)
                .ToDictionary(x => x.ID, x => x);
            
            // The loaded asset is dereferenced immediately, so the LevelsInfo asset must exist at
            // this path.
            _levelsInfo = Resources.Load<LevelsInfo>(AssetDirectory.Level.Root + AssetName.LevelsInfo.LevelsInfo)
                .WaveGroupList;

            // These two loads are stored without checks and may hold null if the asset is missing.
            _buildInfo = Resources.Load<BuildInfo>(AssetDirectory.BuildConfig.Root + AssetName.BuildConfig.BuildConfig);
            _playerSupportSettings =
                Resources.Load<PlayerSupportSettings>(AssetDirectory.PlayerSupportSettings.Root +
                                                      AssetName.PlayerSupport.PlayerSupport);
        }

        public IEnumerable<PlayerUnitConfig> GetUnitConfigs() => _playerUnitConfigs.Values;

        public BuildInfo GetBuildConfig() => _buildInfo;
        public PlayerSupportSettings GetPlayerSupportSettings() => _playerSupportSettings;
    }
}
