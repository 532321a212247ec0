using CR.PoolService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Services.Effects
{
    /// <summary>
    /// Pooled particle effect. A one-shot effect goes back to its pool by itself once its
    /// particles have died; a looping one stays until Stop.
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    public class VfxElement : MonoBehaviour, IPoolElement<VfxElement>
    {
        [SerializeField] private ParticleSystem _particleSystem;

        private IGameObjectPool<VfxElement> _pool;
        private bool _isPlaying;

        public void SetPool(IGameObjectPool<VfxElement> pool) => _pool = pool;

        public void Play()
        {
            _isPlaying = true;
            _particleSystem.Play(true);
        }

        public virtual void Stop()
        {
            _isPlaying = false;
            _particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            ReturnToPool();
        }

        protected virtual void Awake()
        {
            if (_particleSystem == null)
                _particleSystem = GetComponentInChildren<ParticleSystem>(true);
        }

        /// <summary>
        /// As in Unity, a play-on-awake system starts when the element is taken from the pool, so
        /// callers that only spawn the effect still see it play.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (_particleSystem.main.playOnAwake)
                Play();
        }

        /// <summary>
        /// A released element starts from the beginning next time it is played.
        /// </summary>
        protected virtual void OnDisable()
        {
            _isPlaying = false;
            _particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        protected virtual void Update()
        {
            if (_isPlaying && _particleSystem.IsAlive(true) == false)
                Stop();
        }

        /// <summary>
        /// A stopped element is inactive, so stopping it again does not release it twice.
        /// </summary>
        private void ReturnToPool()
        {
            if (gameObject.activeSelf == false)
                return;

            if (_pool != null)
                _pool.Release(this);
            else
                gameObject.SetActive(false);
        }
    }
}
