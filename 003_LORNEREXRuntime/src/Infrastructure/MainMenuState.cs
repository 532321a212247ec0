/*
 * Runs the main menu. On Enter it loads leaderboards for an authorized player, creates the main
 * UI, hides the loading screen, starts the menu theme, may show the engagement pop-up and opens
 * the lobby window. Exit clears the cached data. The pop-up is shown only when the achievement
 * service says it should be, and both of its proceed and close callbacks record it as shown.
 */
using System;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Debug;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.Screens;
using LORNEREX.Runtime.UI.Services;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using BRAMENEX.GameStateMachineService;
using BRAMENEX.WindowsService;


namespace LORNEREX.Runtime.Infrastructure
{
    public sealed class MainMenuState : GameStateBase, IDebugNotificationPresenter
    {
        private readonly ILoadingScreen _loadingScreen;
        private readonly IUIFactory _uiFactory;
        private readonly ICacheService _cacheService;
        private readonly IPanelsService _panelsService;
        private readonly IWindowsService _windowService;
        private readonly IBackendAuthorizationController _backendAuthorizationController;
        private readonly ILeaderboardController _leaderboardController;
        private readonly IAchievementService _achievementService;
        private readonly ISoundService _soundService;

        public MainMenuState(IGameStateMachine stateMachine, ICacheService cacheService, ILoadingScreen loadingScreen,
            IUIFactory uiFactory, IPanelsService panelsService, IWindowsService windowService,
            IAchievementService achievementService, IBackendAuthorizationController backendAuthorizationController, 
            ILeaderboardController leaderboardController, ISoundService soundService) : base(stateMachine)
        {
            _soundService = soundService;
            _cacheService = cacheService;
            _loadingScreen = loadingScreen;
            _uiFactory = uiFactory;
            _panelsService = panelsService;
            _windowService = windowService;
            _achievementService = achievementService;
            _backendAuthorizationController = backendAuthorizationController;
            _leaderboardController = leaderboardController;
        }
        
        public override void Enter(Action onExit = null)
        {
            base.Enter(onExit);
            // Leaderboards are loaded only for an authorized player, so an offline or unregistered
            // player sees the menu without them.
            if (_backendAuthorizationController.IsAuthorized)
            {
                _leaderboardController.LoadAllLeaderboards();
            }
            _uiFactory.CreateMainUI();
            // The loading screen is hidden after the main UI is created, so the UI is already in
            // place when the screen goes away.
            _loadingScreen.Hide();
            
            _soundService.PlayMainThemeWithTransition(SoundsID.MainMenu, 1);
            ShowEngagementNotification();
            _windowService.Open<GameLobbyWindow>();
        }

        public override void Exit()
        {
            // Here the base Exit runs before the cache is cleared, which is the reverse of the
            // order in GameLoopState.Exit.
            base.Exit();
            _cacheService.CleanUp();
        }

        private void StopShowingEngagementNotification()
        {
            // Called from both pop-up callbacks, so the service may be told more than once for a
            // single display.
            _achievementService.EngagementNotificationShowed();
        }

        private void ShowEngagementNotification()
        {
            if (_achievementService.ShouldShowEngagementNotification)
            {
                ShowNotificationUnchecked();
            }
        }

        /// <summary>
        /// Public and skips the ShouldShowEngagementNotification check, so every call shows the
        /// pop-up.
        /// </summary>
        public void ShowNotificationUnchecked()
        {
            var openModel = new PanelEngagementPopUp.OpenModel
            {
                OnProceedClick = StopShowingEngagementNotification,
                BeforeCloseAction = StopShowingEngagementNotification,
            };
            
            _panelsService.Show<PanelEngagementPopUp, PanelEngagementPopUp.OpenModel>(openModel);
        }
    }
}
