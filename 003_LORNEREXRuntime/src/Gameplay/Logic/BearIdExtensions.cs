/*
 * Reads the BearID values once in the static constructor and caches two lists: every value, and
 * every value except None. It also keeps both counts. NextBear and PreviousBear step cyclically
 * through bears using the non-None count. They treat bears as numbered 1 to NonNoneBearsCount and
 * skip over value 0.
 */
using System;
using System.Collections.Generic;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public static class BearIdExtensions
    {
        public static IReadOnlyList<BearID> AllBears { get; } = null;
        public static IReadOnlyList<BearID> AllValues { get; } = null;
        public static int BearsCount = 0;
        public static int NonNoneBearsCount = 0;

        static BearIdExtensions()
        {
            var allBears = new List<BearID>();
            var allValues = new List<BearID>();
            foreach (BearID bearID in Enum.GetValues(typeof(BearID)))
            {
                allValues.Add(bearID);
                BearsCount++;
                if (bearID != BearID.None)
                {
                    NonNoneBearsCount++;
                    allBears.Add(bearID);
                }
            }

            AllBears = allBears;
            AllValues = allValues;
        }

        public static BearID PreviousBear(this BearID bear)
        {
            int currentID = (int) bear - 1;
            // Adding NonNoneBearsCount keeps the dividend non-negative, because C# % keeps the
            // dividend's sign. With 3 bears, bear 1 gives currentID 0 and (3+0-1)%3 = 2, so the
            // result is bear 3.
            int newID = (NonNoneBearsCount + currentID - 1) % NonNoneBearsCount;
            return (BearID) (newID + 1);
        }

        public static BearID NextBear(this BearID bear)
        {
            int currentID = (int) bear - 1;
            // With 3 bears, bear 3 gives currentID 2 and (2+1)%3 = 0, which wraps around to bear
            // 1.
            int newID = (currentID + 1) % NonNoneBearsCount;
            return (BearID) (newID + 1);
        }
    }
}
