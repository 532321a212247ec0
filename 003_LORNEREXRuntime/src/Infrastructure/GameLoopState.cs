/*
 * Runs a level while the player is in battle. Enter starts the level theme and that level's
 * ambient sound, sets normal game speed, initializes the HUD and then sets up the battle. Exit
 * clears the cached data, notifies every IGameLeaveListener through the global event bus, resets
 * the speed and stops the ambient sound before calling the base Exit.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Infrastructure.Services.Base;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Services;
using BRAMENEX.GameStateMachineService;

namespace LORNEREX.Runtime.Infrastructure
{
    public sealed class GameLoopState : PayloadGameStateBase<int>
    {
        private readonly ICacheService _cacheService;
        private readonly IBattle _battle;
        private readonly IGlobalEventBus _eventBus;
        private readonly ISoundService _soundService;
        private readonly IUIFactory _uiFactory;
        private readonly IAmbientSceneProvider _ambientSceneProvider;
        private readonly IGameSpeedService _gameSpeedService;

        public GameLoopState(IGameStateMachine stateMachine, IGlobalEventBus eventBus, IBattle battle, ICacheService cacheService, ISoundService soundService, IUIFactory uiFactory, IAmbientSceneProvider ambientSceneProvider, IGameSpeedService gameSpeedService) : base(stateMachine)
        {
            _gameSpeedService = gameSpeedService;
            _ambientSceneProvider = ambientSceneProvider;
            _eventBus = eventBus;
            _uiFactory = uiFactory;
            _soundService = soundService;
            _battle = battle;
            _cacheService = cacheService;
        }

        /// <summary>
        /// The level number comes from LoadLevelState and selects both the ambient sound and the
        /// battle setup.
        /// </summary>
        public override void Enter(int levelNumber, Action onExit = null)
        {
            base.Enter(levelNumber, onExit);
            _soundService.PlayMainThemeWithTransition(SoundsID.Level, 1);
            _gameSpeedService.SetSpeed(SpeedType.Normal);
            
            _soundService.PlayAmbient(_ambientSceneProvider.GetSceneAmbientSoundByLevel(levelNumber));
            _uiFactory.Registry.GameplayHUD.Initialize();
            
            // Runs last, after the HUD has been initialized and the speed set to Normal.
            _battle.SetupBattle(levelNumber);
        }

        /// <summary>
        /// The speed is reset here as well as in Enter, so a speed change made during the battle
        /// does not carry over to the next state. The null check in the lambda means a null
        /// listener entry is skipped.
        /// </summary>
        public override void Exit()
        {
            _cacheService.CleanUp();
            _eventBus.RaiseEvent<IGameLeaveListener>(x => x?.OnGameLeave());
            _gameSpeedService.SetSpeed(SpeedType.Normal);
            _soundService.StopAmbient();
            base.Exit();
        }
    }
}
