/*
 * Draws the "Rating" debug panel as immediate-mode Unity GUI, rebuilt on every Draw call. With an
 * IBattle bound, it shows the current level's live score and a per-wave score table built from the
 * saved game info. Otherwise it shows backend authorization and save-sync buttons, a level picker,
 * and leaderboard views served by the leaderboard controller. Toggles, selected levels, the typed
 * score and the cached leaderboard live in fields, so they persist between Draw calls.
 */
using System.Collections.Generic;
using System.Threading;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Infrastructure.DataService;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.TranslatorService;
using Cysharp.Threading.Tasks;
using BRAMENEX.DebugSystem;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem
{
    public sealed class RatingDebugPanel : IDebugPanel
    {
        [Inject] private readonly SavesService _savesService;
        [Inject] private readonly ITranslator _translator;
        [Inject] private readonly IBackendRequestsWrapper _requests;
        [Inject] private readonly IBackendAuthorizationController _authController;
        [Inject] private readonly IStaticDataService _staticDataService;
        [Inject] private readonly ILeaderboardController _leaderboardController;
        [Inject] private readonly IBackendSavePreparingToSendService _backendSavePreparing;
        /// <summary>
        /// These three are bound only in a battle context; DrawLevel uses all of them without null
        /// checks, while Draw tests only _battle.
        /// </summary>
        [InjectOptional] private readonly IRatingCalculator _ratingCalculator;
        [InjectOptional] private readonly IBattle _battle;
        [InjectOptional] private readonly PlayerBase _playerBase;


        /// <summary>
        /// Fixed widths shared by the leaderboard and wave-table columns.
        /// </summary>
        private readonly GUILayoutOption[] _smallColumn = { GUILayout.Width(35) };
        private readonly GUILayoutOption[] _column = { GUILayout.Width(50) };
        private readonly GUILayoutOption[] _bigColumn = { GUILayout.Width(75) };
        private bool _showWaveTable;
        private bool _showLeaderboard;
        private bool _showLevelSelection;
        private bool _showMyInfo = true;
        /// <summary>
        /// One scroll position serves both tables; Draw takes only one branch per call, so they
        /// never compete within a frame.
        /// </summary>
        private Vector2 _waveTableScroll;
        private int _scores;
        private int _level;
        private int _leaderboardLevel;
        /// <summary>
        /// Cached leaderboard for _leaderboardLevel; it stays null until the controller reports one
        /// exists.
        /// </summary>
        private LeaderboardModel _leaderboard;

        public string Name => "Rating";

        public void Draw()
        {
            // Choose the in-battle view when a battle is bound, otherwise the menu view.
            if (_battle != null) DrawLevel();
            else DrawMenu();
        }

        private void DrawMenu()
        {
            // Only the Authorize button is tinted green; the color is restored right after it.
            Color originalColor = GUI.color;
            GUI.color = Color.green;
            if (!_authController.IsAuthorized && GUILayout.Button("Authorize"))
            {
                CancellationTokenSource tokenSource = new();
                // Started with Forget so the GUI isn't blocked; success shows up on a later Draw
                // through IsAuthorized.
                _authController.TryAuthorizeAsync(tokenSource.Token).Forget();
            }

            GUI.color = originalColor;
            if (_authController.IsAuthorized && GUILayout.Button("Get User"))
            {
                // Not awaited; the server load completes in the background while frames keep
                // drawing.
                _backendSavePreparing.LoadDataFromServerAsync().Forget();
            }

            if (_authController.IsAuthorized && GUILayout.Button("Send User"))
            {
                _backendSavePreparing.TrySave();
            }

            DrawLevelSelection();

            GUILayout.BeginHorizontal();
            // TryParse writes 0 when the text isn't a number, so typing letters resets the field
            // to 0 on the next frame.
            int.TryParse(GUILayout.TextField(_scores.ToString()), out _scores);
            GUILayout.Space(20);
            if (GUILayout.Button("Set score (cheat)"))
            {
                CancellationTokenSource tokenSource = new();
            }

            GUILayout.Space(10);
            if (GUILayout.Button("Send score (fair)"))
            {
                CancellationTokenSource tokenSource = new();
            }

            GUILayout.EndHorizontal();

            if (GUILayout.Button("Get leaderboard"))
            {
                // Loads in the background; DrawLeaderboard picks up the result on later frames by
                // polling HasLeaderboard.
                _leaderboardController.LoadAllLeaderboards();
            }

            DrawLeaderboard();
        }

        private void DrawLevelSelection()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label($"Level: {_level}");
            GUILayout.Space(10);
            if (GUILayout.Button("Select"))
            {
                _showLevelSelection = !_showLevelSelection;
            }

            GUILayout.EndHorizontal();

            if (!_showLevelSelection)
                return;

            // One button per entry in LevelsInfo, using the list index as the level number both
            // for the name lookup and for _level.
            for (int i = 0; i < _staticDataService.LevelsInfo.Count; i++)
            {
                Color originalColor = GUI.color;
                GUI.color = i == _level ? Color.green : Color.white;
                if (GUILayout.Button($"#{i} {_translator.GetLevelName(i)}"))
                {
                    _level = i;
                    _showLevelSelection = false;
                }

                GUI.color = originalColor;
            }
        }

        private void DrawLeaderboard()
        {
            // Polled every frame until the leaderboard for the current level is available; nothing
            // else is drawn until then.
            if (_leaderboard == null)
            {
                if (_leaderboardController.HasLeaderboard(_leaderboardLevel))
                {
                    _leaderboard = _leaderboardController.GetLeaderboard(_leaderboardLevel);
                }

                return;
            }

            GUILayout.Label($"Leaderboard level: {_leaderboardLevel}");
            GUILayout.BeginHorizontal();
            // Switching level fetches through GetLeaderboard directly, without the HasLeaderboard
            // check used above.
            for (int i = 0; i < _staticDataService.LevelsInfo.Count; i++)
            {
                Color originalColor = GUI.color;
                GUI.color = i == _leaderboardLevel ? Color.green : Color.white;
                if (GUILayout.Button($"#{i}"))
                {
                    _leaderboardLevel = i;
                    _leaderboard = _leaderboardController.GetLeaderboard(i);
                }

                GUI.color = originalColor;
            }

            GUILayout.EndHorizontal();

            if (GUILayout.Button("My info " + FlagHelper.GetFlag(_showMyInfo)))
            {
                _showMyInfo = !_showMyInfo;
            }

            if (_showMyInfo)
            {
                GUILayout.BeginVertical("box");
                // The player's own entry comes from CurrentPlayer, separate from the Players list
                // below.
                PlayerScoreModel player = _leaderboard.CurrentPlayer;
                GUILayout.Label($"Rank: {player.Rank}");
                GUILayout.Label("ID: " + player.UserId);
                GUILayout.Label($"Scores: {player.Scores}");
                GUILayout.EndVertical();
                GUILayout.Space(10);
            }

            if (GUILayout.Button("Show leaderboard " + FlagHelper.GetFlag(_showLeaderboard)))
            {
                _showLeaderboard = !_showLeaderboard;
            }

            if (!_showLeaderboard) return;

            // Alignment is changed only after the early return above and restored at the end, so
            // the shared skin is left as it was.
            TextAnchor originalTextAlignment = GUI.skin.label.alignment;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUILayout.BeginHorizontal("box");
            GUILayout.Label("Rank", _smallColumn);
            GUILayout.Label("ID");
            GUILayout.Label("Score", _smallColumn);
            GUILayout.EndHorizontal();
            // MaxHeight caps the list at 150 pixels and scrolls beyond that.
            _waveTableScroll = GUILayout.BeginScrollView(_waveTableScroll, new GUIStyle("box"),
                GUILayout.MaxHeight(150));
            foreach (PlayerScoreModel player in _leaderboard.Players)
            {
                Color originalColor = GUI.color;
                // The player's own row is found by matching UserId and highlighted green.
                GUI.color = player.UserId == _leaderboard.CurrentPlayer.UserId ? Color.green : Color.white;
                GUILayout.BeginHorizontal();
                GUILayout.Label(player.Rank.ToString(), _smallColumn);
                GUILayout.Label(player.UserId);
                GUILayout.Label(player.Scores.ToString(), _smallColumn);
                GUILayout.EndHorizontal();
                GUI.color = originalColor;
            }

            GUILayout.EndScrollView();
            GUI.skin.label.alignment = originalTextAlignment;
        }

        private void DrawLevel()
        {
            GUILayout.Label($"Level #{_battle.LevelNumber} {_translator.GetLevelName(_battle.LevelNumber)}");
            // The score comes live from the rating calculator, while the table below reads saved
            // wave records.
            GUILayout.Label($"Score: {_ratingCalculator.GetCurrentScore()}");

            if (GUILayout.Button("Send current score (fair)"))
            {
                // Sends the current battle score through the leaderboard controller.
                _leaderboardController.SendCurrentScore();
            }

            if (GUILayout.Button("Score table " + FlagHelper.GetFlag(_showWaveTable)))
            {
                _showWaveTable = !_showWaveTable;
            }

            if (!_showWaveTable) return;

            TextAnchor originalTextAlignment = GUI.skin.label.alignment;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUILayout.BeginHorizontal("box");
            GUILayout.Label("Wave", _smallColumn);
            GUILayout.Label("Inf #", _smallColumn);
            GUILayout.Label("Time", _column);
            GUILayout.Label("HP", _smallColumn);
            GUILayout.Label("Dmg", _smallColumn);
            GUILayout.Label("Score per wave", _column);
            GUILayout.Label("Score per time", _column);
            GUILayout.Label("Score per health", _column);
            GUILayout.Label("Score", _bigColumn);
            GUILayout.EndHorizontal();
            _waveTableScroll = GUILayout.BeginScrollView(_waveTableScroll, new GUIStyle("box"),
                GUILayout.MaxHeight(250));
            // Rows come from the saves' current GameInfo, so they list the waves already recorded
            // in it.
            List<CompletedWaveInfo> waves = _savesService.GameInfo.CompletedWaves;
            // Running health starts at the base maximum; each wave's damage is the previous health
            // minus the health after that wave. With max 100 and waves ending at 90 then 75, the
            // damage column shows 10 then 15.
            int health = _playerBase.MaxHealth;
            foreach (CompletedWaveInfo wave in waves)
            {
                long damage = health - wave.BaseHealth;
                // The after-wave health becomes the baseline for the next row.
                health = (int)wave.BaseHealth;
                GUILayout.BeginHorizontal();
                GUILayout.Label(wave.WaveNumber.ToString(), _smallColumn);
                GUILayout.Label(wave.InfiniteWaveNumber.ToString(), _smallColumn);
                // F2 shows two decimals; the per-wave and per-health scores below use F0 and show
                // whole numbers.
                GUILayout.Label(wave.DefenceDuration.ToString("F2"), _column);
                GUILayout.Label(wave.BaseHealth.ToString(), _smallColumn);
                GUILayout.Label(damage.ToString(), _smallColumn);
                GUILayout.Label(wave.ScorePerWave.ToString("F0"), _column);
                GUILayout.Label(wave.FinePerTime.ToString("F2"), _column);
                GUILayout.Label(wave.ScorePerHealth.ToString("F0"), _column);
                GUILayout.Label(wave.TotalScore.ToString("F2"), _bigColumn);
                GUILayout.EndHorizontal();
            }

            GUILayout.EndScrollView();
            GUI.skin.label.alignment = originalTextAlignment;
        }
    }
}
