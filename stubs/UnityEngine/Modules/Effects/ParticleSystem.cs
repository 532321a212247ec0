// Stand-in for Unity (ParticleSystem module): a particle system that keeps its play state, time and main settings; it draws nothing. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

    /// <summary>
    /// Plays in scaled game time (Time.time times simulationSpeed). A looping system plays until stopped; a non-looping one
    /// stops by itself after duration + startLifetime. No particles are made (particleCount stays 0).
    /// </summary>
    public class ParticleSystem : Component
    {
        enum State { Stopped, Playing, Paused }

        State _state;
        float _baseTime;      // system time at _baseClock
        float _baseClock;     // Time.time when the current run (or speed) began
        internal float Duration = 5f, SimulationSpeed = 1f, StartDelay;
        internal bool Loop = true, PlayOnAwake = true;
        internal MinMaxCurve StartLifetime = 5f, StartSpeed = 5f, StartSize = 1f, StartRotation = 0f, GravityModifier = 0f;
        internal int MaxParticles = 1000;
        internal ParticleSystemSimulationSpace SimulationSpace;
        internal ParticleSystemScalingMode ScalingMode = ParticleSystemScalingMode.Local;
        internal Color StartColor = Color.white;

        public MainModule main => new MainModule(this);

        public bool isPlaying { get { Advance(); return _state == State.Playing; } }
        public bool isEmitting => isPlaying;
        public bool isPaused { get { Advance(); return _state == State.Paused; } }
        public bool isStopped { get { Advance(); return _state == State.Stopped; } }
        /// <summary>
        /// Always 0 because no particles exist here; in Unity it counts the live particles.
        /// </summary>
        public int particleCount => 0;
        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }

        /// <summary>Playback position in seconds within the current loop.</summary>
        public float time
        {
            get { Advance(); return _state == State.Stopped ? _baseTime : Current(); }
            set { _baseTime = Math.Max(0f, value); _baseClock = Time.time; }
        }
        public float totalTime => time;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) ps.PlayOne();
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            // stopBehavior is ignored: each system stops and rewinds to 0 at once, whereas Unity
            // with StopEmitting lets live particles finish first.
            foreach (var ps in Systems(withChildren)) { ps._state = State.Stopped; ps._baseTime = 0f; }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
                if (ps.isPlaying) { ps._baseTime = ps.Current(); ps._state = State.Paused; }
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        /// <summary>
        /// Emits nothing, unlike Unity, which spawns count particles at once.
        /// </summary>
        public void Emit(int count) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var ps in Systems(withChildren)) { ps._baseTime = restart ? t : ps.time + t; ps._baseClock = Time.time; ps._state = State.Paused; }
        }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) if (!ps.isStopped) return true;
            return false;
        }

        void PlayOne()
        {
            Advance();
            if (_state == State.Playing) return;
            if (_state == State.Stopped) _baseTime = 0f;
            _baseClock = Time.time;
            _state = State.Playing;
        }

        float Current() => _state == State.Playing ? _baseTime + (Time.time - _baseClock) * SimulationSpeed : _baseTime;

        void Advance()
        {
            if (_state != State.Playing || Loop) return;
            // With no particles to wait for, the end of the last particle's life is taken as delay
            // + duration + the largest start lifetime; e.g. 0 + 5 + 5 stops the system at 10 s.
            if (Current() >= StartDelay + Duration + StartLifetime.constantMax) { _state = State.Stopped; _baseTime = 0f; }
        }

        internal void SetSpeed(float speed)
        {
            if (_state == State.Playing) { _baseTime = Current(); _baseClock = Time.time; }
            SimulationSpeed = speed;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        /// <summary>A handle on the system's main settings: writing through a copy changes the system (as in Unity).</summary>
        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get => _ps.Duration; set => _ps.Duration = Math.Max(0.05f, value); }
            public bool loop { get => _ps.Loop; set => _ps.Loop = value; }
            public bool playOnAwake { get => _ps.PlayOnAwake; set => _ps.PlayOnAwake = value; }
            /// <summary>
            /// Only the constant (constantMax) is stored, so a two-constant or curve delay reads
            /// back as one constant, unlike Unity.
            /// </summary>
            public MinMaxCurve startDelay { get => _ps.StartDelay; set => _ps.StartDelay = value.constant; }
            public MinMaxCurve startLifetime { get => _ps.StartLifetime; set => _ps.StartLifetime = value; }
            /// <summary>
            /// Setting a multiplier replaces the whole curve with a constant, where Unity scales
            /// the existing curve and keeps its mode.
            /// </summary>
            public float startLifetimeMultiplier { get => _ps.StartLifetime.constant; set => _ps.StartLifetime = value; }
            public MinMaxCurve startSpeed { get => _ps.StartSpeed; set => _ps.StartSpeed = value; }
            public float startSpeedMultiplier { get => _ps.StartSpeed.constant; set => _ps.StartSpeed = value; }
            public MinMaxCurve startSize { get => _ps.StartSize; set => _ps.StartSize = value; }
            public float startSizeMultiplier { get => _ps.StartSize.constant; set => _ps.StartSize = value; }
            public MinMaxCurve startRotation { get => _ps.StartRotation; set => _ps.StartRotation = value; }
            public MinMaxCurve gravityModifier { get => _ps.GravityModifier; set => _ps.GravityModifier = value; }
            /// <summary>
            /// Only the single color is kept; Unity keeps gradients and two-color modes.
            /// </summary>
            public MinMaxGradient startColor { get => _ps.StartColor; set => _ps.StartColor = value.color; }
            public float simulationSpeed { get => _ps.SimulationSpeed; set => _ps.SetSpeed(value); }
            public ParticleSystemSimulationSpace simulationSpace { get => _ps.SimulationSpace; set => _ps.SimulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => _ps.ScalingMode; set => _ps.ScalingMode = value; }
            public int maxParticles { get => _ps.MaxParticles; set => _ps.MaxParticles = value; }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curve = null; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curve = null; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { mode = ParticleSystemCurveMode.Curve; constantMin = constantMax = multiplier; this.curve = curve; curveMultiplier = multiplier; }
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return constantMin + (constantMax - constantMin) * lerpFactor;
                    case ParticleSystemCurveMode.Curve: return curve != null ? curve.Evaluate(time) * curveMultiplier : curveMultiplier;
                    default: return constantMax;
                }
            }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; colorMin = colorMax = color; }
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
