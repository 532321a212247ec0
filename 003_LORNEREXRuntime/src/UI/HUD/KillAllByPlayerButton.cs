/*
 * Applies _damage once to the health of every active Enemy in the scene when KillAllByPlayer is
 * called.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using UnityEngine;

namespace LORNEREX.Runtime.UI.HUD
{
    public class KillAllByPlayerButton : MonoBehaviour
    {
        [SerializeField] private float _damage;

        public void KillAllByPlayer()
        {
            // Searches the whole scene on each call.
            Enemy[] enemies = FindObjectsOfType<Enemy>();
            
            if(enemies.Length == 0) return;

            foreach (Enemy enemy in enemies)
                enemy.EnemyHealth.ApplyDamage(_damage);
        }
    }
}
