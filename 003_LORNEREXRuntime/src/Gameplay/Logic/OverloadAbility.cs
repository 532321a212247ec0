/*
 * Active ability that stuns, blocks and damages the enemies closest to the base. Activate refuses
 * while locked, starts a cooldown coroutine that keeps IsLocked set until Cooldown seconds pass,
 * and applies the effect at once. ApplyStun picks targets, spawns a stun effect on each and stores
 * the enemy and effect pairs in _effects. UpdateEffects then runs for Duration seconds, stops
 * effects whose enemy is destroyed and stops the rest when time is up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Statistics;
using BRAMENEX.CoroutineRunnerService;
using BRAMENEX.LogService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public sealed class OverloadAbility : ActiveAbilityBase
    {
        private readonly ICharacterFactory _characterFactory;
        private readonly ICoroutineRunner _coroutineRunner;
        private readonly IEffectsService _effectsService;
        private readonly IWaveStatistics _waveStatistics;

        private float _cooldownTimer;
        
        public override ActiveAbilityID ID => ActiveAbilityID.Overload;
        
        /// <summary>
        /// Upper limit on targets per activation; fewer are hit when fewer killable enemies exist.
        /// </summary>
        public int AffectedEnemiesNum = 6;

        private readonly List<(Enemy, VfxElement)> _effects = new List<(Enemy, VfxElement)>();

        public OverloadAbility(ICoroutineRunner coroutineRunner, IEffectsService effectsService, IWaveStatistics waveStatistics, ICharacterFactory characterFactory)
        {
            _coroutineRunner = coroutineRunner;
            _effectsService = effectsService;
            _waveStatistics = waveStatistics;
            _characterFactory = characterFactory;
            _cooldownTimer = Cooldown;
        }

        public override void Activate(Bear bear)
        {
            if (IsLocked)
            {
                BRAMENEX.LogService.LogService.Log<OverloadAbility>("Trying to activate locked ability", LogLevel.Warn);
                return;
            }

            // Reset before the coroutine starts, since the timer loop counts up from this value.
            _cooldownTimer = 0;
            _coroutineRunner.StartCoroutine(CooldownTimer());
            ApplyStun();
        }

        private IEnumerator CooldownTimer()
        {
            IsLocked = true;
            // Counts frame time until it exceeds Cooldown: with Cooldown 10 the ability unlocks on
            // the first frame after more than 10 s have accumulated.
            while (_cooldownTimer <= Cooldown)
            {
                _cooldownTimer += Time.deltaTime;
                yield return null;
            }

            IsLocked = false;
        }
        
        private void ApplyStun()
        {
            // Drops pairs left from a previous activation before new ones are collected.
            _effects.Clear();
            // Unkillable enemies are never selected, so they take up no target slots.
            Enemy[] enemies = _characterFactory.Registry.AllEnemies.Where(x => x.EnemyHealth.UnKillable == false).ToArray();
            if (enemies.Length == 0)
                return;

            List<SearchInfoToEnemy> infos = new List<SearchInfoToEnemy>();
            foreach (Enemy enemy in enemies)
            {
                float distance = enemy.GetVerticalDistanceToBase();
                SearchInfoToEnemy info = new SearchInfoToEnemy {Enemy = enemy, DistanceToBase = distance};
                infos.Add(info);
            }

            // Ascending sort puts the enemies nearest the base first; OrderBy is stable, so ties
            // keep registry order.
            infos = infos.OrderBy(info => info.DistanceToBase).ToList();
            
            // With 10 candidates and AffectedEnemiesNum 6, the 6 nearest are taken; with 4
            // candidates, all 4 are.
            Enemy[] targetEnemies = infos.Take(AffectedEnemiesNum).Select(info => info.Enemy).ToList().ToArray();
            foreach (Enemy enemy in targetEnemies)
            {
                // Selected enemies already at the base entrance get no stun, damage or effect, but
                // they still fill one of the slots.
                if (enemy.EnemyMovement.HasReachedBaseEntrance == false)
                {
                    // A Duration or Damage of zero or less skips that part, so the ability can be
                    // configured as stun-only or damage-only.
                    if (Duration > 0)
                    {
                        enemy.EnemyMovement.Stun(Duration);
                        enemy.Attack.BlockAttack(Duration);
                    }

                    if (Damage > 0)
                    {
                        enemy.EnemyHealth.ApplyDamage(Damage);
                    }
                    
                    VfxElement vfx = _effectsService.SpawnVfX(EffectType.OverloadStun, enemy.transform);
                    vfx.Play();
                    _effects.Add((enemy, vfx));
                }
            }
            
            // Adds the count of all selected enemies, including any skipped at the base entrance.
            _waveStatistics.Add(PlayerStats.ProgrammerUnitsHacked, targetEnemies.Length);
            _coroutineRunner.StartCoroutine(UpdateEffects());
        }

        private IEnumerator UpdateEffects()
        {
            float duration = Duration;
            while (duration > 0)
            {
                foreach ((Enemy enemy, VfxElement effect) effect in _effects)
                {
                    Enemy enemy = effect.enemy;
                    VfxElement vfx = effect.effect;
                    // Unity's overloaded equality makes a destroyed enemy compare equal to null,
                    // so its effect is stopped early instead of running to the end.
                    if (vfx != null && enemy == null)
                    {
                        vfx.Stop();
                    }
                }
                
                duration -= Time.deltaTime;
                yield return null;
            }

            // After Duration, every effect still present is stopped and the list emptied.
            foreach ((Enemy enemy, VfxElement effect) effect in _effects)
            {
                VfxElement vfx = effect.effect;
                if (vfx != null)
                {
                    vfx.Stop();
                }
            }
            _effects.Clear();
        }
        
        private struct SearchInfoToEnemy
        {
            public Enemy Enemy;
            public float DistanceToBase;
        }
    }
}
