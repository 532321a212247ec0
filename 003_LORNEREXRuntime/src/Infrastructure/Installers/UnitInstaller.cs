/*
 * Zenject installer that builds object pools from serialized prefabs and binds them: three bullet
 * pools under BulletType ids, single grenade and destroy-effect pools, an EffectsService given the
 * effect prefabs, and the enemy bullet factory. Every pool and the effects service receive the
 * same MaxPoolSize value.
 */
using LORNEREX.Runtime.Data.Effects;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using CR.PoolService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
    public class UnitInstaller: MonoInstaller
    {
        [SerializeField] private Bullet _enemyBullet;
        [SerializeField] private Bullet _staplerBlueBullet;
        [SerializeField] private Bullet _staplerRedBullet;

        [SerializeField] private Grenade _grenade;
        
        [SerializeField] private VfxElement _destroyVfx;
        
        [SerializeField] private EffectPrefabsContainer _effectPrefabsContainer;

        private const int MaxPoolSize = 10;
        
        public override void InstallBindings()
        {
            // Bullet pools are bound with WithId, so a consumer must inject
            // IGameObjectPool<Bullet> with the matching BulletType id; the two stapler pools share
            // a name string but are separate instances.
            Container.Bind<IGameObjectPool<Bullet>>().WithId(BulletType.EnemyWasp).FromInstance(new GameObjectPool<Bullet>(_enemyBullet, "EnemyBullets", true, MaxPoolSize));
            Container.Bind<IGameObjectPool<Bullet>>().WithId(BulletType.StaplerBlue).FromInstance(new GameObjectPool<Bullet>(_staplerBlueBullet, "PlayerBullets", true, MaxPoolSize));
            Container.Bind<IGameObjectPool<Bullet>>().WithId(BulletType.StaplerRed).FromInstance(new GameObjectPool<Bullet>(_staplerRedBullet, "PlayerBullets", true, MaxPoolSize));
            Container.Bind<IGameObjectPool<Grenade>>().FromInstance(new GameObjectPool<Grenade>(_grenade, "Grenade", true, MaxPoolSize)).AsSingle();

            Container.Bind<IGameObjectPool<VfxElement>>().FromInstance(new GameObjectPool<VfxElement>(_destroyVfx, "DestroyVfx", true, MaxPoolSize)).AsSingle();
            
            // WithArguments passes the prefab container and MaxPoolSize to EffectsService's
            // constructor, and the container resolves its other parameters.
            Container.Bind<IEffectsService>().To<EffectsService>().FromNew().AsSingle().WithArguments(_effectPrefabsContainer, MaxPoolSize);
            
            Container.Bind<IEnemyBulletFactory>().To<EnemyBulletFactory>().AsSingle();
        }
    }
}
