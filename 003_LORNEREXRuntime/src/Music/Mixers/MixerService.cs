/*
 * Holds four linear volume channels (master, music, SFX, voice) and writes each to its exposed
 * AudioMixer parameter in decibels. Each change also saves the whole record through IDataService
 * and raises that channel's event. Initialize, run by Zenject, loads the saved record and
 * reapplies every channel. Because each setter saves straight away, Initialize writes the record
 * four times.
 */
using System;
using LORNEREX.Runtime.Data.Mixer;
using CR.DataService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Music.Mixers
{
    public class MixerService : IInitializable, IMixerService
    {
        /// <summary>
        /// nameof gives the literal "MixerSettings", so renaming the type changes the save key and
        /// earlier saved data is no longer looked up.
        /// </summary>
        private const string SaveKey = nameof(MixerSettings);
        /// <summary>
        /// The lower clamp keeps Log10 away from zero: 0.0001 maps to 20 × -4 = -80 dB.
        /// </summary>
        private const float MinInputVolumeValue = 0.0001f;
        private const float MaxInputVolumeValue = 1f;
        private const int LogarithmicCoefficient = 20;

        private readonly LORNEREX.Runtime.Data.Mixer.MixerSettings _mixerSettings;
        
        private readonly IDataService _dataService;
        
        private MixerSettingsSaveData _saveData;
        
        public event Action OnMainVolumeChanged;
        public event Action OnMusicVolumeChanged;
        public event Action OnSFXVolumeChanged;
        public event Action OnVoiceVolumeChanged;

        public float MasterVolume { get; private set; }
        public float MusicVolume { get; private set; }
        public float SFXVolume { get; private set; }
        public float VoiceVolume { get; private set; }

        public MixerService(MixerSettings mixerSettings, IDataService dataService)
        {
            _dataService = dataService;
            _mixerSettings = mixerSettings;
            // Gives the setters a record to write into before Initialize replaces it with loaded
            // data.
            _saveData = new MixerSettingsSaveData();
        }

        public void Initialize()
        {
            Load();

            SetMasterVolume(_saveData.MasterVolume);
            SetMusicVolume(_saveData.MusicVolume);
            SetSFXVolume(_saveData.SFXVolume);
            SetVoiceVolume(_saveData.VoiceVolume);
        }

        /// <summary>
        /// The property and the saved value keep the raw input; only the value sent to the mixer is
        /// clamped, so 1.5 is stored as 1.5 but applied as 0 dB.
        /// </summary>
        public void SetMasterVolume(float volume = 1)
        {
            MasterVolume = volume;
            SetVolume(_mixerSettings.MainVolumeName, volume);
            
            _saveData.MasterVolume = volume;
            Save();
            
            OnMainVolumeChanged?.Invoke();
        }

        public void SetMusicVolume(float volume = 1)
        {
            MusicVolume = volume;
            SetVolume(_mixerSettings.MusicVolumeName, volume);
            
            _saveData.MusicVolume = volume;
            Save();
            
            OnMusicVolumeChanged?.Invoke();
        }

        public void SetSFXVolume(float volume = 1)
        {
            SFXVolume = volume;
            SetVolume(_mixerSettings.SFXVolumeName, volume);
            
            _saveData.SFXVolume = volume;
            Save();
            
            OnSFXVolumeChanged?.Invoke();
        }

        public void SetVoiceVolume(float volume = 1)
        {
            VoiceVolume = volume;
            SetVolume(_mixerSettings.VoiceVolumeName, volume);
            
            _saveData.VoiceVolume = volume;
            Save();
            
            OnVoiceVolumeChanged?.Invoke();
        }

        private void SetVolume(string volumeName, float volume)
        {
            // Example: 0.5 gives 20 × log10(0.5) ≈ -6.02 dB, 1 gives 0 dB, and 0 is raised to
            // 0.0001 and gives -80 dB.
            _mixerSettings.AudioMixer.SetFloat(volumeName, LinearToLog(Mathf.Clamp(volume, MinInputVolumeValue, MaxInputVolumeValue)));
        }

        private float LinearToLog(float volume)
        {
            return Mathf.Log10(volume) * LogarithmicCoefficient;
        }

        private void Save()
        {
            _dataService.Save(SaveKey, _saveData);
        }

        private void Load()
        {
            // The last argument is a record with every channel at 1, passed as the fallback value;
            // the returned success flag is ignored.
            _dataService.TryGet(SaveKey, out _saveData, new MixerSettingsSaveData()
            {
                MasterVolume = MaxInputVolumeValue,
                MusicVolume = MaxInputVolumeValue,
                SFXVolume = MaxInputVolumeValue,
                VoiceVolume = MaxInputVolumeValue
            });
        }
    }

    [Serializable]
    public class MixerSettingsSaveData
    {
        public float MasterVolume;
        public float MusicVolume;
        public float SFXVolume;
        public float VoiceVolume;
    }
}
