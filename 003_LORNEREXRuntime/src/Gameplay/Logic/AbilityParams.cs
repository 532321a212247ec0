/*
 * Describes ability tuning as per-level lists of named float parameters. A ScriptableObject base
 * class picks one level's list and pulls out the parameters named in ImportantSettings.
 * ActiveAbilityStaticData adds an ID, a usage-panel flag and an activation sound, and returns the
 * AbilitySettings member names as its basic settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [Serializable]
    public class AbilitySettingsPerLevel
    {
        public int BearLevel;
        public List<AbilityParameter> SettingsList;
    }

    [Serializable]
    public struct AbilityParameter
    {
        public AbilityParameter(string name, float value)
        {
            Name = name;
            Value = value;
        }
        
        public string Name;
        public float Value;
    }

    public abstract class AbilityStaticDataBase : ScriptableObject
    {
        protected virtual List<string> BasicSettings { get; }

        // Fields

        public AbilitySettingsPerLevel[] SettingsPerLevel;
        public List<string> ImportantSettings = new List<string>();

        // Methods

        public int GetLevelCap(int level)
        {
            // Turns a 1-based bear level into an array index clamped to SettingsPerLevel. With
            // three entries, level 1 gives index 0, level 0 also gives 0, and level 7 gives 2, so
            // the last entry is reused.
            return Mathf.Clamp(level - 1, 0, SettingsPerLevel.Length - 1);
        }

        public List<AbilityParameter> GetImportantSettings(int level)
        {
            level = GetLevelCap(level);
            
            List<AbilityParameter> importantSettings = new List<AbilityParameter>(); 
            foreach (string key in ImportantSettings)
            {
                // List.Find returns default(AbilityParameter) when no parameter has the name, so a
                // missing key gives Name null and Value 0 rather than an error. The results follow
                // the order of ImportantSettings.
                importantSettings.Add(SettingsPerLevel[level].SettingsList.Find(pair => pair.Name == key));
            }
            
            return importantSettings;
        }
    }

    public abstract class ActiveAbilityStaticData : AbilityStaticDataBase
    {
        protected override List<string> BasicSettings => new List<string>()
        {
            nameof(AbilitySettings.Cooldown),
            nameof(AbilitySettings.Duration),
            nameof(AbilitySettings.Damage),
            nameof(AbilitySettings.AttackRange),
            nameof(AbilitySettings.RateOfAttack),
            nameof(AbilitySettings.IdleWaitTime)
        };

        // Fields
        
        public ActiveAbilityID ID;
        public bool ShowUsagePanel = false;
        public Sounds.SoundsID ActivationSoundId;
    }
}
