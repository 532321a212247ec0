/*
 * Registers the services, scene objects and abilities of a level scene with the Zenject container,
 * grouped into private Bind methods that InstallBindings calls one after another. Objects already
 * placed in the scene reach the container through serialized fields bound with FromInstance. The
 * rest are classes Zenject builds itself, mostly as single instances shared by every consumer.
 * Several classes are also bound to ITickable, IFixedTickable, IInitializable or IDisposable, so
 * the same instance both serves injections and receives Zenject's per-frame, startup and teardown
 * calls. Debug panels are added only when the debug system reports itself available.
 */
using System;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Data.Waves;
using LORNEREX.Runtime.Debug;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Gameplay.Debug;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Gameplay.Services.Achievements;
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Infrastructure.Services.Base;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.StateMachine;
using LORNEREX.Runtime.StateMachine.Factory;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Services;
using BRAMENEX.DebugSystem;
using BRAMENEX.WindowsService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
  public class LevelInstaller : MonoInstaller
  {
    /// <summary>
    /// Window and panel lists assigned in the Inspector; BindUIServices registers these exact
    /// objects instead of letting Zenject create new ones.
    /// </summary>
    [SerializeField] private WindowsList _levelWindows;
    [SerializeField] private PanelsList _levelPanels;

    /// <summary>
    /// Scene objects wired in the Inspector: BindInstances registers them under their own types,
    /// and the collider reaches BattlefieldPosition as a constructor argument.
    /// </summary>
    [SerializeField] private PlayerBase _playerBase;
    [SerializeField] private EnemySpawner _enemySpawner;
    [SerializeField] private PlayerUnitSpawner _playerUnitSpawner;
    [SerializeField] private LevelGrid _levelGrid;
    [SerializeField] private PlayerLevelGridHUD _playerLevelGridHUD;
    [SerializeField] private Collider _battlefieldCollider;
    [SerializeField] private BattleSettings _battleSettings;

    /// <summary>
    /// Zenject calls this while the scene context installs, before any of these bindings are
    /// resolved.
    /// </summary>
    public override void InstallBindings ()
    {
      BindStates();
      BindUIServices();
      BindAdditionalServices();
      BindRobotServices();
      BindInstances();
      BindActiveAbilities();
      BindPassiveAbilities();
      BindTools();
      BindAchievementControllers();
      BindRating();
      BindDebug();
      BindGameResults();
    }

    private void BindStates ()
    {
      // NonLazy makes Zenject build both states once the container is ready, even if nothing
      // injects them.
      Container.Bind<LoadLevelState>().AsSingle().NonLazy();
      Container.Bind<GameLoopState>().AsSingle().NonLazy();
    }

    private void BindUIServices ()
    {
      Container.Bind<WindowsList>().FromInstance(_levelWindows).AsSingle();
      Container.Bind<PanelsList>().FromInstance(_levelPanels).AsSingle();
      Container.Bind<IUIFactory>().To<UIFactory>().AsSingle();
      // Binding the class and ITickable to one AsSingle instance means the object injected by type
      // is the same one Zenject ticks each frame; UnitSelectionController and Battle use the same
      // pattern.
      Container.Bind<UnitPlacement, ITickable>().To<UnitPlacement>().AsSingle();
      Container.Bind<IUnitSelectionController, ITickable>().To<UnitSelectionController>().AsSingle();
      // WithArguments passes the Inspector collider into BattlefieldPosition's constructor,
      // matched by type, since no Collider is bound in this installer.
      Container.Bind<IBattlefieldPosition>().To<BattlefieldPosition>().AsSingle().WithArguments(_battlefieldCollider);
    }

    private void BindAdditionalServices ()
    {
      // WaveTimer gets FixedTick calls on the physics step rather than Tick, and Dispose when the
      // scene container is destroyed.
      Container.Bind<WaveTimer, IFixedTickable, IDisposable>().To<WaveTimer>().AsSingle();
      Container.Bind<PauseService>().AsSingle();
      // A single Battle instance answers injections of both IBattle and IDebugBattle and is also
      // ticked every frame.
      Container.Bind<IBattle, IDebugBattle, ITickable>().To<Battle>().AsSingle();
      Container.Bind<BattleState>().To<BattleState>().AsSingle();
      Container.Bind<IWaveController>().To<WaveController>().AsSingle();
      Container.Bind<IWaveRewardService>().To<WaveRewardService>().AsSingle();
      Container.Bind<IUnitUpgradeController>().To<UnitUpgradeController>().AsSingle();
      Container.Bind<IUnitSellController>().To<UnitSellController>().AsSingle();
      Container.Bind<ICharacterFactory>().To<CharacterFactory>().AsSingle();
      // Zenject calls Initialize after the container is built and Dispose when it is destroyed, on
      // the same instance that IDefaultBehavioursDatabase consumers receive;
      // FieldUnitBehaviourSaver follows the same lifecycle.
      Container.Bind<IDefaultBehavioursDatabase, IInitializable, IDisposable>().To<DefaultBehavioursDatabase>().AsSingle();
      Container.Bind<IAchievementFactory, IDisposable>().To<AchievementFactory>().AsSingle();
      Container.Bind<IAbilityFactory>().To<AbilityFactory>().AsSingle();
      Container.Bind<IViewSceneProvider>().To<ViewSceneProvider>().AsSingle();
      Container.Bind<IAmbientSceneProvider>().To<AmbientSceneProvider>().AsSingle();
      Container.Bind<IFieldUnitBehaviourSaver, IInitializable, IDisposable>().To<FieldUnitBehaviourSaver>().AsSingle();
      // Unlike BindInterfacesTo below, this also lets code inject PassedWavesContainer by its
      // concrete type.
      Container.BindInterfacesAndSelfTo<PassedWavesContainer>().AsSingle();
      // Bound only to lifecycle interfaces, so nothing can inject this controller; it exists just
      // to receive Initialize and Dispose.
      Container.Bind<IInitializable, IDisposable>().To<EnemyPortalsEffectController>().AsSingle();
      // These three are reachable only through the interfaces they implement; asking the container
      // for one of the concrete classes fails to resolve.
      Container.BindInterfacesTo<UnitArtefactsCacheController>().AsSingle();
      Container.BindInterfacesTo<UnitStatisticsTracker>().AsSingle();
      Container.BindInterfacesTo<WaveStatistics>().AsSingle();
    }

    private void BindRobotServices ()
    {
      Container.Bind<ModuleFactory>().To<ModuleFactory>().AsSingle();
    }

    private void BindInstances ()
    {
      // FromInstance with AsSingle gives every consumer the scene object itself; Zenject does not
      // create another one.
      Container.Bind<EnemySpawner>().FromInstance(_enemySpawner).AsSingle();
      Container.Bind<PlayerUnitSpawner>().FromInstance(_playerUnitSpawner).AsSingle();
      Container.Bind<LevelGrid>().FromInstance(_levelGrid).AsSingle();
      Container.Bind<PlayerLevelGridHUD>().FromInstance(_playerLevelGridHUD).AsSingle();
      Container.Bind<PlayerBase>().FromInstance(_playerBase).AsSingle();
      Container.Bind<BattleSettings>().FromInstance(_battleSettings).AsSingle();
    }

    private void BindAchievementControllers ()
    {
      // AsTransient builds a fresh achievement object for each injection or resolve, so consumers
      // never share one's state.
      Container.Bind<ProgrammerAchievement>().AsTransient();
      Container.Bind<BearLevelAchievement>().AsTransient();
      Container.Bind<WaveAchievement>().AsTransient();
    }

    private void BindRating ()
    {
      Container.Bind<IRatingCalculator>().To<RatingCalculator>().AsSingle();
      Container.Bind<ILeaderboardController>().To<LeaderboardController>().AsSingle();
    }

    private void BindActiveAbilities ()
    {
      // All three share the ActiveAbilityBase contract, so consumers must inject a
      // List<ActiveAbilityBase> to get every ability; resolving a single ActiveAbilityBase fails
      // because there are several matches. Passive and tool abilities are registered the same way.
      Container.Bind<ActiveAbilityBase>().To<ReserveCapacityAbility>().AsSingle();
      Container.Bind<ActiveAbilityBase>().To<OverloadAbility>().AsSingle();
      Container.Bind<ActiveAbilityBase>().To<MyWayOutAbility>().AsSingle();
    }

    private void BindPassiveAbilities ()
    {
      Container.Bind<PassiveAbilityBase>().To<ModernizationAbility>().AsSingle();
      Container.Bind<PassiveAbilityBase>().To<StandbyGeneratorsAbility>().AsSingle();
      Container.Bind<PassiveAbilityBase>().To<CashbackAbility>().AsSingle();
      Container.Bind<PassiveAbilityBase>().To<HighStrengthAbility>().AsSingle();
    }

    private void BindTools ()
    {
      Container.Bind<ToolAbilityBase>().To<CopterAbility>().AsSingle();
      Container.Bind<ToolAbilityBase>().To<LEDAbility>().AsSingle();
    }

    private void BindGameResults ()
    {
      // Registered only under their interfaces, so other code reaches level experience and match
      // results through those contracts alone.
      Container.BindInterfacesTo<LevelExperienceProvider>().AsSingle();
      Container.BindInterfacesTo<LevelExpController>().AsSingle();
      Container.BindInterfacesTo<MatchResultsSender>().AsSingle();
    }

    private void BindDebug ()
    {
      // Returning early leaves every debug panel out of the container, so anything injecting one
      // of their interfaces would fail to resolve when the debug system is unavailable.
      if (DebugSystemInstaller.IsAvailable() == false)
        return;

      Container.BindInterfacesTo<CheatsDebugPanel>().AsSingle();
      Container.BindInterfacesTo<GraphEditorDebugPanel>().AsSingle();
      Container.BindInterfacesTo<RatingDebugPanel>().AsSingle();
      Container.BindInterfacesTo<WaveStatisticsDebugPanel>().AsSingle();
    }
  }
}
