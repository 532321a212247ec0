/*
 * Controls game speed. It maps each SpeedType to a multiplier from settings, sets Unity's
 * Time.timeScale and pushes the same value to every registered ISpeedChangable. Registered objects
 * get the current speed as soon as they register, and each later change through SetSpeed. SetSpeed
 * records the speed it replaces, so ReturnToPreviousSpeed can go back one step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Data.GameSpeed;
using BRAMENEX.LogService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Services.BattleSpeed
{
    public class GameSpeedService : IGameSpeedService
    {
        public SpeedType CurrentSpeed { get; private set; }
        public event Action Changed;

        private readonly HashSet<ISpeedChangable> _speedChangables;
        private readonly Dictionary<SpeedType, float> _speeds;

        private SpeedType _previousSpeed;

        public GameSpeedService(GameSpeedSettings settings)
        {
            // ToDictionary throws if the settings hold the same SpeedType twice.
            _speeds = settings.Speeds.ToDictionary(x => x.Key, x => x.Value);
            _speedChangables = new HashSet<ISpeedChangable>(5);
        }

        public void Register(ISpeedChangable element)
        {
            if (element == null)
            {
                LogService.Log<GameSpeedService>("Can not register null element", LogLevel.Warn);
                return;
            }

            if (!_speedChangables.Contains(element))
            {
                _speedChangables.Add(element);
                // Applies the current speed at once, so late joiners are not left at their own
                // default.
                element.SetSpeed(GetSpeedValue(CurrentSpeed));
            }
            else
            {
                LogService.Log<GameSpeedService>($"Can not add another element type of {element.GetType()}, because it's already in collection", LogLevel.Warn);
            }
        }

        public void UnRegister(ISpeedChangable element)
        {
            if (element == null)
            {
                LogService.Log<GameSpeedService>("Can not unregister null element", LogLevel.Warn);
                return;
            }

            if (_speedChangables.Contains(element))
            {
                _speedChangables.Remove(element);
            }
            else
            {
                LogService.Log<GameSpeedService>(
                    $"Can not unregister element type of {element.GetType()}, because it's not in collection", LogLevel.Warn);
            }
        }

        /// <summary>
        /// SetSpeed stores the current speed as the previous one, so two calls in a row toggle:
        /// after Normal to Double, one call gives Normal and the next gives Double again.
        /// </summary>
        public void ReturnToPreviousSpeed() => SetSpeed(_previousSpeed);

        public void IncreaseSpeed()
        {
            // Cycles Normal, Double, Quadruple, then back to Normal; any other SpeedType leaves
            // the speed unchanged.
            switch (CurrentSpeed)
            {
                case SpeedType.Normal:
                    SetSpeed(SpeedType.Double);
                    break;
                case SpeedType.Double:
                    SetSpeed(SpeedType.Quadruple);
                    break;
                case SpeedType.Quadruple:
                    SetSpeed(SpeedType.Normal);
                    break;
            }
        }

        /// <summary>
        /// Drops all registrations but leaves CurrentSpeed and Time.timeScale as they are.
        /// </summary>
        public void Cleanup() => _speedChangables.Clear();

        public void SetSpeed(SpeedType speed)
        {
            _previousSpeed = CurrentSpeed;

            CurrentSpeed = speed;
            float speedValue = GetSpeedValue(speed);
            foreach (ISpeedChangable s in _speedChangables)
            {
                s?.SetSpeed(speedValue);
            }
            // The global time scale changes too, which also affects objects that never registered.
            Time.timeScale = speedValue;
            Changed?.Invoke();
        }

        /// <summary>
        /// Any speed missing from settings runs at 1, normal time.
        /// </summary>
        private float GetSpeedValue(SpeedType speedType) => _speeds.ContainsKey(speedType) ? _speeds[speedType] : 1f;
    }
}
