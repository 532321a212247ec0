/*
 * Shows a spawn-point effect at each distinct enemy start cell of the current wave during
 * placement, and removes them when defence begins. Initialize subscribes ShowEffects to the battle
 * setup, previous-wave and wave-update events, and a handler to battle state changes; Dispose
 * removes those same subscriptions. ShowEffects stops the previous set first, so effects from an
 * earlier wave do not stay on the grid. It adds nothing on levels whose data turns
 * ShowEnemySpawnpoints off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Infrastructure.Services;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public sealed class EnemyPortalsEffectController : IInitializable, IDisposable
    {
        private readonly EnemySpawner _enemySpawner;
        private readonly BattleState _battleState;
        private readonly LevelGrid _levelGrid;
        private readonly IBattle _battle;
        private readonly IEffectsService _effectsService;
        private readonly IWaveController _waveController;
        private readonly IStaticDataService _staticDataService;
        
        /// <summary>
        /// Effects currently playing. StopEffects stops them and empties the list.
        /// </summary>
        private readonly List<VfxElement> _effects = new List<VfxElement>();

        public EnemyPortalsEffectController(EnemySpawner enemySpawner, BattleState battleState, LevelGrid levelGrid, 
            IBattle battle, IEffectsService effectsService, IWaveController waveController, IStaticDataService staticDataService)
        {
            _enemySpawner = enemySpawner;
            _battleState = battleState;
            _levelGrid = levelGrid;
            _battle = battle;
            _effectsService = effectsService;
            _waveController = waveController;
            _staticDataService = staticDataService;
        }

        public void Initialize()
        {
            _battleState.StateChanged += OnBattleStateChanged;
            _battle.BattleSetupCompleted += ShowEffects;
            _battle.OnSetPreviousWave += ShowEffects;
            _enemySpawner.WaveUpdated += ShowEffects;
        }

        /// <summary>
        /// Only the switch into defence acts here. Effects come back only when a ShowEffects event
        /// fires.
        /// </summary>
        private void OnBattleStateChanged()
        {
            if (_battleState.IsDefence)
            {
                StopEffects();
                return;
            }
        }

        private void ShowEffects()
        {
            StopEffects();
            
            if (_staticDataService.LevelsInfo[_waveController.Level].ShowEnemySpawnpoints == false)
            {
                return;
            }
            
            // Distinct merges characters that share a cell. For example, three enemies at (2,5)
            // and one at (4,1) produce two effects.
            IEnumerable<Vector2Int> locationPoints = 
                _waveController.WaveInfo.SubWaveList
                    .SelectMany(x => x.CharactersList)
                    .Select(x => new Vector2Int(x.PositionX, x.PositionY))
                    .Distinct();

            foreach (Vector2Int locationPoint in locationPoints)
            {
                Vector3 worldPos = _levelGrid.GetWorldPos(locationPoint);
                VfxElement spawnPoint = _effectsService.SpawnVfX(EffectType.EnemySpawnPoint, worldPos, Quaternion.identity);
                spawnPoint.Play();
                _effects.Add(spawnPoint);
            }
        }

        /// <summary>
        /// Clearing after stopping means a repeated call finds nothing to stop.
        /// </summary>
        private void StopEffects()
        {
            foreach (VfxElement vfxElement in _effects)
            {
                vfxElement.Stop();
            }
            _effects.Clear();
        }

        public void Dispose()
        {
            _battleState.StateChanged -= OnBattleStateChanged;
            _battle.BattleSetupCompleted -= ShowEffects;
            _battle.OnSetPreviousWave -= ShowEffects;
            _enemySpawner.WaveUpdated -= ShowEffects;
        }
    }
}
