/*
 * Base for passive abilities. InjectData picks the settings entry for the bear's level from static
 * data and reads PercentChange and the target unit type from it. Type defaults to Wave unless a
 * subclass overrides it, as CashbackAbility does.
 */
using LORNEREX.Runtime.Infrastructure.Services;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public abstract class PassiveAbilityBase : AbilityBase
    {
        private PassiveAbilityStaticData _staticData;
        public abstract PassiveAbilityID ID { get; }
        public virtual ActivationType Type { get; } = ActivationType.Wave;
        
        public float PercentChange { get; private set; }
        public UnitType TargetUnitType { get; private set; }
        
        public void InjectData(PassiveAbilityStaticData staticData, int bearLevel)
        {
            _staticData = staticData;
            
            AbilitySettingsPerLevel settings = GetSettings(bearLevel);
            // Takes the value of the entry named exactly PercentChange in the chosen level's list.
            PercentChange = settings.SettingsList.Find(pair => pair.Name == "PercentChange").Value;
            TargetUnitType = staticData.TargetUnitType;
        }

        private AbilitySettingsPerLevel GetSettings(int bearLevel)
        {
            // Missing or empty data yields a default settings entry after a warning.
            if (_staticData.SettingsPerLevel == null || _staticData.SettingsPerLevel.Length == 0)
            {
                BRAMENEX.LogService.LogService.Log<PassiveAbilityBase>("Static Data For Passive Ability Is Empty", LogLevel.Warn);
                return new AbilitySettingsPerLevel();
            }
            
            // Compares the level to the array length, not to stored BearLevel values: with three
            // entries, level 3 or 5 gets the last entry.
            if (bearLevel >= _staticData.SettingsPerLevel.Length)
            {
                var lastAbility = _staticData.SettingsPerLevel[_staticData.SettingsPerLevel.Length - 1];
                return lastAbility;
            }
            
            foreach (AbilitySettingsPerLevel levelAndSettings in _staticData.SettingsPerLevel)
            {
                if (levelAndSettings.BearLevel == bearLevel)
                    return levelAndSettings;
            }

            // A level below the length with no matching BearLevel falls back to the first entry.
            return _staticData.SettingsPerLevel[0];
        }
    }
}
