#if DEBUG
using System.Collections.Generic;
using LORNEREX.Runtime.Debug.UnitDebug;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    [System.Serializable]
    public class DebugCharacterRegistry : ICharacterRegistry
    {
        private readonly CharacterRegistry _characterRegistry;

        [SerializeField] private List<PlayerUnit> _playerUnits = new List<PlayerUnit>();
        [SerializeField] private List<DeadUnitLogs> _deadPlayerUnit = new List<DeadUnitLogs>();

        public event System.Action OnEnemiesKilled
        {
            add => _characterRegistry.OnEnemiesKilled += value;
            remove => _characterRegistry.OnEnemiesKilled -= value;
        }

        public event System.Action OnEnemyUnitAdded;
        public event System.Action OnEnemyKilled;
        public event System.Action<PlayerUnit> OnPlayerUnitAdded;
        public event System.Action<PlayerUnit> OnPlayerUnitRemoved;

        public IReadOnlyList<Enemy> AllEnemies => _characterRegistry.AllEnemies;

        public IReadOnlyList<PlayerUnit> AllPlayerUnit => _characterRegistry.AllPlayerUnit;
        public IReadOnlyList<DeadUnitLogs> DeadPlayerUnit => _deadPlayerUnit;

        public IReadOnlyList<Enemy> EnemyAtBase => _characterRegistry.EnemyAtBase;

        public IEnumerable<CharacterBase> AllCharacters => _characterRegistry.AllCharacters;

        public int KilledEnemiesCount => _characterRegistry.KilledEnemiesCount;

        public DebugCharacterRegistry()
        {
            GameObject unitDebug = new GameObject("UNIT DEBUG");
            unitDebug.AddComponent<UnitDebug>().Init(this);

            _characterRegistry = new CharacterRegistry();
        }

        public void UnregisterCharacter(CharacterBase character)
        {
            if (character is PlayerUnit playerUnit)
            {
                AddDeadPlayer(playerUnit);
                _playerUnits.Remove(playerUnit);
                OnPlayerUnitRemoved?.Invoke(playerUnit);
            }

            _characterRegistry.UnregisterCharacter(character);

            if (character is Enemy)
            {
                OnEnemyKilled?.Invoke();
            }
        }

        public void UnregisterPlayer(PlayerUnit character)
        {
            AddDeadPlayer(character);
            _playerUnits.Remove(character);
            _characterRegistry.UnregisterPlayer(character);
            OnPlayerUnitRemoved?.Invoke(character);
        }

        public void ClearDeadUnitLogs()
        {
            _deadPlayerUnit.Clear();
        }

        private void AddDeadPlayer(PlayerUnit character)
        {
            if (!_playerUnits.Contains(character) || character.Robot.IsLaunched == false)
            {
                return;
            }

            DeadUnitLogs log = new DeadUnitLogs
            {
                Name = character.name,
                Logs = new List<string>(character.UnitLogger.GetLogs())
            };

            _deadPlayerUnit.Add(log);
        }

        public void RegisterPlayerUnit(PlayerUnit pawn)
        {
            _playerUnits.Add(pawn);
            _characterRegistry.RegisterPlayerUnit(pawn);
            OnPlayerUnitAdded?.Invoke(pawn);
        }

        public void RegisterEnemyAtBase(Enemy unit)
        {
            _characterRegistry.RegisterEnemyAtBase(unit);
        }

        public void UnregisterEnemyAtBase(Enemy unit)
        {
            _characterRegistry.UnregisterEnemyAtBase(unit);
        }

        public void RegisterEnemies(IEnumerable<Enemy> pawns)
        {
            _characterRegistry.RegisterEnemies(pawns);
        }

        public void RegisterEnemy(Enemy pawn)
        {
            _characterRegistry.RegisterEnemy(pawn);
            OnEnemyUnitAdded?.Invoke();
        }

        public void CleanUp()
        {
            _playerUnits.Clear();
            _characterRegistry.CleanUp();
        }

        public void ClearKilledEnemies()
        {
            _characterRegistry.ClearKilledEnemies();
        }
    }
}
#endif
