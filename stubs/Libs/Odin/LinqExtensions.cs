// Stand-in for Sirenix.Utilities: LinqExtensions.IsNullOrEmpty for lists. Not the real library.
// ToHashSet is deliberately absent: the game calls System.Linq's, and a second one would be ambiguous.
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        /// <summary>True when the list is null or has no elements.</summary>
        public static bool IsNullOrEmpty<T>(this IList<T> list)
        {
            return list == null || list.Count == 0;
        }
    }
}
