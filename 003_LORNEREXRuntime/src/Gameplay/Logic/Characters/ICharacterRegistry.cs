/*
 * Contract for tracking enemies, player units and enemies at the base. It has register and
 * unregister calls, events for additions, removals and kills, a killed-enemies count and a call
 * that clears killed enemies.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public interface ICharacterRegistry : IRegistry, IHaveCache
    {
        event Action OnEnemyUnitAdded;
        event Action OnEnemiesKilled;
        event Action OnEnemyKilled;
        
        event Action<PlayerUnit> OnPlayerUnitAdded;
        event Action<PlayerUnit> OnPlayerUnitRemoved;
        IReadOnlyList<Enemy> AllEnemies { get; }
        IReadOnlyList<PlayerUnit> AllPlayerUnit { get; }
        IReadOnlyList<Enemy> EnemyAtBase { get; }

        /// <summary>
        /// AllCharacters is a plain IEnumerable of CharacterBase, while the views for each side are
        /// read-only lists.
        /// </summary>
        IEnumerable<CharacterBase> AllCharacters { get; }
        int KilledEnemiesCount { get; }

        void UnregisterCharacter(CharacterBase character);
        void UnregisterPlayer(PlayerUnit character);
        void RegisterPlayerUnit(PlayerUnit pawn);
        void RegisterEnemyAtBase(Enemy unit);
        void UnregisterEnemyAtBase(Enemy unit);
        /// <summary>
        /// Enemies can be registered one at a time or as a batch.
        /// </summary>
        void RegisterEnemies(IEnumerable<Enemy> pawns);
        void RegisterEnemy(Enemy pawn);
        void ClearKilledEnemies();
    }
}
