/*
 * Melee enemy attack that, once the cooldown allows, checks a sphere in front of the enemy for a
 * player unit. It damages that unit and plays the attack animation, hit VFX and sounds.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Animations;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public class EnemyMeleeAttack : BaseEnemyAttack
    {
        [SerializeField] 
        private float _radiusAttack;

        [SerializeField] 
        private float _offsetPointAttack;

        [SerializeField] 
        private UnitAnimation _animation;

        /// <summary>
        /// With a buffer of size one, at most one collider is returned per check, and only that
        /// collider is tested for PlayerUnitHealth.
        /// </summary>
        private readonly Collider[] _result = new Collider[1];

        private LayerMask _playerUnitLayer;
        
        private void Awake()
        {
            _playerUnitLayer = LayerMask.GetMask("PlayerUnit");
        }

        public void TryAttack()
        {
            if (IsReadyToAttack())
            {
                Hit();
                _animation.PlayAttack(PlayAttackSFX);
                // The cooldown restarts even when Hit finds nothing, so a miss costs a full
                // AttackTime.
                LastAttackTime = Time.time;
            }
        }
        
        private void Hit()
        {
            int count = Physics.OverlapSphereNonAlloc(GetAttackPosition(), _radiusAttack, _result, _playerUnitLayer);
            if (count > 0 && _result[0].gameObject.TryGetComponent(out PlayerUnitHealth playerHealth))
            {
                AttackAction?.Invoke();
                playerHealth.ApplyDamage(Damage);
                ShowVFX(EffectType.Hit, playerHealth.transform.position, Quaternion.identity);
                PlayHitSFX();
            }
        }

        private Vector3 GetAttackPosition()
        {
            // With _offsetPointAttack 1.5, the sphere centre sits 1.5 units ahead along the
            // enemy's forward direction.
            return transform.position + transform.forward * _offsetPointAttack;
        }
    }
}
