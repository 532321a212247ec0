// Stand-in for ModestTree (shipped with Zenject): the one LINQ helper the game calls. Not the real library.
using System.Collections.Generic;
using System.Linq;

namespace ModestTree
{
    public static class LinqExtensions
    {
        /// <summary>True when the sequence has no element.</summary>
        public static bool IsEmpty<T>(this IEnumerable<T> enumerable) => !enumerable.Any();
    }
}
