/*
 * An enemy attack that casts rays from the enemy toward a set of fixed target points instead of
 * firing bullets. It splits its damage among the rays and hurts player units along each ray. While
 * it fires, a coroutine shows the effect and holds the second attack animation flag for a set
 * time. It does not use the base animation callback, so damage lands as soon as TryAttack
 * succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Animations;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Sounds;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack
{
    using Debug = UnityEngine.Debug;

    public class EnemyRangeAttack : EnemyDistanceAttack
    {
        [SerializeField] private Transform[] _targetPositions;
        [SerializeField] private LayerMask _layerMask;
        [SerializeField] private ParticleSystem _vfx;
        [SerializeField] private float _vfxPlayTime;

        /// <summary>
        /// Holds at most three hits per ray, and the non-allocating raycast drops any further hits.
        /// </summary>
        private readonly RaycastHit[] _result = new RaycastHit[3];
        private readonly Vector3 correction = new Vector3(0,0,1);
        private int rays_count;
        private float  part_damage;

        private void Awake()
        {
            // The effect starts hidden and is shown only while PlayingVfx runs.
            _vfx.gameObject.SetActive(false);
        }

        public override void TryAttack(Transform target)
        {            
            if (IsReadyToAttack() && target != null)
            {
                ShootRange();
                StartCoroutine(PlayingVfx());
                LastAttackTime = Time.time;
            }
        }

        private void ShootRange()
        {
            rays_count = _targetPositions.Length;
            // Damage is split evenly between the rays, and Math.Max keeps an empty array from
            // causing a division by zero.
            part_damage = Damage / Math.Max(rays_count, 1);

            // The offset is added in world space, so it does not turn with the enemy.
            var ray_origin = transform.position + correction;
            foreach (var target in _targetPositions)
            { 
                var ray = new Ray(ray_origin, (target.position - ray_origin).normalized);
                var hit_count = Physics.RaycastNonAlloc(ray, _result, Vector3.Distance(ray_origin, target.position),
                    _layerMask);
                if (hit_count == 0) continue;
                Debug.Log("Попаданий " + hit_count); 

                Debug.Log("Луч попал в " + _result[0].collider.gameObject.name);
                // RaycastNonAlloc does not return hits in order, so they are sorted nearest first.
                // The sort covers only the filled part of the buffer.
                if (hit_count > 1)
                    Array.Sort(_result, 0, hit_count, Comparer<RaycastHit>.Create((hit1, hit2) => hit1.distance.CompareTo(hit2.distance)));
                for (var i = 0; i < hit_count; i++)
                {
                    if (_result[i].collider == null)
                        continue;
                    if (!_result[i].collider.gameObject.TryGetComponent(out PlayerUnitHealth health))
                        continue;
                    
                    // The i-th hit by distance takes the per-ray damage divided by i + 1, and hits
                    // without PlayerUnitHealth still count toward i. With Damage 30 and three
                    // points, each ray carries 10, so the nearest unit takes 10, the next 5 and
                    // the third about 3.3.
                    health.ApplyDamage(part_damage / (i + 1));

                    Debug.Log("Hit " + _result[i].collider.gameObject.name);
                    Debug.Log("Bombardier inflicted damage: " + (part_damage / (i + 1)));

                    PlayAttackSFX();
                    ShowVFX(EffectType.Hit, health.transform.position, Quaternion.identity);
                    PlayHitSFX();
                }
            }
        }

        /// <summary>
        /// Each successful attack starts a new coroutine, and the effect and flag stay on for
        /// _vfxPlayTime seconds.
        /// </summary>
        private IEnumerator PlayingVfx()
        {
            PlayVfx();
            _animation.PlaySecondAttack(true);
            yield return new WaitForSeconds(_vfxPlayTime);
            StopVfx();
            _animation.PlaySecondAttack(false);
        }

        private void PlayVfx()
        {
            _vfx.gameObject.SetActive(true);
            _vfx.Play();
        }

        private void StopVfx()
        {
            _vfx.gameObject.SetActive(false);
            _vfx.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }
}
