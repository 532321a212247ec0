/*
 * Base for abilities the player activates, which a bear's level configures and which can be locked
 * or unlocked at runtime. InjectData must run first: it stores the static data, then GetSettings
 * picks one per-level settings entry from it, and the named values in that entry fill the numeric
 * properties. Changing IsLocked raises Locked or Unlocked only on a real change. Reset clears the
 * lock.
 */
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.LogService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public abstract class ActiveAbilityBase : AbilityBase
    {
        /// <summary>
        /// Raised from the IsLocked setter before the backing field changes, so handlers that read
        /// IsLocked still see the old value.
        /// </summary>
        public event System.Action Locked, Unlocked;

        private bool _isLocked;

        public abstract ActiveAbilityID ID { get; }

        public bool IsLocked
        {
            get => _isLocked;
            protected set
            {
                // Setting the current value again returns early, so repeated locks raise no
                // duplicate events.
                if (_isLocked == value)
                {
                    return;
                }

                if (value)
                {
                    Locked?.Invoke();
                }
                else
                {
                    Unlocked?.Invoke();
                }

                _isLocked = value;
            }
        }

        public float Damage { get; private set; }
        public float AttackRange { get; private set; }
        public float RateOfAttack { get; private set; }
        /// <summary>
        /// Cooldown has a public setter, unlike the other stats, so outside code can change it
        /// after InjectData has filled it.
        /// </summary>
        public float Cooldown { get; set; }
        public float Duration { get; private set; }
        public float IdleWaitTime { get; private set; }

        public ActiveAbilityStaticData StaticData { get; private set; }
        public AbilitySettingsPerLevel AbilitySettings { get; private set; }

        /// <summary>
        /// Falls back to SoundsID.None while no static data has been injected.
        /// </summary>
        public SoundsID ActivationSoundId => StaticData != null ? StaticData.ActivationSoundId : SoundsID.None;

        public virtual void InjectData(ActiveAbilityStaticData staticData, int bearLevel)
        {
            StaticData = staticData;

            // GetSettings reads StaticData, so the assignment above must come first.
            AbilitySettings = GetSettings(bearLevel);

            // When the settings are missing, the stats keep whatever values they already had,
            // which is zero on a fresh instance.
            if (AbilitySettings != null)
            {
                // Each stat is looked up by its own property name, so the setting names in the
                // data must match these property names exactly.
                Cooldown = AbilitySettings.SettingsList
                    .Find(pair => pair.Name == nameof(Cooldown)).Value;
                Duration = AbilitySettings.SettingsList
                    .Find(pair => pair.Name == nameof(Duration)).Value;
                Damage = AbilitySettings.SettingsList
                    .Find(pair => pair.Name == nameof(Damage)).Value;
                AttackRange = AbilitySettings.SettingsList
                    .Find(pair => pair.Name == nameof(AttackRange)).Value;
                RateOfAttack = AbilitySettings.SettingsList
                    .Find(pair => pair.Name == nameof(RateOfAttack)).Value;
                IdleWaitTime = AbilitySettings.SettingsList
                    .Find(pair => pair.Name == nameof(IdleWaitTime)).Value;
            }
        }

        /// <summary>
        /// Only clears the lock, which raises Unlocked if the ability was locked; the stats are
        /// left as they are.
        /// </summary>
        public void Reset() => IsLocked = false;

        private AbilitySettingsPerLevel GetSettings(int level)
        {
            AbilitySettingsPerLevel[] props = StaticData.SettingsPerLevel;
            if (props == null || props.Length == 0)
            {
                LogService.Log<ActiveAbilityBase>("Static Data For Active Ability Is Empty", LogLevel.Warn);
                return null;
            }

            // This compares the level with the array length, not with the stored BearLevel values:
            // with three entries, level 5 returns the third entry.
            if (level >= props.Length)
            {
                return props[^1];
            }

            foreach (AbilitySettingsPerLevel properties in props)
            {
                if (properties.BearLevel == level)
                {
                    return properties;
                }
            }

            // When no entry's BearLevel matches the level, the first entry is used.
            return props[0];
        }
    }
}
