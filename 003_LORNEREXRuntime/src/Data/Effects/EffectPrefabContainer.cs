/*
 * Serializable pairing of an effect type with its VFX prefab and a Vector3 scale, editable
 * wherever Unity serializes it.
 */
using LORNEREX.Runtime.Gameplay.Services.Effects;
using System;
using UnityEngine;

namespace LORNEREX.Runtime.Data.Effects
{
    [Serializable]
    public struct EffectPrefabContainer
    {
        public EffectType EffectType;
        public VfxElement Prefab;
        public Vector3 Scale;
    }
}
