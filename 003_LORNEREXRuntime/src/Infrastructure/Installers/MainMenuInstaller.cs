/*
 * Registers the main menu scene's state, UI services, leaderboard controller and debug panels with
 * its Zenject container. The window and panel lists come from the Inspector, while Zenject builds
 * the remaining classes as single instances. Debug panels are skipped when the debug system is
 * unavailable.
 */
using LORNEREX.Runtime.Debug;
using LORNEREX.Runtime.Gameplay.Debug;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem;
using LORNEREX.Runtime.Gameplay.Services.Achievements.Talent;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.UI.Services;
using BRAMENEX.DebugSystem;
using BRAMENEX.WindowsService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
  public class MainMenuInstaller : MonoInstaller
  {
    [SerializeField] private WindowsList _menuWindows;
    [SerializeField] private PanelsList _menuPanels;

    public override void InstallBindings ()
    {
      BindStates();
      BindUIServices();
      BindRatings();
      BindDebug();
    }

    private void BindStates ()
    {
      // NonLazy builds the menu state as soon as the container is ready, and the same instance is
      // what IDebugNotificationPresenter injections receive.
      Container.Bind<MainMenuState, IDebugNotificationPresenter>().To<MainMenuState>().AsSingle().NonLazy();
    }

    private void BindUIServices ()
    {
      Container.Bind<WindowsList>().FromInstance(_menuWindows).AsSingle();
      Container.Bind<PanelsList>().FromInstance(_menuPanels).AsSingle();
      Container.Bind<IUIFactory>().To<UIFactory>().AsSingle();
      Container.Bind<IStaticDataService>().To<StaticDataService>().AsSingle();
    }

    private void BindRatings ()
    {
      // LeaderboardController is reachable here only through its interfaces, not by its class
      // name.
      Container.BindInterfacesTo<LeaderboardController>().AsSingle();
    }

    private void BindDebug ()
    {
      // Without the debug system none of these panels are bound, so nothing outside debug code
      // should inject them.
      if (DebugSystemInstaller.IsAvailable() == false)
        return;

      Container.BindInterfacesTo<SaveDataDebugPanel>().AsSingle();
      Container.BindInterfacesTo<AchievementDebugPanel>().AsSingle();
      Container.BindInterfacesTo<ServerDebugPanel>().AsSingle();
      Container.BindInterfacesTo<NotificationDebugPanel>().AsSingle();
      Container.BindInterfacesTo<LevelsDebugPanel>().AsSingle();
      Container.BindInterfacesTo<RatingDebugPanel>().AsSingle();
    }
  }
}
