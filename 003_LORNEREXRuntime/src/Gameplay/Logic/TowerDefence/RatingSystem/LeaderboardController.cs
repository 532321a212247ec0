/*
 * Keeps a list of per-level leaderboard slots, indexed by level number, and answers whether and
 * which slots hold a model. Initialize subscribes LoadAllLeaderboards to the authorization
 * controller's AfterAuthorization event and Dispose unsubscribes it, so loading runs after each
 * authorization as well as on direct calls. Both loading and score sending do nothing while
 * unauthorized. Score sending also needs the optional rating calculator and wave controller, and
 * it logs an error when either is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.Services;
using BRAMENEX.LogService;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using static BRAMENEX.LogService.LogService;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem
{
    public sealed class LeaderboardController : ILeaderboardController, IInitializable, IDisposable
    {
        private readonly IStaticDataService _staticDataService;
        private readonly IBackendAuthorizationController _authorizationController;
        private readonly IRatingCalculator _calculator;
        private readonly IWaveController _waveController;
        private readonly IBackendRequestsWrapper _requests;

        /// <summary>
        /// Slot i belongs to level i; a null slot means that level has no model.
        /// </summary>
        private readonly List<LeaderboardModel> _leaderboards = new List<LeaderboardModel>();
        
        /// <summary>
        /// InjectOptional makes Zenject pass null for the calculator and wave controller when they
        /// are not bound. The other three dependencies are required.
        /// </summary>
        public LeaderboardController(
            IStaticDataService staticDataService, 
            IBackendAuthorizationController authorizationController, 
            IBackendRequestsWrapper requests,
            [InjectOptional] IRatingCalculator calculator, 
            [InjectOptional] IWaveController waveController)
        {
            _staticDataService = staticDataService;
            _authorizationController = authorizationController;
            _calculator = calculator;
            _waveController = waveController;
            _requests = requests;
        }

        public void Initialize()
        {
            _authorizationController.AfterAuthorization += LoadAllLeaderboards;
        }

        public void LoadAllLeaderboards()
        {
            // An unauthorized call returns without logging; the AfterAuthorization subscription
            // triggers another attempt later.
            if (!_authorizationController.IsAuthorized)
                return;
            
            Log<LeaderboardController>("Preloading all leaderboards", LogLevel.GameplayInfo);
            
            // The list grows with null placeholders until it covers every level, but it never
            // shrinks or overwrites. With 5 levels an empty list gains 5 nulls, and a second call
            // adds none. Each load is started with Forget and not awaited, so all levels are
            // requested concurrently.
            for (int i = 0; i < _staticDataService.LevelsInfo.Count; i++)
            {
                if (_leaderboards.Count <= i)
                    _leaderboards.Add(null);

                LoadLeaderboardAsync(i).Forget();
            }
        }
        
        /// <summary>
        /// The bounds test comes first, so a level past the end returns false instead of throwing.
        /// A negative level passes that test and reaches the indexer.
        /// </summary>
        public bool HasLeaderboard(int level) =>
            level < _leaderboards.Count && _leaderboards[level] != null;

        public bool HasAny() =>
            _leaderboards.Any(model => model != null);
        
        /// <summary>
        /// A level beyond the list logs an error and returns null. An existing but empty slot
        /// returns null without logging.
        /// </summary>
        public LeaderboardModel GetLeaderboard(int level)
        {
            if (_leaderboards.Count <= level)
            {
                Log<LeaderboardController>($"Can't get leaderboard for level {level}. May be you forgot preload leaderboards?",
                    LogLevel.Error);
                return null;
            }

            return _leaderboards[level];
        }

        private async UniTask LoadLeaderboardAsync(int level)
        {
            new CancellationTokenSource();
        }

        public void SendCurrentScore()
        {
            // A missing dependency is reported as an error, but being unauthorized returns
            // silently.
            if (_calculator == null || _waveController == null)
            {
                Log<LeaderboardController>("Can't send leaderboard score. Dependencies not injected. Are you in menu?",
                    LogLevel.Error);
                return;
            }

            if (!_authorizationController.IsAuthorized)
                return;
            
            // The uint score is cast to int; in an unchecked context, a score above int.MaxValue
            // becomes negative.
            int score = (int) _calculator.GetCurrentScore();
            int level = _waveController.Level;
            
            Log<LeaderboardController>($"Sending score {score} to leaderboard #{level}", LogLevel.GameplayInfo);

            new CancellationTokenSource();
        }

        public void Dispose()
        {
            // Unsubscribing stops the authorization controller from calling into this disposed
            // instance.
            _authorizationController.AfterAuthorization -= LoadAllLeaderboards;
        }
    }
}
