/*
 * Puts two serialized HUD components into the container as singletons. It also registers
 * EnemyUnitPlacement, which the container ticks each frame and initializes once after injection.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.UI.HUD;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
    public class EnemyHUDInstaller : MonoInstaller
    { 
        [SerializeField]
        private EnemyLevelGridHUD _enemyLevelGridHUD;

        [SerializeField]
        private GridHUDSwitch _gridHUDSwitch;

        public override void InstallBindings()
        {
            Container
                .Bind<EnemyLevelGridHUD>()
                .FromInstance(_enemyLevelGridHUD)
                .AsSingle();

            Container
                .Bind<GridHUDSwitch>()
                .FromInstance(_gridHUDSwitch)
                .AsSingle();

            // All three contract types map to one instance, so the EnemyUnitPlacement injected
            // elsewhere is the same object that gets ticked.
            Container
                .Bind(typeof(EnemyUnitPlacement), typeof(ITickable), typeof(IInitializable))
                .To<EnemyUnitPlacement>()
                .AsSingle();
        }
    }
}
