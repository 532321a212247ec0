/*
 * Runs the enemy waves of a tower-defence battle. For every character in every subwave it
 * schedules a portal effect and then an enemy spawn through the timer manager, and infinite
 * subwaves keep rescheduling themselves until the timers are cleared. When the registry reports
 * all enemies killed, a coroutine checks that the last scheduled enemy has spawned, then waits out
 * the battle-end delay and any pause. After that it either resets the level or grants the reward,
 * records the wave, and advances and saves progress. Restart, reset and wave-selection methods
 * keep the grid, the saved wave numbers and the per-enemy counts in step through WaveSetup and the
 * WaveUpdated event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Services;
using BRAMENEX.LogService;
using BRAMENEX.TimerService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public class EnemySpawner : MonoBehaviour
    {
        public const int TopYPosition = 14;
        public const int LockedPlayerSpawnLines = 11;

        public event Action OnPlayerReset;
        public event Action WaveUpdated;
        public event Action WaveCompleted;
        public event Action OnWavesCompleted;
        public event Action OnLevelNumberSet;

        /// <summary>
        /// Per-enemy counts for the whole current wave, rebuilt by UpdateDistinctEnemiesInWaveInfo;
        /// an infinite subwave is counted once, not once per repeat.
        /// </summary>
        public IReadOnlyDictionary<EnemyName, int> DistinctEnemiesCountInWave => _distinctEnemiesCountInWave;

        private readonly Quaternion _enemyDefaultRotation = Quaternion.Euler(0f, 180f, 0f);
        /// <summary>
        /// Portal effects spawned during the wave, kept so ClearUpWave can stop them; this list is
        /// emptied only there.
        /// </summary>
        private readonly List<VfxElement> _portalsEffects = new List<VfxElement>();

        [SerializeField]
        private float _delayAfterPortalSpawn = 0.5f;

        [SerializeField]
        private Vector3 _portalSpawnShift = new Vector3(0f, 1f, -1.5f);

        [SerializeField]
        private EnemyData enemyData;

        /// <summary>
        /// Built once in Init from EnemyData; a duplicate enemy name in the data makes Add throw.
        /// </summary>
        private readonly Dictionary<EnemyName, EnemyConfig> _enemyConfigsDict =
            new Dictionary<EnemyName, EnemyConfig>();

        private readonly Dictionary<EnemyName, int> _distinctEnemiesCountInWave = new Dictionary<EnemyName, int>();

        public EnemyData EnemyData => enemyData;

        private ITimerManager _timerManager;
        private SavesService _savesService;
        private ICharacterFactory _characterFactory;
        private readonly GameplayHUD _gameplayHUD;
        private bool _isRestarting;
        private bool _hasLastEnemySpawned;

        private Coroutine _waveEndCoroutine;
        private BattleState _battleState;
        private LevelGrid _levelGrid;
        private IEffectsService _effectsService;
        private PlayerBase _playerBase;
        private WaveTimer _waveTimer;
        private IWaveController _waveController;
        private IWaveRewardService _waveRewardService;
        private IBearController _bearController;
        private ISoundService _soundService;
        private PauseService _pauseService;
        private BattleSettings _battleSettings;
        private IStatistics _statistics;
        private IStaticDataService _staticDataService;

        /// <summary>
        /// Number of passes made by infinite subwaves in this wave, starting at 1 for the first
        /// pass; one counter is shared by every infinite subwave in the wave.
        /// </summary>
        private int _spawnedInfiniteSubwaves;


        [Inject]
        private void Construct(
            WaveTimer waveTimer,
            ITimerManager timerManager,
            IBearController bearController,
            IWaveRewardService waveRewardService,
            SavesService savesService,
            IUIFactory uiFactory,
            ICharacterFactory characterFactory,
            LevelGrid levelGrid,
            BattleState battleState,
            IEffectsService effectsService,
            IWaveController waveController,
            PlayerBase playerBase,
            IStatistics statistics,
            ISoundService soundService,
            PauseService pauseService,
            BattleSettings battleSettings,
            IStaticDataService staticDataService)
        {
            _soundService = soundService;
            _waveTimer = waveTimer;
            _waveRewardService = waveRewardService;
            _bearController = bearController;
            _effectsService = effectsService;
            _timerManager = timerManager;
            _savesService = savesService;
            _characterFactory = characterFactory;
            _levelGrid = levelGrid;
            _battleState = battleState;
            _waveController = waveController;
            _playerBase = playerBase;
            _pauseService = pauseService;
            _battleSettings = battleSettings;
            _statistics = statistics;
            _staticDataService = staticDataService;

            // Init reads the wave controller, saves and factory, so it must run after every field
            // above has been assigned.
            Init();
        }

        private void Init()
        {
            // Restores the wave position from the saved game info before any wave setup uses
            // WaveInfo.
            _waveController.SetWave(_savesService.GameInfo.LastWaveNumber);
            _waveController.SetInfiniteWave(_savesService.GameInfo.LastInfiniteWaveNumber);

            foreach (EnemyConfigPair enemyPrefabPair in enemyData.EnemyPrefabPairs)
            {
                _enemyConfigsDict.Add(enemyPrefabPair.Name, enemyPrefabPair.Config);
            }

            // Every time the registry reports all enemies killed, the end-of-wave coroutine
            // starts; its own guards decide whether the wave really ends.
            _characterFactory.Registry.OnEnemiesKilled += () =>
            {
                _waveEndCoroutine = StartCoroutine(OnWaveEnemiesDead());
            };

            // Any wave change cancels a pending end-of-wave coroutine, so a wave switched or
            // cleared during the end delay is not completed afterwards.
            WaveUpdated += () =>
            {
                this.SafeStopCoroutine(_waveEndCoroutine);
            };
        }

        private void WaveSetup()
        {
            // Reset to 1 so GetEnemiesCountInCurrentWave counts the first pass of infinite
            // subwaves.
            _spawnedInfiniteSubwaves = 1;
            _waveRewardService.ResetReduction();

            _characterFactory.Registry.ClearKilledEnemies();
            _levelGrid.UpdateGrid(_waveController.WaveInfo);

            UpdateDistinctEnemiesInWaveInfo();
        }

        public void PrepareLevel()
        {
            WaveSetup();
            
            OnLevelNumberSet?.Invoke();
        }

        /// <summary>
        /// _isRestarting is set first, so the next end-of-wave check that gets past its first guard
        /// exits once without ending the wave. SpawnWave clears that flag.
        /// </summary>
        public void RestartSpawner()
        {
            _isRestarting = true;
            ClearUpWave();
            _battleState.StopBattle();
            _savesService.Load();

            OnPlayerReset?.Invoke();
            WaveSetup();
        }

        /// <summary>
        /// First half of stepping back a wave: drops the newest saved game info. SetPreviousWaveEnd
        /// must follow to apply the restored wave numbers.
        /// </summary>
        public void SetPreviousWaveBegin()
        {
            _savesService.PlayerInfo.RemoveNewestGameInfo();
            _savesService.UpdateGameInfo();

        }

        public void SetPreviousWaveEnd()
        {
            _waveController.SetWave(_savesService.GameInfo.LastWaveNumber);
            _waveController.SetInfiniteWave(_savesService.GameInfo.LastInfiniteWaveNumber);

            WaveSetup();
        }

        public void ResetSpawner()
        {
            ClearUpWave();
            _waveController.SetWave(0);
            _waveController.SetInfiniteWave(0);

            WaveSetup();
        }

        /// <summary>
        /// Infinite subwaves are multiplied by the pass counter. For example, a finite subwave of 3
        /// and an infinite one of 2 after three passes give 3 + 2 * 3 = 9.
        /// </summary>
        public int GetEnemiesCountInCurrentWave()
        {
            return _waveController.WaveInfo.SubWaveList.Sum(subWave =>
                subWave.IsInfinite ? subWave.CharactersList.Count * _spawnedInfiniteSubwaves : subWave.CharactersList.Count);
        }

        public void SpawnWave()
        {
            _characterFactory.Registry.ClearKilledEnemies();
            _hasLastEnemySpawned = false;
            _isRestarting = false;

            _battleState.StartBattle();
            _waveTimer.Restart();

            // Start offset of each subwave. With TimeToNextSubWave values 5, 3 and 7, the subwaves
            // start at 0, 5 and 8, because the last value is never added.
            float actionTime = 0;
            int subWaveIndex = 0;

            WaveInfo waveInfo = _waveController.WaveInfo;
            WaveMultipliers multipliers = new WaveMultipliers(waveInfo.MultiplierAdditions, _waveController.InfiniteWave);

            List<SubWaveInfo> subWaves = waveInfo.SubWaveList;
            for (int i = 0; i < subWaves.Count; i++)
            {
                SubWaveInfo subWave = subWaves[i];
                subWaveIndex++;

                // A wave that ends in an infinite subwave never marks its last enemy here. In that
                // case only CompleteWave sets _hasLastEnemySpawned.
                bool isLastSubWave = i == subWaves.Count - 1 && !subWave.IsInfinite;

                PrepareSubWave(subWave, isLastSubWave, multipliers, ref actionTime);

                // subWaveIndex is always i + 1, so this skips only the last subwave's gap.
                if (subWaveIndex < subWaves.Count)
                {
                    actionTime += subWave.TimeToNextSubWave;
                }
            }
        }

        private void PrepareSubWave(SubWaveInfo subWaveInfo, bool isLastSubWave, WaveMultipliers multipliers,
            ref float currentTimer)
        {
            List<WaveCharacter> characters = subWaveInfo.CharactersList;
            // Every character in a subwave shares the same portal time, and its spawn follows
            // after _delayAfterPortalSpawn.
            for (int i = 0; i < characters.Count; i++)
            {
                // Declared inside the loop, so each scheduled lambda captures its own character,
                // position and last-enemy flag.
                WaveCharacter waveCharacter = characters[i];
                Vector2Int position = new Vector2Int(waveCharacter.PositionX, waveCharacter.PositionY);
                bool isLastEnemy = i == characters.Count - 1;

                _timerManager.AddTimer(currentTimer, () => ShowPortal(position));
                _timerManager.AddTimer(currentTimer + _delayAfterPortalSpawn, () =>
                {
                    TrySpawnEnemy(position, waveCharacter, multipliers);

                    if (isLastSubWave && isLastEnemy)
                    {
                        _hasLastEnemySpawned = true;
                    }
                });
            }

            // For an infinite subwave, the callback reruns the same subwave after
            // TimeToNextSubWave with its own timer starting at zero, and each rerun schedules the
            // next one. The chain ends only when the timer manager is cleared.
            if (subWaveInfo.IsInfinite)
            {
                _timerManager.AddTimer(currentTimer + subWaveInfo.TimeToNextSubWave,
                    () =>
                    {
                        float infiniteSubWaveTimer = 0;
                        _spawnedInfiniteSubwaves++;

                        PrepareSubWave(subWaveInfo, isLastSubWave, multipliers, ref infiniteSubWaveTimer);
                    });
            }
        }

        /// <summary>
        /// Saves the already advanced wave numbers. WaveUpdated then reaches Init's handler, which
        /// stops the end-of-wave coroutine that calls this method as its last step.
        /// </summary>
        private void OnWaveCompleted()
        {
            _savesService.GameInfo.LastWaveNumber = _waveController.Wave;
            _savesService.GameInfo.LastInfiniteWaveNumber = _waveController.InfiniteWave;

            _savesService.Save(true);

            _statistics.IncrementSession("waves_completed");
            WaveUpdated?.Invoke();

            OnPlayerReset?.Invoke();
        }

        private IEnumerator OnWaveEnemiesDead()
        {
            // Ends quietly while spawns are still pending or after the base is destroyed, so a
            // wave with enemies still to come is not completed.
            if (!_hasLastEnemySpawned || _playerBase.IsBaseDestroyed)
            {
                yield break;
            }

            if (_isRestarting)
            {
                _isRestarting = false;
                yield break;
            }

            // Interaction is blocked during the delay. WaitForSecondsRealtime ignores time scale,
            // so the delay runs its full length even if time is slowed.
            _pauseService.CanInteract = false;
            yield return new WaitForSecondsRealtime(_battleSettings.BattleEndDelay);
            _pauseService.CanInteract = true;
            
            // Completion waits until the game is unpaused, checking once per fixed update.
            while (_pauseService.IsPaused)
            {
                yield return new WaitForFixedUpdate();
            }

            _waveTimer.Stop();
            _battleState.StopBattle();
            _soundService.PlayShotSound(SoundsID.WaveEnd);
            
            // Auto-reset levels restart at wave zero with full base health, and no reward or
            // completed-wave record is given.
            if (_staticDataService.LevelsInfo[_waveController.Level].AutoReset)
            {
                ResetSpawner();
                _playerBase.ResetBase();

                OnPlayerReset?.Invoke();
                WaveCompleted?.Invoke();
                
                yield break;
            }
            
            _waveRewardService.GiveReward(_bearController.CurrentBearId);

            List<CompletedWaveInfo> completedWaves = _savesService.GameInfo.CompletedWaves;
            int currentWaveIndex = _waveController.FullWaveIndex;
            CompletedWaveInfo currentWaveInfo = new CompletedWaveInfo
            {
                WaveNumber = (uint)_waveController.Wave,
                InfiniteWaveNumber = (uint)_waveController.InfiniteWave,
                BaseHealth = (uint)_playerBase.BaseHealth,
                DefenceDuration = _waveTimer.Seconds
            };

            // The record is appended when the index is at or past the end, else overwritten. With
            // 3 records, index 3 appends and index 1 replaces the second. An index of 5 would
            // still append at position 3.
            if (completedWaves.Count <= currentWaveIndex)
            {
                completedWaves.Add(currentWaveInfo);
            }
            else
            {
                completedWaves[currentWaveIndex] = currentWaveInfo;
            }

            // On the last wave only OnWavesCompleted fires. The wave does not advance and
            // OnWaveCompleted does not save here.
            if (_waveController.IsLast)
            {
                OnWavesCompleted?.Invoke();
                
                yield break;
            }

            WaveCompleted?.Invoke();
            _waveController.NextWave();
            WaveSetup();

            OnWaveCompleted();
        }

        public void KillAllEnemies()
        {
            // ToList iterates a snapshot, so removing enemies does not change the collection being
            // enumerated.
            foreach (Enemy enemy in _characterFactory.Registry.AllEnemies.ToList())
            {
                enemy.RemoveFromGame();
            }

            foreach (Enemy enemy in _characterFactory.Registry.EnemyAtBase.ToList())
            {
                enemy.RemoveFromBase();
            }
        }

        public void CompleteWave()
        {
            // Clearing timers first drops pending portals, spawns and infinite repeats. The flag
            // lets the end-of-wave coroutine pass its first guard even though the final scheduled
            // spawn never ran.
            _timerManager.ClearAll();
            _hasLastEnemySpawned = true;

            KillAllEnemies();
        }

        public void SetPreviousWave()
        {
            _waveController.PreviousWave();

            // Updates the saved wave numbers in memory only. Nothing is written to disk and
            // WaveSetup is not called, so the grid keeps the previous wave's layout.
            _savesService.GameInfo.LastWaveNumber = _waveController.Wave;
            _savesService.GameInfo.LastInfiniteWaveNumber = _waveController.InfiniteWave;
            
            UpdateDistinctEnemiesInWaveInfo();
            WaveUpdated?.Invoke();
        }

        public void SetNextWave()
        {
            _waveController.NextWave();

            _savesService.GameInfo.LastWaveNumber = _waveController.Wave;
            _savesService.GameInfo.LastInfiniteWaveNumber = _waveController.InfiniteWave;

            UpdateDistinctEnemiesInWaveInfo();
            WaveUpdated?.Invoke();
        }

        private void ClearUpWave()
        {
            // WaveUpdated fires before the timers are cleared, which also cancels any pending
            // end-of-wave coroutine.
            KillAllEnemies();
            WaveUpdated?.Invoke();

            _timerManager.ClearAll();

            foreach (VfxElement vfxElement in _portalsEffects)
            {
                vfxElement.Stop();
            }

            _portalsEffects.Clear();
        }

        private void ShowPortal(Vector2Int position)
        {
            // Positions outside the grid are skipped silently, while occupied cells are logged.
            if (!_levelGrid.IsValidGridPos(position))
            {
                return;
            }

            if (!_levelGrid.IsPosAvailable(position))
            {
                LogService.Log<CharacterFactory>(
                    $"Нельзя создать портал по координатам {position} - координаты не пусты",
                    LogLevel.GameplayInfo);
                return;
            }

            Vector3 worldPos = _levelGrid.GetWorldPos(position.x, position.y);
            VfxElement vfx = _effectsService.SpawnVfX(EffectType.EnemyPortal, worldPos + _portalSpawnShift, Quaternion.identity);
            vfx.Play();

            _portalsEffects.Add(vfx);
        }

        /// <summary>
        /// The checks are repeated at spawn time, so a portal can appear and the enemy still be
        /// skipped if the cell was taken during the delay.
        /// </summary>
        private void TrySpawnEnemy(Vector2Int position, WaveCharacter waveCharacter, WaveMultipliers multipliers)
        {
            if (!_levelGrid.IsValidGridPos(position))
            {
                return;
            }

            if (!_levelGrid.IsPosAvailable(position))
            {
                LogService.Log<CharacterFactory>(
                    $"Нельзя создать врага по координатам {position} - координаты не пусты",
                    LogLevel.GameplayInfo);
                return;
            }

            // Stats come from the base config, then the character's overrides, then the wave
            // multipliers, in that order. An enemy name missing from EnemyData makes the indexer
            // throw.
            EnemyConfigData configData = _enemyConfigsDict[waveCharacter.Character].GetData();
            configData = waveCharacter.ValueOverrides.GetOverrideData(configData);
            configData = multipliers.GetMultiplierData(configData);

            Vector3 worldPos = _levelGrid.GetWorldPos(position.x, position.y);
            Enemy enemy = _characterFactory.CreateEnemy<Enemy>(configData, waveCharacter.RewardReduction, worldPos,
                _enemyDefaultRotation);

            enemy.EnemyNameNum = waveCharacter.Character;
        }

        private void UpdateDistinctEnemiesInWaveInfo()
        {
            _distinctEnemiesCountInWave.Clear();

            foreach (SubWaveInfo subWaveInfo in _waveController.WaveInfo.SubWaveList)
            {
                foreach (WaveCharacter waveCharacter in subWaveInfo.CharactersList)
                {
                    EnemyName enemyName = waveCharacter.Character;

                    // Counts occurrences across subwaves. For example, subwaves [A, B] and [A]
                    // give A = 2 and B = 1.
                    _distinctEnemiesCountInWave.TryAdd(enemyName, 0);
                    _distinctEnemiesCountInWave[enemyName]++;
                }
            }
        }
    }
}
