/*
 * Passive ability that multiplies each registered player unit's weapon damage by a percent
 * increase, once per unit.
 */
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using System.Collections.Generic;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public sealed class ModernizationAbility : PassiveAbilityBase
    {
        private readonly ICharacterFactory _characterFactory;
        public override PassiveAbilityID ID => PassiveAbilityID.Modernization;

        private readonly HashSet<PlayerUnit> _affectedUnits = new HashSet<PlayerUnit>();

        public ModernizationAbility(ICharacterFactory characterFactory)
        {
            _characterFactory = characterFactory;
        }

        public override void Activate(Bear bear)
        {
            foreach (PlayerUnit playerUnit in _characterFactory.Registry.AllPlayerUnit)
            {
                if (_affectedUnits.Contains(playerUnit) == false)
                {
                    // Damage 10 with PercentChange 25 becomes 12.5; the set keeps repeated
                    // Activate calls from compounding this on the same unit.
                    playerUnit.WeaponBase.Damage *= CalculateIncrease(PercentChange);
                    _affectedUnits.Add(playerUnit);
                }
            }
        }
    }
}
