/*
 * Contract for creating characters at a position and rotation: enemies from EnemyConfigData with a
 * uint reward reduction, and player units from PlayerUnitConfig.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Factories
{
    public interface ICharacterFactory : IFactory<ICharacterRegistry>
    {
        /// <summary>
        /// The generic methods constrain their result to subclasses of Enemy or PlayerUnit, so the
        /// caller names the concrete type it gets back.
        /// </summary>
        public TCharacter CreateEnemy<TCharacter>(EnemyConfigData config, uint rewardReduction, Vector3 position,
            Quaternion rotation) where TCharacter : Enemy;

        public TCharacter CreatePlayerUnit<TCharacter>(PlayerUnitConfig config, Vector3 position, Quaternion rotation)
            where TCharacter : PlayerUnit;
    }
}
