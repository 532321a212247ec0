/*
 * Rebuilds the player's units on the level grid from saved game info and writes them back before
 * each save. Update polls until the level grid and the current bear exist, then respawns once.
 * Saving records every registered player unit with its behaviour path, and a save reset removes
 * all units and clears the saved list. Configs are looked up by unit type and level through a
 * dictionary built in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.StateMachine.Unit;
using BRAMENEX.LogService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public class PlayerUnitSpawner : MonoBehaviour
    {
        [SerializeField] private PlayerUnitConfig _playerUnitConfig;
        [SerializeField] private Collider _battlefieldCollider;
        [SerializeField] private List<PlayerUnitValuePair> _valuePairList;

        private SavesService _savesService;
        private bool _playerUnitsRespawned;
        private ICharacterFactory _characterFactory;
        private LevelGrid _levelGrid;
        private readonly EnemySpawner _enemySpawner;
        private readonly Dictionary<PlayerUnitType, List<PlayerUnitConfig>> _valuePairDict = new();
        private IFieldUnitBehaviourSaver _unitBehaviourSaver;
        private IBearController _bearController;

        [Inject]
        private void Construct(ICharacterFactory characterFactory, LevelGrid levelGrid, SavesService savesService,
            IFieldUnitBehaviourSaver unitBehaviourSaver, IBearController bearController)
        {
            _characterFactory = characterFactory;
            _levelGrid = levelGrid;
            _savesService = savesService;
            _unitBehaviourSaver = unitBehaviourSaver;
            _bearController = bearController;
        }

        private void Awake()
        {
            // Dictionary.Add throws on a repeated unit type, so each type may appear only once in
            // the serialized list.
            foreach (PlayerUnitValuePair valuePair in _valuePairList)
            {
                _valuePairDict.Add(valuePair.Type, valuePair.Configs);
            }
        }

        private void Start()
        {
            _savesService.BeforeSave += SetPlayerUnitsInfo;
            _savesService.BeforeReset += ResetPlayerInfo;
        }
        private void OnDestroy()
        {
            _savesService.BeforeSave -= SetPlayerUnitsInfo;
            _savesService.BeforeReset -= ResetPlayerInfo;
        }

        public void RespawnPlayerUnits()
        {
            // Existing units are removed first so a respawn never leaves old and new units side by
            // side.
            KillAllPlayerUnits();

            _bearController.CurrentBear.UseWorldTools();
            
            foreach (PlayerUnitInfo info in _savesService.GameInfo.PlayerUnitsInfo)
            {
                // Levels count from 1: a level 2 unit uses the second config of its type.
                PlayerUnitConfig config = _valuePairDict[info.Type][(int)info.Level - 1]; 
                Vector3 worldPosition = _levelGrid.GetWorldPos(info.Position);

                PlayerUnit playerUnit = _characterFactory.CreatePlayerUnit<PlayerUnit>(config, worldPosition, Quaternion.identity);
                // The saved position is the start position that SetPlayerUnitsInfo records, so
                // units come back where they started rather than where they last stood.
                playerUnit.PlayerMovement.SetStartPosition(info.Position);

                Robot unitRobot = playerUnit.Robot;
                var load = _unitBehaviourSaver.Load(info);
                // The behaviour is loaded by the saver and applied together with its default flag
                // and the saved path.
                unitRobot.SetHsm(load, info.IsDefaultHsm, info.SavePath);
            }
            
            
            _playerUnitsRespawned = true;
        }

        private void ResetPlayerInfo()
        {
            KillAllPlayerUnits();
            
            _savesService.GameInfo.PlayerUnitsInfo.Clear();
        }

        private void Update()
        {
            if (_playerUnitsRespawned)
                return;
            
            // Runs every frame until the first respawn; the flag then stops further attempts.
            if (_levelGrid != null && _bearController.CurrentBear != null)
                RespawnPlayerUnits();
        }

        /// <summary>
        /// Replaces a unit with a fresh one built from the same config at its current position,
        /// keeping its start position. The new unit gets no saved behaviour.
        /// </summary>
        public PlayerUnit RespawnPlayerUnitWithoutBehavior(PlayerUnit origin)
        {
            var config = origin.Config;
            var position = origin.PlayerMovement.CurrentPosition;
            var startPosition = origin.PlayerMovement.StartPosition;

            // Config and positions are read before RemoveFromGame, so nothing is read from the
            // removed unit.
            origin.RemoveFromGame();

            var playerUnit = _characterFactory.CreatePlayerUnit<PlayerUnit>(config, position, Quaternion.identity);
            playerUnit.PlayerMovement.SetStartPosition(startPosition);

            return playerUnit;
        }

        private void SetPlayerUnitsInfo()
        {
            var units = _characterFactory.Registry.AllPlayerUnit;
            // The saved list is cleared first so each save writes exactly the current units, with
            // no duplicates.
            _savesService.GameInfo.PlayerUnitsInfo.Clear();

            foreach (PlayerUnit playerUnit in units)
            {
                Robot unitRobot = playerUnit.Robot;

                var behaviourPath = _unitBehaviourSaver.SaveUnitBehaviour(unitRobot, playerUnit.Type);

                PlayerUnitInfo info = new PlayerUnitInfo()
                {
                    Position = playerUnit.PlayerMovement.StartPosition,
                    Type = playerUnit.Type,
                    Level = playerUnit.Config.Level,
                    IsDefaultHsm = unitRobot.HsmIsDefault,
                    HsmPath = behaviourPath,
                    SavePath = playerUnit.Robot.SavePath
                };
                
                _savesService.GameInfo.PlayerUnitsInfo.Add(info);
            }
        }

        public void KillAllPlayerUnits()
        {
            LogService.Log<PlayerUnitSpawner>("KillAllPlayerUnits Call",LogLevel.GameplayInfo);
            // ToList iterates a copy, so the loop is unaffected if removal changes the registry's
            // collection.
            foreach (PlayerUnit unit in _characterFactory.Registry.AllPlayerUnit.ToList())
            {
                unit.RemoveFromGame();
            }
        }
    }
}
