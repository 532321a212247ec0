/*
 * Serializable record pairing a Unity runtime platform with a context identifier string.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.GameResults
{
    [Serializable]
    public sealed class PlatformContext
    {
        public RuntimePlatform Platform;
        public string ContextId;
    }
}
