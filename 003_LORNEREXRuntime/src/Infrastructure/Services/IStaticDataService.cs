/*
 * Gives read-only access to static game configuration. This covers dictionaries of bear,
 * achievement, ability and tool data keyed by their IDs, unit configs, build and player-support
 * settings, and an indexed list of level settings. It also defines the UnitType enum.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Data;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using LORNEREX.Runtime.Gameplay.Services;

namespace LORNEREX.Runtime.Infrastructure.Services
{
    public interface IStaticDataService
    {
        IReadOnlyDictionary<BearID, BearStaticData> Bears { get; }
        IReadOnlyDictionary<AchievementId, AchievementStaticDataBase> Achievements { get; }
        
        IReadOnlyDictionary<ActiveAbilityID, ActiveAbilityStaticData> ActiveAbilities { get; }
        IReadOnlyDictionary<PassiveAbilityID, PassiveAbilityStaticData> PassiveAbilities { get; }
        IReadOnlyDictionary<ToolID, ToolStaticData> Tools { get; }

        IEnumerable<PlayerUnitConfig> GetUnitConfigs();
        BuildInfo GetBuildConfig();
        Data.PlayerSupport.PlayerSupportSettings GetPlayerSupportSettings();
        IReadOnlyList<LevelSettings> LevelsInfo { get; }
    }
    
    /// <summary>
    /// None is 0, followed by two generic types numbered 1 and 2.
    /// </summary>
    public enum UnitType
    {
        None = 0,
        Type1 = 1,
        Type2 = 2
    }
}
