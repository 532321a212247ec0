using System.Linq;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;

namespace LORNEREX.Runtime.Gameplay.Services.Achievements
{
    /// <summary>
    /// Adds a step for each completed wave in which at least one unit ran a program written in the
    /// behaviour editor rather than a default one; a target bear, if set, must be in play.
    /// </summary>
    public sealed class ProgrammerAchievement : AchievementBase
    {
        private readonly EnemySpawner _enemySpawner;
        private readonly ICharacterFactory _characterFactory;
        private readonly IBearController _bearController;

        public ProgrammerAchievement(EnemySpawner enemySpawner, ICharacterFactory characterFactory,
            IBearController bearController)
        {
            _enemySpawner = enemySpawner;
            _characterFactory = characterFactory;
            _bearController = bearController;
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
                return;

            if (_characterFactory.Registry.AllPlayerUnit.Any(unit => unit.Robot.HsmIsDefault == false))
                IncrementProgress();
        }
    }
}
