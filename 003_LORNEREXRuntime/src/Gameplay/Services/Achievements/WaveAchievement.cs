/*
 * Achievement that counts completing a given wave on a given level. InjectData requires
 * WaveAchievementStaticData and throws otherwise, keeping a typed reference before the base class
 * stores the data. Between Subscribe and Unsubscribe, both spawner completion events run the same
 * handler. The handler adds one to progress only when the bear, the level and the wave match.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services.Achievements.Models;
using LORNEREX.Runtime.Infrastructure.Services;

namespace LORNEREX.Runtime.Gameplay.Services.Achievements
{
    public sealed class WaveAchievement : AchievementBase
    {
        private readonly EnemySpawner _enemySpawner;
        private readonly IWaveController _waveController;
        private readonly IBearController _bearController;

        private WaveAchievementStaticData _data;

        public WaveAchievement(EnemySpawner enemySpawner, IWaveController waveController,
            IBearController bearController)
        {
            _enemySpawner = enemySpawner;
            _waveController = waveController;
            _bearController = bearController;
        }

        public override void InjectData(AchievementStaticDataBase baseData)
        {
            // Failing here at setup keeps _data from being null later in OnWaveCompleted.
            if (baseData is not WaveAchievementStaticData data)
            {
                throw new ArgumentException(
                    $"Achievement static data with incorrect type! Got {baseData.GetType().Name} expected {nameof(WaveAchievementStaticData)}");
            }

            _data = data;
            base.InjectData(baseData);
        }

        public override void Subscribe()
        {
            _enemySpawner.WaveCompleted += OnWaveCompleted;
            _enemySpawner.OnWavesCompleted += OnWaveCompleted;
        }

        public override void Unsubscribe()
        {
            _enemySpawner.WaveCompleted -= OnWaveCompleted;
            _enemySpawner.OnWavesCompleted -= OnWaveCompleted;
        }

        private void OnWaveCompleted()
        {
            if (BaseData.HasTargetBear() && _bearController.CurrentBearId != BaseData.TargetBear)
            {
                return;
            }

            if (_waveController.Level != _data.TargetLevelNumber)
            {
                return;
            }

            // In infinite mode the infinite wave counter is compared instead: with TargetWave 5,
            // only infinite wave 5 counts there.
            int currentWave = _waveController.IsInfinite ? _waveController.InfiniteWave : _waveController.Wave;
            if (currentWave != _data.TargetWave)
            {
                return;
            }

            // The base class decides when the added progress unlocks the achievement.
            IncrementProgress();
        }
    }
}
