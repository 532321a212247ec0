/*
 * Keeps the per-battle lists of live enemies, player units, enemies at the base and killed
 * enemies, and raises events as units are registered and unregistered. Registering adds a unit to
 * its own list and to a combined list. Unregistering an enemy moves it from the live list to the
 * killed list, which ClearKilledEnemies or CleanUp empties. A bitwise flag test for DamageBuffType
 * sits beside it.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services;
using ModestTree;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public class CharacterRegistry : ICharacterRegistry
    {
        private readonly List<CharacterBase> _allCharacters = new List<CharacterBase>();
        private readonly List<Enemy> _enemies = new List<Enemy>();
        private readonly List<Enemy> _enemiesAtBase = new List<Enemy>();
        private readonly List<PlayerUnit> _playerUnits = new List<PlayerUnit>();
        /// <summary>
        /// Grows by one for each unregistered enemy, so KilledEnemiesCount counts kills since the
        /// last clear; 10 is only the starting capacity.
        /// </summary>
        private readonly List<Enemy> _killedEnemies = new List<Enemy>(10);

        public event System.Action OnEnemyUnitAdded;
        public event System.Action OnEnemiesKilled;
        public event System.Action OnEnemyKilled;
        public event System.Action<PlayerUnit> OnPlayerUnitAdded;
        public event System.Action<PlayerUnit> OnPlayerUnitRemoved;

        public IReadOnlyList<Enemy> AllEnemies => _enemies;

        public IReadOnlyList<PlayerUnit> AllPlayerUnit => _playerUnits;

        public IReadOnlyList<Enemy> EnemyAtBase => _enemiesAtBase;

        public int KilledEnemiesCount => _killedEnemies.Count;

        public IEnumerable<CharacterBase> AllCharacters
        {
            get
            {
                foreach (Enemy enemy in _enemies)
                    yield return enemy;
            }
        }

        /// <summary>
        /// An Enemy is appended to the killed list even when List.Remove finds nothing, so
        /// unregistering the same enemy twice counts two kills and raises OnEnemyKilled twice.
        /// </summary>
        public void UnregisterCharacter(CharacterBase character)
        {
            if (character is Enemy enemy)
            {
                _enemies.Remove(enemy);
                _killedEnemies.Add(enemy);
                OnEnemyKilled?.Invoke();
            }

            if (character is PlayerUnit playerUnit)
            {
                _playerUnits.Remove(playerUnit);
                OnPlayerUnitRemoved?.Invoke(playerUnit);
            }

            _allCharacters.Remove(character);

            // The exact type test means only an object whose runtime type is Enemy itself raises
            // OnEnemiesKilled, and only once the live list is empty.
            if (character.GetType() == typeof(Enemy)
                && _enemies.IsEmpty())
            {
                OnEnemiesKilled?.Invoke();
            }
        }
        
        public void UnregisterPlayer(PlayerUnit character)
        {
            _playerUnits.Remove(character);
            _allCharacters.Remove(character);
            OnPlayerUnitRemoved?.Invoke(character);
        }

        public void RegisterPlayerUnit(PlayerUnit pawn)
        {
            _playerUnits.Add(pawn);
            _allCharacters.Add(pawn);
            OnPlayerUnitAdded?.Invoke(pawn);
        }

        public void RegisterEnemyAtBase(Enemy unit)
        {
            _enemiesAtBase.Add(unit);
        }

        public void UnregisterEnemyAtBase(Enemy unit)
        {
            _enemiesAtBase.Remove(unit);
        }

        /// <summary>
        /// Adds a batch without raising OnEnemyUnitAdded; the sequence is enumerated once for each
        /// list.
        /// </summary>
        public void RegisterEnemies(IEnumerable<Enemy> pawns)
        {
            _enemies.AddRange(pawns);
            _allCharacters.AddRange(pawns);
        }

        public void RegisterEnemy(Enemy pawn)
        {
            _enemies.Add(pawn);
            _allCharacters.Add(pawn);
            OnEnemyUnitAdded?.Invoke();
        }

        /// <summary>
        /// Empties the unit and kill lists without raising events; _enemiesAtBase keeps its
        /// entries.
        /// </summary>
        public void CleanUp()
        {
            _allCharacters.Clear();
            _playerUnits.Clear();
            _enemies.Clear();
            _killedEnemies.Clear();
        }

        public void ClearKilledEnemies()
        {
            _killedEnemies.Clear();
        }
    }

    public static class DamageBuffTypeExtensions
    {
        /// <summary>
        /// Faster version of HasFlag.
        /// </summary>
        public static bool HasFlagFast(this DamageBuffType value, DamageBuffType flag)
        {
            // True when the two share any bit, so a multi-bit flag matches if just one of its bits
            // is set, and a flag of zero gives false.
            return (value & flag) != 0;
        }
    }
}
