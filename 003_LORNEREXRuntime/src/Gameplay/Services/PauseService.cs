using System;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// Pauses the level by stopping Time.timeScale and restores the scale that was set before
    /// (the game speed) on continue. CanInteract blocks damage and input during end-of-wave delays.
    /// </summary>
    public class PauseService
    {
        /// <summary>
        /// Raised with true on pause and false on continue, only when the state changes.
        /// </summary>
        public event Action<bool> SwitchPause;

        public bool IsPaused { get; private set; }

        public bool CanInteract { get; set; } = true;

        private float _timeScaleBeforePause = 1f;

        public void PauseGame()
        {
            if (IsPaused)
                return;

            _timeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0f;
            IsPaused = true;
            SwitchPause?.Invoke(true);
        }

        public void ContinueGame()
        {
            if (IsPaused == false)
                return;

            Time.timeScale = _timeScaleBeforePause;
            IsPaused = false;
            SwitchPause?.Invoke(false);
        }

        public void SwitchPauseGame()
        {
            if (IsPaused)
                ContinueGame();
            else
                PauseGame();
        }
    }
}
