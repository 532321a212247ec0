/*
 * Counts seconds of fixed-timestep play for a wave, ticked by Zenject's fixed update, and stops
 * counting while the pause service reports a pause.
 */
using System;
using LORNEREX.Runtime.Gameplay.Services;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public sealed class WaveTimer : IFixedTickable, IDisposable
    {
        public float Seconds { get; private set; }

        private readonly PauseService _pauseService;
        private bool _isEnabled;

        public WaveTimer(PauseService pauseService)
        {
            _pauseService = pauseService;
        }

        public void Start()
        {
            _isEnabled = true;
            _pauseService.SwitchPause += OnPauseSwitched;
        }

        public void Stop()
        {
            _isEnabled = false;
            _pauseService.SwitchPause -= OnPauseSwitched;
        }

        public void Restart()
        {
            // Stop runs before Start and unsubscribes first, so the pause handler is never
            // attached twice.
            Reset();
            Stop();
            Start();
        }

        public void Reset()
        {
            Seconds = 0;
        }

        public void FixedTick()
        {
            if (!_isEnabled)
                return;

            // Adds the fixed step, so the total follows fixed updates rather than wall-clock time.
            Seconds += Time.fixedDeltaTime;
        }

        private void OnPauseSwitched(bool isPaused)
        {
            // Only received between Start and Stop, so pause events after Stop do not restart
            // counting.
            _isEnabled = !isPaused;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
