/*
 * Prepares a level before play. It creates the main UI and the gameplay HUD, registers
 * achievements that are not yet unlocked and creates the bear, then loads the level's view scene
 * additively. When the view scene has loaded, the callback enters GameLoopState with the same
 * level number. Exit hides the loading screen that an earlier state showed, so it stays visible
 * for the whole load.
 */
using System;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.UI.Services;
using BRAMENEX.GameStateMachineService;
using LORNEREX.Runtime.UI.Screens;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Infrastructure.Services.Base;
using BRAMENEX.SceneLoaderService;

namespace LORNEREX.Runtime.Infrastructure
{
    public sealed class LoadLevelState : PayloadGameStateBase<int>
    {
        private readonly ILoadingScreen _loadingScreen;
        private readonly IUIFactory _uiFactory;
        private readonly IViewSceneProvider _viewSceneProvider;
        private readonly ISceneLoader _sceneLoader;
        private readonly IStaticDataService _staticDataService;
        private readonly IAchievementService _achievementService;
        private readonly IAchievementFactory _achievementFactory;
        private readonly IBearController _bearController;
        
        /// <summary>
        /// Stored in Enter because the scene-loaded callback takes no arguments and needs the level
        /// number.
        /// </summary>
        private int _levelNumber;

        public LoadLevelState(IGameStateMachine stateMachine, ILoadingScreen loadingScreen, IUIFactory uiFactory, ISceneLoader sceneLoader, 
            IStaticDataService staticDataService, IAchievementService achievementService, IAchievementFactory achievementFactory, IViewSceneProvider viewSceneProvider, IBearController bearController) : base(stateMachine)
        {
            _loadingScreen = loadingScreen;
            _uiFactory = uiFactory;
            _sceneLoader = sceneLoader;
            _staticDataService = staticDataService;
            _achievementService = achievementService;
            _achievementFactory = achievementFactory;
            _viewSceneProvider = viewSceneProvider;
            _bearController = bearController;
        }

        public override void Enter(int levelNumber, Action onExit = null)
        {
            base.Enter(levelNumber, onExit);
            _levelNumber = levelNumber;
            
            CreateUI();
            CreateAchievements();
            _bearController.CreateBear();
            // Control moves on only from OnLoadedViewScene. If the loader never calls back, the
            // state machine stays in this state.
            _sceneLoader.LoadAdditional(_viewSceneProvider.GetSceneNameByLevel(_levelNumber), OnLoadedViewScene);
        }

        private void OnLoadedViewScene()
        {
            StateMachine.Enter<GameLoopState,int>(_levelNumber);
        }

        public override void Exit()
        {
            _loadingScreen.Hide();
            base.Exit();
        }

        private void CreateUI()
        {
            _uiFactory.CreateMainUI();
            // LevelsInfo is indexed by the level number, and that entry's HUD override is passed
            // to the factory.
            _uiFactory.CreateGameplayHUD(_staticDataService.LevelsInfo[_levelNumber].GameplayHUDOverride);
        }

        private void CreateAchievements()
        {
            // Every achievement ID in the static data is checked, and any ID already unlocked is
            // skipped, so completed achievements are not tracked again.
            foreach (AchievementId id in _staticDataService.Achievements.Keys)
            {
                if (_achievementService.UnlockedAchievements.Contains(id))
                    continue;

                AchievementBase achievement = _achievementFactory.CreateGlobal(id);
                
                // The factory can return null for an ID, and such IDs are skipped without an
                // error.
                if(achievement != null)
                    _achievementService.Add(achievement);
            }
        }
    }
}
