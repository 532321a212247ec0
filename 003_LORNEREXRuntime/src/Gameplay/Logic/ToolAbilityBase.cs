/*
 * ToolAbilityBase is the base for tool abilities. InjectData receives static data and the bear
 * level, picks the settings entry for that level, and reads PercentChange and the target unit type
 * from it. By default abilities activate per wave; subclasses may override Type.
 */
using LORNEREX.Runtime.Infrastructure.Services;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public abstract class ToolAbilityBase : AbilityBase
    {
        private ToolStaticData _staticData;

        public abstract ToolID ID { get; }
        public virtual ActivationType Type { get; } = ActivationType.Wave;

        public float PercentChange { get; private set; }
        public UnitType TargetUnitType { get; private set; }

        public virtual void InjectData(ToolStaticData staticData, int bearLevel)
        {
            _staticData = staticData;
            var settings = GetSettings(bearLevel);

            // The value is taken from the settings pair whose Name is exactly "PercentChange".
            PercentChange = settings.SettingsList
                .Find(pair => pair.Name == nameof(PercentChange)).Value;
            TargetUnitType = staticData.TargetUnitType;
        }

        /// <summary>
        /// The first rule compares the level with the array length, not with the BearLevel values.
        /// Example: with 3 entries, level 5 returns the last entry. With entries for levels 0, 1
        /// and 2, level 1 returns the entry marked 1. If no entry matches, the first entry is
        /// returned. Empty or null data logs a warning and returns a new default settings object.
        /// </summary>
        private AbilitySettingsPerLevel GetSettings(int bearLevel)
        {
            if (_staticData.SettingsPerLevel == null || _staticData.SettingsPerLevel.Length == 0)
            {
                LogService.Log<PassiveAbilityBase>($"Static Data For Tool Is Empty", LogLevel.Warn);
                return new AbilitySettingsPerLevel();
            }

            if (bearLevel >= _staticData.SettingsPerLevel.Length)
            {
                var settings = _staticData.SettingsPerLevel;
                return settings[settings.Length - 1];
            }

            foreach (var levelSettings in _staticData.SettingsPerLevel)
                if (levelSettings.BearLevel == bearLevel) return levelSettings;

            return _staticData.SettingsPerLevel[0];
        }
    }
}
