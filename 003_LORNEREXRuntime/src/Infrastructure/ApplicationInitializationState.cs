/*
 * Runs the startup work between bootstrap and the first scene load. It shows the loading screen
 * and prepares common storage, then sends a probe request to check the connection. If the probe
 * succeeds, it authorizes with the backend and loads the server save; if it fails, it raises
 * ApplicationOffline and carries on offline. It then initializes traditions, tools and bears, and
 * refreshes bear experience only for an authorized player. Finally it records the launch count for
 * analytics and enters LoadSceneState with the start scene and level 0.
 */
using System;
using System.Threading;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Data.Experience;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.UI.Screens;
using BRAMENEX.CoroutineRunnerService;
using BRAMENEX.GameStateMachineService;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions;
using LORNEREX.Runtime.Infrastructure.DataService;

namespace LORNEREX.Runtime.Infrastructure
{
    public sealed class ApplicationInitializationState : PayloadGameStateBase<string>
    {
        /// <summary>
        /// Only the success or failure of the request matters; the response body is never read.
        /// </summary>
        private const string ConnectionCheckURL = "https://rustore.ru";
        
        private readonly ILoadingScreen _loadingScreen;
        private readonly BackendServerSettings _backendServerSettings;
        private readonly IBackendRequestsWrapper _backendRequestsWrapper;
        private readonly IBackendAuthorizationController _backendAuthorizationController;
        private readonly IAnalyticsController _analytics;
        private readonly IBackendSavePreparingToSendService _backendDataService;
        private readonly IBearService _bearService;
        private readonly IStatistics _statistics;
        private readonly IToolsProvider _toolsProvider;
        private readonly ITraditionsProvider _traditionsProvider;
        private readonly ExperienceCalculator _experienceCalculator;
        
        private readonly ICoroutineRunner _coroutineRunner;

        /// <summary>
        /// Raised only when the connection probe throws UnityWebRequestException, so handlers must
        /// subscribe before Enter runs.
        /// </summary>
        public Action ApplicationOffline;

        public ApplicationInitializationState(IGameStateMachine stateMachine, ILoadingScreen loadingScreen, BackendServerSettings backendServerSettings, IBackendRequestsWrapper requests, IBackendAuthorizationController backendAuthorizationController, IBackendSavePreparingToSendService backendDataService,
            IBearService bearService,IStatistics statistics,
            IAnalyticsController analytics,
            IToolsProvider toolsProvider,
            ITraditionsProvider traditionsProvider, ICoroutineRunner coroutineRunner, ExperienceCalculator experienceCalculator)
            : base(stateMachine)
        {
            _traditionsProvider = traditionsProvider;
            _experienceCalculator = experienceCalculator;
            _toolsProvider = toolsProvider;
            _analytics = analytics;
            _backendDataService = backendDataService;
            _bearService = bearService;
            _statistics = statistics;
            _coroutineRunner = coroutineRunner;
            
            _loadingScreen = loadingScreen;
            _backendServerSettings = backendServerSettings;
            _backendRequestsWrapper = requests;
            _backendAuthorizationController = backendAuthorizationController;
        }

        /// <summary>
        /// As an async void, Enter hands control back to the state machine at the first await. The
        /// move to LoadSceneState happens only after InitializeApp finishes.
        /// </summary>
        public override async void Enter(string sceneName, Action onExit = null)
        {
            base.Enter(sceneName, onExit);
            
            _loadingScreen.Show();
            await InitializeApp();

            // A launch counter of 1 is reported as the first game open. Any other value is sent as
            // the AppLaunch parameter of NextGameOpen.
            var launchIndex = _statistics.Increment("app_launch");
            if (launchIndex == 1)
            {
                _analytics.TrySendUniqueCustomEvent(AnalyticEventType.FirstGameOpen);
            }
            else
            {
                var parameters = new CustomAnalyticsParameters();
                parameters.AddParameter("AppLaunch", launchIndex);
                _analytics.SendCustomEvent(AnalyticEventType.NextGameOpen, parameters, true);
            }
            
            // Level 0 is passed because LoadSceneState uses the level number only when the scene
            // is not the main menu.
            StateMachine.Enter<LoadSceneState,string,int>(sceneName, 0);
        }

        private async UniTask InitializeApp()
        {
            // Yields one frame after the loading screen is shown, before the storage work starts.
            await UniTask.NextFrame();
            
            CancellationTokenSource tokenSystemCommonStorageSource = new CancellationTokenSource();
            // Common storage is prepared before the network probe, so it is ready both online and
            // offline. Its token is reused later for the experience updates.
            await _backendRequestsWrapper.InitializeCommonStorage(tokenSystemCommonStorageSource.Token);
            
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            
            using UnityWebRequest request = UnityWebRequest.Get(ConnectionCheckURL);
            try
            {
                // Only a UnityWebRequestException skips authorization and save loading. Any other
                // exception leaves InitializeApp and stops the rest of startup.
                await request.SendWebRequest().WithCancellation(tokenSource.Token);
                await InitializeBackend();
                await LoadBackendSave();
            }
            catch (UnityWebRequestException)
            {
                ApplicationOffline?.Invoke();
            }

            // These steps run after the try block on both the online and the offline path.
            await _traditionsProvider.InitializeAsync();
            await _toolsProvider.InitializeAsync();
            
            _bearService.Initialize();
            // IsAuthorized is read again because InitializeBackend may have just authorized the
            // player, while the offline path skips it entirely.
            if (_backendAuthorizationController.IsAuthorized)
            {
                await _bearService.UpdateBearsExperience(tokenSystemCommonStorageSource.Token);
                await _experienceCalculator.InitializeAsync(tokenSystemCommonStorageSource.Token);
            }
            
            // Started once per InitializeApp call. The coroutine never ends, so a second call
            // would start a second flushing loop.
            _coroutineRunner.StartCoroutine(SendActivityByTimer());
        }

        /// <summary>
        /// Waits five seconds before each flush, so the first send happens five seconds after
        /// startup, and the loop never stops.
        /// </summary>
        private System.Collections.IEnumerator SendActivityByTimer()
        {
            while (true)
            {
                yield return new WaitForSeconds(5);
                _backendRequestsWrapper.SendAllStoredActivity();
            }
        }

        /// <summary>
        /// Returns without a result; callers read IsAuthorized afterwards. In the editor, automatic
        /// registration runs only when the backend settings enable it.
        /// </summary>
        private async UniTask InitializeBackend()
        {
            if(_backendAuthorizationController.IsAuthorized)
                return;

            if(Application.isEditor && !_backendServerSettings.IsAutoRegistrationInEditorEnabled)
                return;
            
            CancellationTokenSource tokenSource = new CancellationTokenSource();

            await _backendAuthorizationController.TryAuthorizeAsync(tokenSource.Token);
        }

        /// <summary>
        /// An unauthorized player gets no server data now; the data service is instead told to wait
        /// for a later authorization.
        /// </summary>
        private async UniTask LoadBackendSave()
        {
            if (_backendAuthorizationController.IsAuthorized)
            {
                await _backendDataService.LoadDataFromServerAsync();
            }
            else
            {
                _backendDataService.StartWaitBackendAuthorize();
            }
        }
    }
}
