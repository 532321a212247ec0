/*
 * Adds per-frame lifetime to every registered player unit's wave statistics, but only while the
 * battle is in defence and not paused. It uses scaled Time.deltaTime, so game speed changes the
 * total: at timeScale 2 one real second adds about 2.
 */
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Statistics
{
    public sealed class UnitStatisticsTracker : ITickable
    {
        private readonly IBattle _battle;
        private readonly ICharacterFactory _characterFactory;
        private readonly IWaveStatistics _statistics;

        public UnitStatisticsTracker(IBattle battle, ICharacterFactory characterFactory, IWaveStatistics statistics)
        {
            _battle = battle;
            _characterFactory = characterFactory;
            _statistics = statistics;
        }

        public void Tick()
        {
            // Nothing is counted outside the defence phase.
            if (_battle.IsDefence == false)
            {
                return;
            }

            if (_battle.IsPause)
            {
                return;
            }

            foreach (var playerUnit in _characterFactory.Registry.AllPlayerUnit)
            {
                _statistics.Add(playerUnit, UnitStats.Lifetime, Time.deltaTime);
            }
        }
    }
}
