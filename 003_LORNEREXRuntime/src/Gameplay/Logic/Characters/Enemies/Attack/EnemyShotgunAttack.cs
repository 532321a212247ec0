/*
 * Fires a fan of bullets at once, spread evenly across the spread angle. For example, 7 bullets
 * over 45 degrees are 7.5 degrees apart, from -22.5 to 22.5, and the middle one aims straight at
 * the target.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack
{
    public class EnemyShotgunAttack : EnemyDistanceAttack
    {
        [SerializeField] private int _bulletsAmount = 7;
        [SerializeField] private float _spreadAngle = 45f;
        
        public override void TryAttack(Transform target)
        {
            if (IsReadyToAttack() && target != null)
            {
                for (int i = 0; i < _bulletsAmount; i++)
                {
                    Shoot(target.position, -_spreadAngle / 2 + (_spreadAngle / (_bulletsAmount - 1)) * i);
                }
                
                LastAttackTime = Time.time;
            }
        }
    }
}
