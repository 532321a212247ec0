/*
 * Optional value stored as a flag plus a value field so Unity can serialize it; Value throws
 * unless the flag is set.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.Extensions
{
    /// <summary>
    /// An optional value that Unity can serialize.
    /// </summary>
    [Serializable]
    public class NullableValue<T>
    {
        [SerializeField]
        private bool _hasValue;
        [SerializeField]
        private T _value;

        public bool HasValue => _hasValue;

        public T Value => _hasValue ? _value : throw new InvalidOperationException("NullableValue has no value");

        public T GetValueOrDefault(T defaultValue) => _hasValue ? _value : defaultValue;
    }
}
