/*
 * Melee enemy weapon that calls EnemyMeleeAttack.TryAttack every frame while firing is on. It
 * ignores the target argument because the attack finds its targets with its own overlap check.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public class EnemyMeleeWeapon : WeaponBase
    {
        [SerializeField] 
        private EnemyMeleeAttack _attack;
        
        private bool _isFiring;

        public override void SetFiring(bool isFiring, PlayerUnit target = null)
        {
            _isFiring = isFiring;
        }

        private void Update()
        {
            if (_isFiring)
                _attack.TryAttack();
        }
    }
}
