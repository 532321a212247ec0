/*
 * Serializable settings for one sound: clip, volume, looping, whether pitch may change, and an
 * optional call-frequency limit defaulting to 0.5.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Music.Providers
{
    [System.Serializable]
    public class AudioClipContainer
    {
        public AudioClip AudioClip;
        public float Volume;
        public bool IsLoop;
        public bool IsHaveLimitCallFrequency;
        public bool IsCanChangePitch = true;
        public float LimitCallFrequency = 0.5f;
    }
}
