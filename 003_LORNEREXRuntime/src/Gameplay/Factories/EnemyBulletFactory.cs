/*
 * Takes one bullet from the pool bound under the EnemyWasp id, places it, and gives it this shot's
 * values and the services it needs. The factory keeps no state of its own beyond its injected
 * dependencies.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Statistics;
using CR.PoolService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Factories
{
    /// <summary>
    /// Fires enemy bullets from the EnemyWasp bullet pool; the layer mask stays the one the
    /// bullet prefab carries.
    /// </summary>
    public class EnemyBulletFactory : IEnemyBulletFactory
    {
        private readonly IGameObjectPool<Bullet> _pool;
        private readonly IEffectsService _effectsService;
        private readonly ISoundService _soundService;
        private readonly IBattle _battle;
        private readonly IWaveStatistics _waveStatistics;

        /// <summary>
        /// The Inject Id selects the pool bound for EnemyWasp bullets. Every bullet this factory
        /// fires comes from that one pool, whatever kind of enemy the owner is.
        /// </summary>
        public EnemyBulletFactory(
            [Inject(Id = BulletType.EnemyWasp)] IGameObjectPool<Bullet> pool,
            IEffectsService effectsService,
            ISoundService soundService,
            IBattle battle,
            IWaveStatistics waveStatistics)
        {
            _pool = pool;
            _effectsService = effectsService;
            _soundService = soundService;
            _battle = battle;
            _waveStatistics = waveStatistics;
        }

        public void Create(Vector3 position, Quaternion rotation, float damage, float maxDistance, Enemy owner)
        {
            // Get places the bullet first. A pooled bullet may be reused, so Initialize and
            // Construct set its damage, range, owner and services again on every call.
            Bullet bullet = _pool.Get(position, rotation);
            bullet.Initialize(damage, maxDistance, owner);
            bullet.Construct(_effectsService, _soundService, _battle, _waveStatistics);
        }
    }
}
