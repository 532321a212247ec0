// Stand-in for Unity (Video module): VideoPlayer and VideoClip keeping state; playback time runs, nothing is decoded or shown. Not the real engine.
using System;
using Newtonsoft.Json;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }
    public enum VideoAspectRatio { NoScaling = 0, FitVertically = 1, FitHorizontally = 2, FitInside = 3, FitOutside = 4, Stretch = 5 }

    /// <summary>A blank clip. Its length in seconds is data's "length" (0 by default).</summary>
    public class VideoClip : Object
    {
        [SerializeField, JsonProperty("length")] private double _length;
        [SerializeField, JsonProperty("width")] private uint _width = 1920;
        [SerializeField, JsonProperty("height")] private uint _height = 1080;
        [SerializeField, JsonProperty("frameRate")] private double _frameRate = 30;
        public VideoClip() { }
        /// <summary>Stand-in: a blank clip of the given length in seconds.</summary>
        public VideoClip(double lengthSeconds) { _length = Math.Max(0, lengthSeconds); }
        public double length => _length;
        public double frameRate => _frameRate;
        public uint width => _width;
        public uint height => _height;
        public ulong frameCount => (ulong)(_length * _frameRate);
        public string originalPath => name;
    }

    /// <summary>
    /// Play starts a clock that runs in unscaled time (times playbackSpeed) from the player loop's Updated hook.
    /// When it passes the clip's length, loopPointReached is raised; a looping player starts over, another stops.
    /// Playing with no clip (or no url) raises errorReceived on the next frame.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;
        public event EventHandler seekCompleted;
        public event TimeEventHandler clockResyncOccurred;

        AudioSource[] _targets = new AudioSource[1];
        bool _playing, _paused, _prepared, _startedRaised;

        public bool playOnAwake { get; set; } = true;
        public VideoSource source { get; set; }
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public bool isLooping { get; set; }
        public bool skipOnDrop { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public float playbackSpeed { get; set; } = 1f;
        public bool sendFrameReadyEvents { get; set; }
        /// <summary>
        /// Setting time jumps at once, and seekCompleted is never raised in this stub; Unity raises
        /// it once a seek finishes.
        /// </summary>
        public double time { get; set; }
        public long frame => (long)(time * frameRate);
        public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0;
        public double frameRate => clip != null ? clip.frameRate : 0;
        public ulong frameCount => clip != null ? clip.frameCount : 0;
        /// <summary>
        /// Gives targetTexture in this stub, so it is null unless one is set; Unity returns the
        /// texture the player renders frames into.
        /// </summary>
        public Texture texture => targetTexture;
        public bool isPlaying => _playing && !_paused;
        public bool isPaused => _paused;
        public bool isPrepared => _prepared;
        public bool canSetTime => true;
        /// <summary>
        /// Fixed at 1 here; Unity reports the number of audio tracks in the current source.
        /// </summary>
        public ushort audioTrackCount => 1;

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            if (trackIndex >= _targets.Length) Array.Resize(ref _targets, trackIndex + 1);
            _targets[trackIndex] = source;
        }
        public AudioSource GetTargetAudioSource(ushort trackIndex) => trackIndex < _targets.Length ? _targets[trackIndex] : null;
        /// <summary>
        /// Both calls do nothing here; in Unity they turn a track on or off and set its volume in
        /// Direct mode.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }

        public void Prepare() { Hook(); }
        public void Play()
        {
            if (_playing && !_paused) return;
            _playing = true;
            _paused = false;
            Hook();
        }
        public void Pause() { if (_playing) _paused = true; }
        public void Stop() { _playing = false; _paused = false; _prepared = false; _startedRaised = false; time = 0; }
        public void StepForward() { time += frameRate > 0 ? 1.0 / frameRate : 0; }

        void Hook()
        {
            EngineLoop.Updated -= Tick;
            EngineLoop.Updated += Tick;
        }

        void Tick()
        {
            if (this == null) { EngineLoop.Updated -= Tick; return; }
            bool hasSource = source == VideoSource.VideoClip ? clip != null : !string.IsNullOrEmpty(url);
            if (!hasSource)
            {
                EngineLoop.Updated -= Tick;
                if (_playing) { _playing = false; errorReceived?.Invoke(this, source == VideoSource.VideoClip ? "No video clip set." : "No url set."); }
                return;
            }
            if (!_prepared) { _prepared = true; prepareCompleted?.Invoke(this); }
            if (!_playing) { EngineLoop.Updated -= Tick; return; }
            if (_paused || !isActiveAndEnabled) return;
            if (!_startedRaised) { _startedRaised = true; started?.Invoke(this); }
            time += Time.unscaledDeltaTime * playbackSpeed;
            if (sendFrameReadyEvents) frameReady?.Invoke(this, frame);
            if (time < length) return;
            if (isLooping) time = length > 0 ? time % length : 0;
            else { _playing = false; time = length; EngineLoop.Updated -= Tick; }
            loopPointReached?.Invoke(this);
        }
    }
}
