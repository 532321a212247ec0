/*
 * Snapshots every bear's experience, then, when authorized, sends the stored activity and
 * refreshes experience from the backend. The difference for each bear becomes a LevelExpModel
 * stored under the current level. The result window then opens with the player bear's old and new
 * values. FinalizeResults returns at once and the rest runs as a forgotten UniTask, so callers
 * cannot await it and get no exceptions back.
 */
using System.Collections.Generic;
using System.Threading;
using LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Meta;
using BRAMENEX.WindowsService;
using Cysharp.Threading.Tasks;

namespace LORNEREX.Runtime.GameResults
{
    /// <summary>
    /// Ends a level: flushes the stored activities, fetches the experience the backend counted for
    /// them, records the gain per bear for the level and opens the statistics window.
    /// </summary>
    public sealed class LevelExpController : ILevelExpController
    {
        private readonly SavesService _savesService;
        private readonly IBearService _bearService;
        private readonly IBackendRequestsWrapper _requests;
        private readonly IBackendAuthorizationController _authorizationController;
        private readonly ILevelExperienceProvider _levelExperienceProvider;
        private readonly IWaveController _waveController;
        private readonly IWindowsService _windowsService;

        public LevelExpController(SavesService savesService, IBearService bearService,
            IBackendRequestsWrapper requests, IBackendAuthorizationController authorizationController,
            ILevelExperienceProvider levelExperienceProvider, IWaveController waveController,
            IWindowsService windowsService)
        {
            _savesService = savesService;
            _bearService = bearService;
            _requests = requests;
            _authorizationController = authorizationController;
            _levelExperienceProvider = levelExperienceProvider;
            _waveController = waveController;
            _windowsService = windowsService;
        }

        public void FinalizeResults()
        {
            FinalizeResultsAsync().Forget();
        }

        private async UniTaskVoid FinalizeResultsAsync()
        {
            // Taken before any backend call, because the difference after the update is the
            // level's gain.
            var previousExperience = new Dictionary<BearID, int>();
            foreach (BearID bear in _bearService.AllBears)
            {
                previousExperience[bear] = _bearService.GetInfo(bear).Experience;
            }

            // Offline the local experience stays as it was and the window shows the offline warning.
            bool isOnline = _authorizationController.IsAuthorized;
            if (isOnline)
            {
                // Sending comes before the update so the backend has counted this level's activity
                // when experience is read.
                using var tokenSource = new CancellationTokenSource();
                await _requests.SendAllStoredActivity();
                await _bearService.UpdateBearsExperience(tokenSource.Token);
            }

            var model = new LevelExpModel { ProfessionalBear = BearID.Programmer };
            // The gain is new minus old for each bear, so 120 before and 150 after gives 30;
            // offline no update runs, so gains stay 0 unless the local value changed.
            foreach ((BearID bear, int experience) in previousExperience)
            {
                model.GameExperience[bear] = _bearService.GetInfo(bear).Experience - experience;
            }

            // Programmer's gain is copied into ProfessionalExperience; if that bear was not in
            // AllBears, TryGetValue sets it to 0.
            model.GameExperience.TryGetValue(model.ProfessionalBear, out model.ProfessionalExperience);
            _levelExperienceProvider.Set(_waveController.Level, model);

            BearID playerBear = _savesService.PlayerInfo.Bear;
            // PreviousExp falls back to 0 when the player's bear was not in the snapshot. NewExp
            // is read fresh, so offline the two values are normally equal.
            _windowsService.Open<GameStatisticResultWindow, GameStatisticResultWindow.OpenModel>(
                new GameStatisticResultWindow.OpenModel
                {
                    ShowOfflineResults = !isOnline,
                    PreviousExp = previousExperience.TryGetValue(playerBear, out int exp) ? exp : 0,
                    NewExp = _bearService.GetInfo(playerBear).Experience
                });
        }
    }
}
