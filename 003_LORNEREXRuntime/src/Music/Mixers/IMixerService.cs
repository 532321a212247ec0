/*
 * Holds master, music, SFX and voice volumes, with setters that default to 1 when called without
 * an argument.
 */
using System;

namespace LORNEREX.Runtime.Music.Mixers
{
    public interface IMixerService 
    {
        float MasterVolume { get; }
        float MusicVolume { get; }
        float SFXVolume { get; }
        float VoiceVolume { get; }
        event Action OnMainVolumeChanged;
        event Action OnMusicVolumeChanged;
        /// <summary>
        /// Voice volume has no change event, unlike the other three volumes.
        /// </summary>
        event Action OnSFXVolumeChanged;
        
        void SetMasterVolume(float volume = 1);
        void SetMusicVolume(float volume = 1);
        void SetSFXVolume(float volume = 1);
        void SetVoiceVolume(float volume = 1);
    }
}
