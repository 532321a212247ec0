/*
 * Scales enemy stats per wave. Each multiplier is one plus its configured addition times an
 * integer factor, and GetMultiplierData applies all of them to an enemy config. The parameterless
 * constructor sets every multiplier to one, which leaves data unchanged.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public class WaveMultipliers
    {
        public float DamageToBaseMultiplier { get; private set; }
        public float RewardMultiplier { get; private set; }
        public float MaxHPMultiplier { get; private set; }
        public float DefenceMultiplier { get; private set; }
        public float SpeedMultiplier { get; private set; }
        public float DamageMultiplier { get; private set; }
        public float FireRateMultiplier { get; private set; }
        public float AttackTimeMultiplier { get; private set; }
        
        public WaveMultipliers(MultiplierAdditions additions, int multiplier)
        {
            // Example: an addition of 0.1 with factor 3 gives 1.3; a factor of 0 gives 1.
            DamageToBaseMultiplier = (1 + additions.DamageToBaseMultiplierAddiiton * multiplier);
            RewardMultiplier = (1 + additions.RewardMultiplierAddiiton * multiplier);
            MaxHPMultiplier = (1 + additions.MaxHPMultiplierAddiiton * multiplier);
            DefenceMultiplier =  (1 + additions.DefenceMultiplierAddiiton * multiplier);
            SpeedMultiplier = (1 + additions.SpeedMultiplierAddiiton * multiplier);
            DamageMultiplier = (1 + additions.DamageMultiplierAddiiton * multiplier);
            FireRateMultiplier = (1 + additions.FireRateMultiplierAddiiton * multiplier);
            // AttackTime is scaled like the others, so a positive addition lengthens attack time.
            AttackTimeMultiplier = (1 + additions.AttackTimeMultiplierAddiiton * multiplier);
        }
        public WaveMultipliers()
        {
            DamageToBaseMultiplier = 1;
            RewardMultiplier = 1;
            MaxHPMultiplier = 1;
            DefenceMultiplier = 1;
            SpeedMultiplier = 1;
            DamageMultiplier = 1;
            FireRateMultiplier = 1;
            AttackTimeMultiplier = 1;
        }

        public EnemyConfigData GetMultiplierData(EnemyConfigData data)
        {
            // Each field is scaled on the given data, which is then returned.
            data.DamageToBase *= this.DamageToBaseMultiplier;
            // Reward is unsigned, so it is scaled as a float and floored: 7 at 1.3 becomes 9.1 and
            // is stored as 9.
            data.Reward = (uint)Mathf.FloorToInt(data.Reward * this.RewardMultiplier);
            data.MaxHP *= this.MaxHPMultiplier;
            data.Defence *= this.DefenceMultiplier;
            data.Speed *= this.SpeedMultiplier;
            data.Damage *= this.DamageMultiplier;
            data.FireRate *= this.FireRateMultiplier;
            data.AttackTime *= this.AttackTimeMultiplier;

            return data;
        }
    }
}
