/*
 * Runs one tower-defence level and decides when and how it ends. SetupBattle ties together the
 * wave controller, enemy spawner, player base and unit spawner, subscribes to battle-state and
 * end-condition events, and applies the current bear's level passives and tools. Switching between
 * placement and defence starts or stops the player robots' state machines, resumes play at normal
 * speed and reports placement timing through the backend wrapper; Tick keeps the timer for that
 * report. A completed condition calls StartGameOver, which either restarts the level at once or
 * runs a delayed coroutine that waits out any pause before win or lose handling. Restart, reset
 * and previous-wave requests rebuild the spawner, base, units, saves and conditions, and each
 * raises Changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Battle.GameCondition;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle.GameCondition;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.TutorialSystem;
using BRAMENEX.CoroutineRunnerService;
using BRAMENEX.LogService;
using BRAMENEX.TimerService;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public class Battle: IBattle, IDebugBattle, ITickable
    {
        public event Action BattleSetupCompleted;
        public event Action GameWin;
        public event Action GameLose;
        public event Action OnSetPreviousWave;
        public event Action Changed;

        public bool IsPause { get; private set; }
        public int LevelNumber { get; private set; }
        public bool IsTutorialLevel => LevelNumber == 0;
        public bool IsDefence => _battleState.IsDefence;

        /// <summary>
        /// Handle of the pending game-over coroutine. While it is non-null, StartPreviousWave
        /// ignores requests.
        /// </summary>
        private Coroutine _gameOverCoroutine;

        private readonly ITimeUpdater _timeUpdater;
        private readonly IWaveRewardService _waveRewardService;
        private readonly IWaveController _waveController;
        private readonly PauseService _pauseService;
        private readonly PlayerBase _playerBase;
        private readonly EnemySpawner _enemySpawner;
        private readonly PlayerUnitSpawner _playerUnitSpawner;
        private readonly SavesService _savesService;
        private readonly ICharacterRegistry _characterRegistry;
        private readonly IStaticDataService _staticDataService;
        private readonly ILeaderboardController _leaderboardController;
        private readonly IBearController _bearController;
        private readonly BattleState _battleState;
        private readonly ISoundService _soundService;
        private readonly ICoroutineRunner _coroutineRunner;
        private readonly IBackendRequestsWrapper _requestsWrapper;
        private readonly IContextProvider _contextProvider;

        /// <summary>
        /// Stops GameOverInternal from handling an outcome twice. StopGameOver clears it when it
        /// cancels a pending coroutine, and CleanupAfterCondition clears it too.
        /// </summary>
        private bool _isGameOver;
        /// <summary>
        /// Rebuilt by SetBattleConditions from a waves-completed condition and a base-destroyed
        /// condition. Each new instance starts with no subscribers.
        /// </summary>
        private BattleConditions _battleConditions;
        private readonly IAnalyticsController _analytics;
        private readonly IGameSpeedService _gameSpeedService;
        private readonly BattleSettings _battleSettings;
        private readonly ITutorialController _tutorialController;

        /// <summary>
        /// Seconds of unscaled time since TrackStartPlacementStatistic last reset it. Game speed
        /// changes therefore do not stretch or shrink the reported placement time.
        /// </summary>
        private float _timeSinceStart;

        public Battle(IAnalyticsController analytics, IWaveRewardService waveRewardService, IWaveController waveController, 
            PauseService pauseService, BattleState battleState, PlayerBase playerBase, EnemySpawner enemySpawner, PlayerUnitSpawner playerUnitSpawner, 
            SavesService savesService, ICharacterFactory characterFactory, IStaticDataService staticDataService, ILeaderboardController leaderboardController, 
            IBearController bearController, ISoundService soundService, IGameSpeedService gameSpeedService, BattleSettings battleSettings, 
            ITutorialController tutorialController, ICoroutineRunner coroutineRunner, IBackendRequestsWrapper requestsWrapper, IContextProvider contextProvider)
        {
            _analytics = analytics;
            _gameSpeedService = gameSpeedService;
            _pauseService = pauseService;
            _waveRewardService = waveRewardService;
            _waveController = waveController;
            _playerBase = playerBase;
            _enemySpawner = enemySpawner;
            _playerUnitSpawner = playerUnitSpawner;
            _savesService = savesService;
            _battleState = battleState;
            _characterRegistry = characterFactory.Registry;
            _staticDataService = staticDataService;
            _leaderboardController = leaderboardController;
            _bearController = bearController;
            _soundService = soundService;
            _battleSettings = battleSettings;
            _tutorialController = tutorialController;
            _coroutineRunner = coroutineRunner;
            _requestsWrapper = requestsWrapper;
            _contextProvider = contextProvider;
        }

        /// <summary>
        /// Called each frame through ITickable. It uses unscaledDeltaTime, so the count does not
        /// depend on Time.timeScale.
        /// </summary>
        public void Tick()
        {
            _timeSinceStart += Time.unscaledDeltaTime;
        }

        /// <summary>
        /// levelNumber is used as an index into LevelsInfo, so it must be a valid level index.
        /// </summary>
        public void SetupBattle(int levelNumber)
        {
            BRAMENEX.LogService.LogService.Log<Battle>("Бой начат", LogLevel.GameplayInfo);

            // Re-entering the level that was last played keeps its saved progress. For example, a
            // save with LastLevelNumber 3 and a call with 5 runs ResetBattle first, and only then
            // is 5 written.
            if (_savesService.PlayerInfo.LastLevelNumber != levelNumber)
            {
                ResetBattle();
            }
            _savesService.PlayerInfo.LastLevelNumber = levelNumber;
            _waveController.SetLevel(levelNumber);
            _enemySpawner.PrepareLevel();
            LevelNumber = levelNumber;

            _playerBase.Init();
            // When the spawner reports a player reset, every player unit is respawned.
            _enemySpawner.OnPlayerReset += _playerUnitSpawner.RespawnPlayerUnits;
            SetBattleConditions();
            // The condition passes the winner flag. hasFinishedWave is true here, so the game over
            // starts with no end delay.
            _battleConditions.ConditionCompleted += isPlayerWin => StartGameOver(isPlayerWin, true);
            // Any wave update cancels a pending game over.
            _enemySpawner.WaveUpdated += StopGameOver;

            _battleState.StateChanged += OnChangedBattleState;
            // Starting honey is granted only on a new game. The flag is cleared and saved at once,
            // so a later setup does not grant it again.
            if (_savesService.IsNewGame)
            {
                _savesService.GameInfo.Honey.SetAmount(_staticDataService.LevelsInfo[levelNumber].HoneyOnStart);
                _savesService.IsNewGame = false;
                _savesService.Save(true);
            }
            _bearController.CurrentBear.UseLevelPassives();
            _bearController.CurrentBear.UseLevelTools();
            
            NotifyAboutChange();
            
            _tutorialController.GetBear(_bearController.CurrentBear.Gender, _bearController.CurrentBearId);
            
            // Fire-and-forget. It resets the placement timer synchronously before its first await.
            TrackStartPlacementStatistic().Forget();
            BattleSetupCompleted?.Invoke();
        }

        /// <summary>
        /// Entering defence plays the wave sound, starts every robot and reports the placement
        /// time. Returning to placement stops the robots and restarts the timer. Both paths then
        /// unpause, re-enable interaction that GameOverInternal may have disabled, and restore
        /// normal speed.
        /// </summary>
        private void OnChangedBattleState()
        {
            if (_battleState.IsDefence)
            {
                _soundService.PlayShotSound(SoundsID.WaveBegin);
                
                foreach (PlayerUnit player in _characterRegistry.AllPlayerUnit)
                {
                    player.Robot.LaunchStateMachine();
                }
                
                // Reports the seconds counted since the last TrackStartPlacementStatistic reset.
                TrackEndPlacementStatistic();
            }
            else
            {
                foreach (PlayerUnit player in _characterRegistry.AllPlayerUnit)
                {
                    player.Robot.StopStateMachine();
                }
                TrackStartPlacementStatistic().Forget();
            }
            ContinueBattle();
            _pauseService.CanInteract = true;
            _gameSpeedService.SetSpeed(SpeedType.Normal);
            NotifyAboutChange();
        }

        /// <summary>
        /// Clears GameInfoNumber, drops the oldest stored game info and saves before spawning the
        /// wave. It then applies the bear's per-wave passives and tools.
        /// </summary>
        public void StartNextWave()
        {
            _savesService.PlayerInfo.GameInfoNumber = 0;
            _savesService.PlayerInfo.RemoveOldestGameInfo();
            _savesService.Save(true);
            
            _enemySpawner.SpawnWave();
            
            _bearController.CurrentBear.UseWavePassives();
            _bearController.CurrentBear.UseWaveTools();
            NotifyAboutChange();
        }

        private void SetBattleConditions()
        {
            // The old conditions are cleaned up before being replaced. On the first call there are
            // none, and the null-conditional skips the call.
            _battleConditions?.CleanUp();

            _battleConditions = new BattleConditions(
                new List<ICondition>()
                {
                    new WavesCompletedCondition(_enemySpawner),
                },
                new List<ICondition>()
                {
                    new BaseDestroyedCondition(_playerBase),
                });
        }  

        /// <summary>
        /// Must follow SetBattleConditions. It subscribes StartGameOver to the freshly built
        /// conditions, which have no handlers of their own, then clears the game-over flag and
        /// resumes play.
        /// </summary>
        private void CleanupAfterCondition()
        {
            _battleConditions.ConditionCompleted += isPlayerWin => StartGameOver(isPlayerWin, true);
            _isGameOver = false;
            NotifyAboutChange();
            ContinueBattle();
        }

        private void NotifyAboutChange()
        {
            Changed?.Invoke();
        }

        public void PauseBattle()
        {
            LogService.Log<Battle>("Pause battle", LogLevel.GameplayInfo);
            _pauseService.PauseGame();
            IsPause = true;
        }
        
        public void ContinueBattle()
        {
            LogService.Log<Battle>("Continue battle", LogLevel.GameplayInfo);
            _pauseService.ContinueGame();
            IsPause = false;
        }
        
        /// <summary>
        /// Only toggles the pause service. IsPause is not updated here.
        /// </summary>
        public void SwitchPauseGame()
        {
            LogService.Log<Battle>("SwitchPauseGame", LogLevel.GameplayInfo);
            _pauseService.SwitchPauseGame();
        }
       
        /// <summary>
        /// Reloads the stored save and rebuilds the spawner, base and units from it. It then keeps
        /// the current level as LastLevelNumber, saves, and installs fresh conditions.
        /// </summary>
        public void RestartBattle()
        {
            LogService.Log<Battle>("RestartBattle", LogLevel.GameplayInfo);

            _savesService.Load();

            _enemySpawner.RestartSpawner();
            _playerBase.RestartBase();
            _playerUnitSpawner.RespawnPlayerUnits();
            
            _savesService.PlayerInfo.LastLevelNumber = LevelNumber;
            _savesService.Save(true);
            
            SetBattleConditions();
            CleanupAfterCondition();
        }
      
        /// <summary>
        /// Puts the spawner, base, units and saves back to a fresh state. SetupBattle calls it when
        /// a different level is started.
        /// </summary>
        public void ResetBattle()
        {
            LogService.Log<Battle>("ResetBattle", LogLevel.GameplayInfo);
          
            _enemySpawner.ResetSpawner();
            _playerBase.ResetBase();
            RemovePlayerUnits();
            _savesService.Reset();
            
            SetBattleConditions();
            CleanupAfterCondition();
        }
          
        /// <summary>
        /// Does nothing while a game over is pending. During defence it restarts from the save.
        /// During placement it steps the spawner back a wave, restores the base and units, and
        /// saves between the begin and end calls.
        /// </summary>
        public void StartPreviousWave()
        {
            if (_gameOverCoroutine is not null)
            {
                return;
            }

            if (IsDefence)
            {
                RestartBattle();
            }
            else
            {
                _enemySpawner.SetPreviousWaveBegin();
                
                _playerBase.RestartBase();
                _playerUnitSpawner.RespawnPlayerUnits();
                
                _savesService.Save(true);
                _enemySpawner.SetPreviousWaveEnd();
            }
            _soundService.PlayShotSound(SoundsID.UIButtonClose);
            NotifyAboutChange();
            OnSetPreviousWave?.Invoke();
        }

        public void RemovePlayerUnits()
        {
            _playerUnitSpawner.KillAllPlayerUnits();
        }

        /// <summary>
        /// Adds to the existing reduction. For example, calls with 5 and then 3 raise
        /// HoneyReduction by 8.
        /// </summary>
        public void AddRewardReduction(uint amount)
        {
            _waveRewardService.HoneyReduction += amount;
        }

        /// <summary>
        /// Kills all enemies and cancels any pending game over first, so only one coroutine runs at
        /// a time. On AutoReset levels it restarts immediately and raises GameLose whatever
        /// isPlayerWin is. Otherwise the delay is BattleEndDelay when hasFinishedWave is false and
        /// 0 when it is true.
        /// </summary>
        public void StartGameOver(bool isPlayerWin, bool hasFinishedWave = false)
        {
            _enemySpawner.KillAllEnemies();
            
            StopGameOver();
            if (_staticDataService.LevelsInfo[_waveController.Level].AutoReset)
            {
                RestartBattle();
                GameLose?.Invoke();
                
                return;
            }
            _gameOverCoroutine = _coroutineRunner.StartCoroutine(GameOverInternal(isPlayerWin, hasFinishedWave is false ? _battleSettings.BattleEndDelay : 0));
        }

        /// <summary>
        /// Interaction and the game-over flag are restored only when a coroutine was actually
        /// pending.
        /// </summary>
        public void StopGameOver()
        {
            if (_gameOverCoroutine is not null)
            {
                _isGameOver = false;
                _pauseService.CanInteract = true;
            }
            _coroutineRunner.StopCoroutine(_gameOverCoroutine);
            _gameOverCoroutine = null;
        }

        /// <summary>
        /// Stops the battle and blocks interaction for waitTime seconds of real time. It then
        /// checks each fixed update until the game is no longer paused, sends the score, cleans up
        /// the conditions, pauses, and dispatches win or lose.
        /// </summary>
        private IEnumerator GameOverInternal(bool isPlayerWin, float waitTime)
        {
            // A second run while a game over is already being handled exits without doing
            // anything.
            if (_isGameOver)
            {
                _gameOverCoroutine = null;
                yield break;
            }
          
            _isGameOver = true;
            _battleState.StopBattle();
            
            _pauseService.CanInteract = false;
            yield return new WaitForSecondsRealtime(waitTime);
            _pauseService.CanInteract = true;

            while (_pauseService.IsPaused)
            {
                yield return new WaitForFixedUpdate(); 
            }
            
            BRAMENEX.LogService.LogService.Log<Battle>($"GameOver. Result: {(isPlayerWin ? "win" : "lose")}", LogLevel.Debug);
            _leaderboardController.SendCurrentScore();

            _battleConditions.CleanUp();
            PauseBattle();
            if (isPlayerWin)
            {
                OnWin();
            }
            else
            {
                OnLose();
            }
            _gameOverCoroutine = null;
        }

        /// <summary>
        /// Unlocks the next level unless the last one was just won. With 5 levels, winning level 2
        /// unlocks level 3, while winning level 4 unlocks nothing. Winning level 0 also unlocks the
        /// final UnlockedLevels entry.
        /// </summary>
        private void OnWin()
        {
            _soundService.PlayShotSound(SoundsID.LevelWin);
            if (_savesService.PlayerInfo.LastLevelNumber < _staticDataService.LevelsInfo.Count - 1)
            {
                int unlockedLevel = _savesService.PlayerInfo.LastLevelNumber + 1;
                unlockedLevel = Mathf.Clamp(unlockedLevel, 0, _staticDataService.LevelsInfo.Count - 1);
                _savesService.PlayerInfo.UnlockedLevels[unlockedLevel] = true;
               
                if (_savesService.PlayerInfo.LastLevelNumber == 0)
                {
                    _savesService.PlayerInfo.UnlockedLevels[^1] = true;
                }
            }

            // -1 matches no level, so the next SetupBattle always runs ResetBattle.
            _savesService.PlayerInfo.LastLevelNumber = -1;
            
            // The wave index is reported one-based, using InfiniteWave in infinite mode. For
            // example, Wave 4 is sent as 5.
            int lastWave = (_waveController.IsInfinite is true ? _waveController.InfiniteWave : _waveController.Wave) + 1;
            CustomAnalyticsParameters analyticsParameters = new CustomAnalyticsParameters();
            analyticsParameters.AddParameter("LastWave", lastWave);
            analyticsParameters.AddParameter("Level", _waveController.Level);
            analyticsParameters.AddParameter("Result", "win");
            
            _analytics.SendCustomEvent(AnalyticEventType.FinishLevel, analyticsParameters, true);
            
            // On level 2, while the feedback step is incomplete, GameWin is raised only after that
            // tutorial step finishes.
            if (_waveController.Level == 2 && _tutorialController.IsCompleted(ETutorialStep.GiveFeedback) is false)
            {
                _tutorialController.TryShow(ETutorialStep.GiveFeedback,0, onCompleted:() =>
                {
                    GameWin?.Invoke();
                });
                
                return;
            }
            
            GameWin?.Invoke();
        }

        private void OnLose()
        {
            _soundService.PlayShotSound(SoundsID.LevelLose);
            
            int lastWave = (_waveController.IsInfinite is true ? _waveController.InfiniteWave : _waveController.Wave) + 1;
            CustomAnalyticsParameters analyticsParameters = new CustomAnalyticsParameters();
            analyticsParameters.AddParameter("LastWave", lastWave);
            analyticsParameters.AddParameter("Level", _waveController.Level);
            analyticsParameters.AddParameter("Result", "lose");
            
            _analytics.SendCustomEvent(AnalyticEventType.FinishLevel, analyticsParameters, true);
            GameLose?.Invoke();
        }

        /// <summary>
        /// The context id is fetched at once, but the activity is stored only after a one-second
        /// delay.
        /// </summary>
        private async UniTaskVoid TrackStartPlacementStatistic()
        {
            _timeSinceStart = 0;
            string contextId = _contextProvider.GetContextId(CommonContextConstantNames.StartPlacement);
            
            await UniTask.Delay(TimeSpan.FromSeconds(1));

            _requestsWrapper.StoreActivityData(contextId);
        }
        
        /// <summary>
        /// placement_time is the number of seconds since the last placement timer reset.
        /// </summary>
        private void TrackEndPlacementStatistic()
        {
            string contextId = _contextProvider.GetContextId(CommonContextConstantNames.FinishPlacement);

            JObject data = new JObject
            {
                ["placement_time"] = _timeSinceStart
            };

            _requestsWrapper.StoreActivityData(contextId, data);
        }
    }
}
