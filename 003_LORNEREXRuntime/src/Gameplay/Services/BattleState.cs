using System;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// The level's phase: placement (units are bought, moved and programmed) or defence (a wave
    /// is running). Events fire only on a real change of phase.
    /// </summary>
    public class BattleState
    {
        /// <summary>
        /// Raised after IsDefence has changed, in either direction.
        /// </summary>
        public event Action StateChanged;

        /// <summary>
        /// Raised when defence begins, before StateChanged.
        /// </summary>
        public event Action OnWaveStarted;

        /// <summary>
        /// Raised when defence ends, after StateChanged.
        /// </summary>
        public event Action OnWaveStopped;

        public bool IsDefence { get; private set; }

        public void StartBattle()
        {
            if (IsDefence)
                return;

            IsDefence = true;
            OnWaveStarted?.Invoke();
            StateChanged?.Invoke();
        }

        public void StopBattle()
        {
            if (IsDefence == false)
                return;

            IsDefence = false;
            StateChanged?.Invoke();
            OnWaveStopped?.Invoke();
        }
    }
}
