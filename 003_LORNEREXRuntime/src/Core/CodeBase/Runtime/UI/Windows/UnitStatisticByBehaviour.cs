/*
 * A behaviour's accumulated stats for one player unit type, which the results window builds up
 * across waves.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Statistics;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows
{
    public class UnitStatisticByBehaviour
    {
        public PlayerUnitType Type;
        public string BehaviourName;
        public Dictionary<UnitStats, float> Stats;
        /// <summary>
        /// Combines type and behaviour name with a dot, for example type X and behaviour "Patrol"
        /// give "X.Patrol".
        /// </summary>
        public string UniqueName => $"{Type}.{BehaviourName}";
    }
}
