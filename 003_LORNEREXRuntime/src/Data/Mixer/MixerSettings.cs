/*
 * Asset pointing to the audio mixer, plus names for its master, music, SFX and voice volume
 * settings, each with a default that an asset can override.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace LORNEREX.Runtime.Data.Mixer
{
    [CreateAssetMenu(menuName = "Dev/StaticData/Sounds/Create Mixer Settings", fileName = "MixerSettings", order = 0)]
    public class MixerSettings : ScriptableObject
    {
        public AudioMixer AudioMixer;
        public string MainVolumeName = "MasterVolume";
        public string MusicVolumeName = "MusicVolume";
        public string SFXVolumeName = "SFXVolume";
        public string VoiceVolumeName = "VoiceVolume";
    }
}
