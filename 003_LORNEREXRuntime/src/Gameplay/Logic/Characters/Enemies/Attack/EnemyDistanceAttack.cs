/*
 * A ranged enemy attack that plays the attack animation and fires one bullet when the clip's
 * animation event calls back, aimed at where the target is at that moment. Subclasses reuse Shoot
 * or replace TryAttack.
 */
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Animations;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack
{
    public class EnemyDistanceAttack : BaseEnemyAttack
    {
        [SerializeField] private Transform _muzzle;
        [SerializeField] private float _maxDistance = 10f;
        
        [SerializeField] 
        protected UnitAnimation _animation;
        
        [Inject]
        private readonly IEnemyBulletFactory _enemyBulletFactory;

        public virtual void TryAttack(Transform target)
        {
            if ( IsReadyToAttack() && target != null)
            {
                _animation.PlayAttack(() =>
                {
                    // The target may be gone by the time the animation event fires. Unity's null
                    // check then skips the shot.
                    if (target != null)
                    {
                        Shoot(target.position, 0);
                    }
                });
                // The cooldown starts when the animation is triggered, not when the bullet leaves.
                LastAttackTime = Time.time;
            }
        }

        protected void Shoot(Vector3 position, float angleOffset)
        {
            PlayAttackSFX();
            AttackAction?.Invoke();
            // LookRotation aims from the muzzle at the position. Multiplying the Euler offset on
            // the right then turns that aim about its own up axis by angleOffset degrees.
            var rotation = Quaternion.LookRotation(position - _muzzle.position) * Quaternion.Euler(0f, angleOffset, 0f);
            _enemyBulletFactory.Create(_muzzle.position, rotation, Damage, _maxDistance, Owner);
        }
    }
}
