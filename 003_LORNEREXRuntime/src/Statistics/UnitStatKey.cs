/*
 * Serializable key that pairs a unit id with a UnitStats value; its hash combines both fields.
 */
using System;

namespace LORNEREX.Runtime.Statistics
{
    [Serializable]
    public sealed class UnitStatKey
    {
        public readonly string Id;
        public readonly UnitStats Stat;

        public UnitStatKey(string id, UnitStats stat)
        {
            Id = id;
            Stat = stat;
        }

        /// <summary>
        /// Leaves Id null and Stat at its default enum value.
        /// </summary>
        public UnitStatKey()
        {
        }

        public override int GetHashCode() => HashCode.Combine(Id, Stat);
    }
}
