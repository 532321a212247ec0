/*
 * Unity-serializable pair: the field target puts the properties' backing fields in the inspector,
 * and Deconstruct lets IconsProvider's foreach unpack key and value.
 */
using System;
using UnityEngine;

namespace BRAMENEX.IconsService
{
    [Serializable]
    public sealed class SerializableKeyValuePair<TKey, TValue>
    {
        [field: SerializeField] public TKey   Key   {get; private set;}
        [field: SerializeField] public TValue Value {get; private set;}

        public void Deconstruct(out TKey key, out TValue value)
        {
            key   = Key;
            value = Value;
        }
    }
}
