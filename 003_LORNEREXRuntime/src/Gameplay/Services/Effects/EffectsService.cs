using System.Collections.Generic;
using LORNEREX.Runtime.Data.Effects;
using CR.PoolService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Services.Effects
{
    /// <summary>
    /// One pool per effect type listed in the prefabs container, each keeping up to maxPoolSize
    /// free instances. A type missing from the container is spawned from the default pool.
    /// </summary>
    public class EffectsService : IEffectsService
    {
        private readonly Dictionary<EffectType, IGameObjectPool<VfxElement>> _pools =
            new Dictionary<EffectType, IGameObjectPool<VfxElement>>();

        private readonly Dictionary<EffectType, Vector3> _scales = new Dictionary<EffectType, Vector3>();
        private readonly IGameObjectPool<VfxElement> _defaultPool;

        public EffectsService(EffectPrefabsContainer prefabsContainer, int maxPoolSize, IGameObjectPool<VfxElement> defaultPool)
        {
            _defaultPool = defaultPool;

            foreach (EffectPrefabContainer container in prefabsContainer.Containers)
            {
                _pools[container.EffectType] =
                    new GameObjectPool<VfxElement>(container.Prefab, $"Vfx.{container.EffectType}", true, maxPoolSize);
                _scales[container.EffectType] = container.Scale;
            }
        }

        public VfxElement SpawnVfX(EffectType effectType, Vector3 at, Quaternion rotation) =>
            SpawnVfX(effectType, at, rotation, 1f);

        public VfxElement SpawnVfX(EffectType effectType, Transform transform) =>
            SpawnVfX(effectType, transform.position, transform.rotation, 1f);

        public VfxElement SpawnVFX(EffectType effectType, Transform transform, float size) =>
            SpawnVfX(effectType, transform.position, transform.rotation, size);

        /// <summary>
        /// The container's scale for the type is multiplied by size.
        /// </summary>
        public VfxElement SpawnVfX(EffectType effectType, Vector3 at, Quaternion rotation, float size)
        {
            if (_pools.TryGetValue(effectType, out IGameObjectPool<VfxElement> pool) == false)
                return _defaultPool.Get(at, rotation);

            VfxElement element = pool.Get(at, rotation);
            element.transform.localScale = _scales[effectType] * size;
            return element;
        }
    }
}
