/*
 * Spawns one enemy bullet at a position and rotation, with a damage value, a maximum distance and
 * the Enemy that fired it.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Factories
{
    public interface IEnemyBulletFactory
    {
        void Create(Vector3 position, Quaternion rotation, float damage, float maxDistance, Enemy owner);
    }
}
