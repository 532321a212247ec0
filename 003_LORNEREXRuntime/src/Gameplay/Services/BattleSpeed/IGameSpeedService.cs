/*
 * Holds the current game speed and a registry of speed-changeable elements. Speed can be set,
 * stepped up or reverted, and Changed signals each update.
 */
using System;

namespace LORNEREX.Runtime.Gameplay.Services.BattleSpeed
{
    public interface IGameSpeedService
    {
        public SpeedType CurrentSpeed { get; }
        public event Action Changed;
        public void Register(ISpeedChangable element);
        public void UnRegister(ISpeedChangable element);
        public void Cleanup();
        public void SetSpeed(SpeedType speed);
        public void ReturnToPreviousSpeed();
        public void IncreaseSpeed();
    }
}
