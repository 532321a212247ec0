/*
 * Passive ability that raises each player unit's maximum and current health by a percent of its
 * maximum, once per unit.
 */
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using System.Collections.Generic;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class HighStrengthAbility : PassiveAbilityBase
    {
        private readonly ICharacterFactory _characterFactory;
        
        public override PassiveAbilityID ID => PassiveAbilityID.HighStrength;
        
        private readonly HashSet<PlayerUnit> _affectedUnits = new HashSet<PlayerUnit>();

        public HighStrengthAbility(ICharacterFactory characterFactory)
        {
            _characterFactory = characterFactory;
        }

        public override void Activate(Bear bear)
        {
            foreach (PlayerUnit playerUnit in _characterFactory.Registry.AllPlayerUnit)
            {
                // Units buffed by an earlier Activate call are skipped; units registered since
                // then are buffed on this call.
                if (_affectedUnits.Contains(playerUnit) == false)
                {
                    // MaxHP 200 at PercentChange 15 gives a bonus of 30: MaxHP becomes 230 and
                    // Current rises by the same 30, so the missing health stays the same.
                    float bonus = CalculateBonus(playerUnit.Health.MaxHP, PercentChange);
                    playerUnit.Health.MaxHP += bonus;
                    playerUnit.Health.Current += bonus;
                    _affectedUnits.Add(playerUnit);
                }
            }
        }
    }
}
