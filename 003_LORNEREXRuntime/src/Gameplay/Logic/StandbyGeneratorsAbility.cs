/*
 * Passive ability that shortens the cooldown of each active ability the bear holds, once.
 */
namespace LORNEREX.Runtime.Gameplay.Logic
{
    public sealed class StandbyGeneratorsAbility : PassiveAbilityBase
    {
        public override PassiveAbilityID ID => PassiveAbilityID.StandbyGenerators;

        private bool _isActivated;
        
        public override void Activate(Bear bear)
        {
            if (_isActivated)
                return;
            
            foreach ((ActiveAbilityID id, ActiveAbilityBase ability) in bear.ActiveAbilities)
            {
                // Cooldown 30 with PercentChange 20 becomes 24; the _isActivated flag stops later
                // calls from shrinking it again, and abilities gained afterwards keep their full
                // cooldown.
                ability.Cooldown *= CalculateReduction(PercentChange);
            }
            _isActivated = true;
        }
    }
}
