/*
 * Spawns a VFX element of a given type, either at a position and rotation or at a transform, with
 * an optional size.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Services.Effects
{
    public interface IEffectsService
    {
        VfxElement SpawnVfX(EffectType effectType, Vector3 at, Quaternion rotation);
        VfxElement SpawnVfX(EffectType effectType, Transform transform);
        public VfxElement SpawnVFX(EffectType effectType, Transform transform, float size);
        VfxElement SpawnVfX(EffectType effectType, Vector3 at, Quaternion rotation, float size);
    }
}
