/*
 * Rewrites older saves into the current format in two stages. BeforeDecode works on the raw JSON
 * text. It swaps an old DeviceInfo type name and the old package name for current ones, renames an
 * analytics namespace and drops obsolete root entries, and PlayerPrefs flags make two of these
 * steps run only once per device. Migrate then works on the decoded key/object dictionary. It
 * turns an old AchievementData entry into AchievementsData and builds BearsData from the player
 * save with new abilities added.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.DataService;
using LORNEREX.Runtime.Meta;
using CR.DataService;
using BRAMENEX.DeviceInfoService;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.DataService
{
    public class SavesDataMigrator : IDataMigrator
    {
        private const string BackendDataMigrationFlag = "BackendDataMigrationFlag_v1.2.0";
        private const string WaveStatisticsMigrationFlag = "WaveStatisticsMigrationFlag_v1.4.2.0";

        private const string BerlogaPackageName = "org.privomex.berloga";
        private const string ApiaryDefencePackageName = "org.privomex.apiarydefence";
        
        public string BeforeDecode(string encodedStorage)
        {
            var deviceInfoAlias = JsonConvert.SerializeObject(typeof(DeviceInfo));
            // Replaces the old assembly-qualified type name, quotes included, with the serialized
            // current DeviceInfo type, so that type-tagged entries resolve when decoded.
            var migratedData = encodedStorage.Replace("\"LORNEREX.Runtime.Infrastructure.DeviceInfoService.DeviceInfo, BB_Runtime, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null\"", deviceInfoAlias);

            // The plain text replacements apply on every load. MigrateFromVersion120 and
            // UpdateOldStatistics parse the text as a JSON object and return it re-serialized
            // without indentation.
            migratedData = UpdatePackageName(migratedData);
            migratedData = MigrateFromVersion120(migratedData);
            migratedData = UpdateAnalyticsNamespace(migratedData);
            migratedData = UpdateOldStatistics(migratedData);

            return migratedData;
        }

        private string UpdatePackageName(string encodedStorage)
        {
            // Plain substring replace, so every occurrence anywhere in the text changes, not only
            // package fields.
            var migratedData = encodedStorage.Replace(BerlogaPackageName, ApiaryDefencePackageName);
            return migratedData;
        }

        private string UpdateAnalyticsNamespace(string encodedStorage)
        {
            var copy = encodedStorage;
            copy = copy.Replace("LORNEREX.Runtime.CustomAnalytics", "LORNEREX.Runtime.Analytics");
            return copy;
        }

        private string UpdateOldStatistics(string storage)
        {
            // The flag is set after the first run, so WaveStatisticsHistory is removed once per
            // device even if a later save writes it again.
            var migrationComplete = PlayerPrefs.GetInt(WaveStatisticsMigrationFlag, 0);

            if (migrationComplete == 1)
            {
                return storage;
            }

            var copy = storage;
            var root = JObject.Parse(copy);
            root.Remove("WaveStatisticsHistory");

            PlayerPrefs.SetInt(WaveStatisticsMigrationFlag, 1);

            return root.ToString(Formatting.None);
        }
        
        public void Migrate(Dictionary<string, object> storage)
        {
            MigrateFromVersion101(storage);
        }

        private static void MigrateFromVersion101(Dictionary<string, object> storage)
        {
            TryUpdateAchievementData(storage);
        }

        private static string MigrateFromVersion120(string storage)
        {
            // Runs only on devices that have the other migration marker and not yet this flag.
            // Removing the backend entry and UserTokens makes authorization start again from
            // PlayerPrefs or registration.
            var migrationCompleteKey = PlayerPrefs.HasKey("apiary_defence_migration_completed");
            
            if (migrationCompleteKey == false)
            {
                return storage;
            }
            
            var migrationComplete = PlayerPrefs.HasKey(BackendDataMigrationFlag);
            
            if (migrationComplete)
            {
                return storage;
            }
            
            var copy = storage;
            var root = JObject.Parse(copy);
            root.Remove(SaveKeys.BackendDataNameKey);
            root.Remove("UserTokens");

            PlayerPrefs.SetInt(BackendDataMigrationFlag, 1);

            return root.ToString(Formatting.None);
        }

        private static void TryUpdateAchievementData(Dictionary<string, object> storage)
        {
            UpdateAchievementData(storage);
            UpdateBearsData(storage);
        }

        private static void UpdateBearsData(IDictionary<string, object> storage)
        {
            // Runs only when a player save exists and BearsData does not, so repeated loads do not
            // add the abilities again.
            if (!storage.TryGetValue(SaveKeys.PlayerSaveNameKey, out var playerData))
            {
                return;
            }
            
            if (storage.ContainsKey(SaveKeys.BearsDataNameKey))
            {
                return;
            }

            var playerInfo = (PlayerInfo)playerData;

            var bearData = new BearsData()
            {
                ProfileBear = playerInfo.CurrentBear, Infos = playerInfo.BearsInfo
            };
            
            // Adds a fixed set of abilities to three bears.
            bearData.Infos[BearID.Beekeeper].ActiveAbilities.Add(ActiveAbilityID.MyWayOut);
            bearData.Infos[BearID.Constructor].ActiveAbilities.Add(ActiveAbilityID.ReserveCapacity);
            bearData.Infos[BearID.Constructor].PassiveAbilities.Add(PassiveAbilityID.StandbyGenerators);
            bearData.Infos[BearID.Programmer].ActiveAbilities.Add(ActiveAbilityID.Overload);
            bearData.Infos[BearID.Programmer].PassiveAbilities.Add(PassiveAbilityID.Cashback);
            
            storage[SaveKeys.BearsDataNameKey] = bearData;
        }

        private static void UpdateAchievementData(Dictionary<string, object> storage)
        {
            var achievementDataKey = "AchievementData";
            var achievementsDataKey = "AchievementsData";
            var achievementData = storage.TryGetValue(achievementDataKey, out var data);

            if (!achievementData)
            {
                return;
            }

            // Only the Beekeeper's achievement info is carried over, and other bears' entries in
            // the old data are dropped.
            var oldAchievementData = data as AchievementData;

            var newAchievementData = new AchievementsData()
            {
                ShouldShowEngagementNotification = oldAchievementData.ShouldShowEngagementNotification,
                AchievementsInfo = oldAchievementData.AchievementsInfo[BearID.Beekeeper]
            };

            // The old key is removed, so this conversion runs only once.
            storage.Remove(achievementDataKey);
            storage[achievementsDataKey] = newAchievementData;
        }
    }
}
