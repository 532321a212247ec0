/*
 * Ranged enemy weapon that passes firing requests to an EnemyDistanceAttack and retries every
 * frame against the stored target while firing is on.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public class EnemyDistanceWeapon : WeaponBase
    {
        [SerializeField] 
        private EnemyDistanceAttack _attack;
        
        private PlayerUnit _target;
        private bool _isFiring;

        public override void SetFiring(bool isFiring, PlayerUnit target = null)
        {
            _isFiring = isFiring;
            // Turning firing off keeps the old target, but Update ignores it until firing is
            // turned on again with a new target.
            if (_isFiring)
                _target = target;
        }

        public void Fire(PlayerUnit target)
        {
            _attack.TryAttack(target.transform);
        }

        private void Update()
        {
            if (_isFiring && _target != null)
                _attack.TryAttack(_target.transform);
        }
    }
}
