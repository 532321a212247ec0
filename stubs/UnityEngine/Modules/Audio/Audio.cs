// Stand-in for Unity (Audio module): AudioSource, AudioClip, AudioListener keeping their state (nothing is heard), and UnityEngine.Audio's mixer. Not the real engine.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    /// <summary>A blank clip. Its length is samples / frequency: 0 for a blank placeholder, or what AudioClip.Create was given.</summary>
    public class AudioClip : Object
    {
        public AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public bool preloadAudioData => true;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = Math.Max(0, lengthSamples), channels = Math.Max(1, channels), frequency = Math.Max(1, frequency) };
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>
    /// Keeps clip, volume, pitch, loop... and a play position that runs in unscaled time times |pitch| while playing.
    /// A non-looping source stops by itself once its position passes the clip's length (not within the frame Play was called).
    /// The last PlayOneShot clips are kept in the stand-in list OneShots.
    /// </summary>
    public class AudioSource : Behaviour
    {
        bool _playing, _paused;
        float _basePos, _baseClock;
        float _pitch = 1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get => _pitch; set { Rebase(); _pitch = value; } }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool spatialize { get; set; }
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool ignoreListenerPause { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>Stand-in: the clips passed to PlayOneShot, oldest first.</summary>
        public List<AudioClip> OneShots { get; } = new List<AudioClip>();

        public bool isPlaying { get { Advance(); return _playing && !_paused; } }

        public float time
        {
            get { Advance(); return Position(); }
            set { _basePos = Math.Max(0f, value); _baseClock = Time.unscaledTime; }
        }

        public int timeSamples
        {
            get => clip != null ? (int)(time * clip.frequency) : 0;
            set => time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f;
        }

        public void Play() { if (clip == null) return; _basePos = 0f; _baseClock = Time.unscaledTime; _playing = true; _paused = false; _playFrame = EngineLoop.FrameCount; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) OneShots.Add(clip); }
        public void Stop() { _playing = false; _paused = false; _basePos = 0f; }
        public void Pause() { if (_playing && !_paused) { _basePos = Position(); _paused = true; } }
        public void UnPause() { if (_playing && _paused) { _paused = false; _baseClock = Time.unscaledTime; } }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

        int _playFrame;

        float Position()
        {
            if (!_playing || _paused) return _basePos;
            float pos = _basePos + (Time.unscaledTime - _baseClock) * Math.Abs(_pitch);
            float len = clip != null ? clip.length : 0f;
            if (loop && len > 0f) pos %= len;
            return pos;
        }

        void Rebase() { if (_playing && !_paused) { _basePos = Position(); _baseClock = Time.unscaledTime; } }

        void Advance()
        {
            if (!_playing || _paused || loop) return;
            if (EngineLoop.FrameCount == _playFrame) return;
            float len = clip != null ? clip.length : 0f;
            if (_basePos + (Time.unscaledTime - _baseClock) * Math.Abs(_pitch) >= len) { _playing = false; _basePos = 0f; }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { }
        public AudioMixer audioMixer { get; internal set; }
        /// <summary>Stand-in: the group's path in its mixer, e.g. "Master/SFX".</summary>
        public string Path { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        public void TransitionTo(float timeToReach) { }
    }

    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    /// <summary>
    /// A mixer that stores exposed float parameters and holds named groups. Data may set the serialized fields:
    /// `exposedParameters` (names SetFloat/GetFloat accept; empty = every name is accepted) and `groups` (paths such as
    /// "Master/Music"; "Master" is always there). GetFloat of an accepted name never set yields 0 (dB).
    /// </summary>
    public class AudioMixer : Object
    {
        [SerializeField] private string[] exposedParameters = Array.Empty<string>();
        [SerializeField] private string[] groups = Array.Empty<string>();
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> _groups = new Dictionary<string, AudioMixerGroup>();

        public AudioMixer() { }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }

        bool Accepts(string name) =>
            !string.IsNullOrEmpty(name) && (exposedParameters == null || exposedParameters.Length == 0 || Array.IndexOf(exposedParameters, name) >= 0);

        public bool SetFloat(string name, float value)
        {
            if (!Accepts(name)) return false;
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (!Accepts(name)) return false;
            _values.TryGetValue(name, out value);
            return true;
        }

        public bool ClearFloat(string name) => Accepts(name) && (_values.Remove(name) || true);

        /// <summary>Groups whose path or name contains subPath (case-insensitive); "" or null gives every group.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = new List<AudioMixerGroup>();
            foreach (var g in AllGroups())
                if (string.IsNullOrEmpty(subPath) || g.Path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0)
                    found.Add(g);
            return found.ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name, audioMixer = this };
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }

        /// <summary>Stand-in: adds (or returns) the group at a path such as "Master/SFX".</summary>
        public AudioMixerGroup AddGroup(string path)
        {
            AllGroups();
            return GroupAt(path);
        }

        List<AudioMixerGroup> AllGroups()
        {
            GroupAt("Master");
            if (groups != null) foreach (var p in groups) if (!string.IsNullOrEmpty(p)) GroupAt(p);
            return new List<AudioMixerGroup>(_groups.Values);
        }

        AudioMixerGroup GroupAt(string path)
        {
            if (!_groups.TryGetValue(path, out var g))
            {
                int slash = path.LastIndexOf('/');
                g = new AudioMixerGroup { name = slash >= 0 ? path.Substring(slash + 1) : path, Path = path, audioMixer = this };
                _groups[path] = g;
            }
            return g;
        }
    }
}
