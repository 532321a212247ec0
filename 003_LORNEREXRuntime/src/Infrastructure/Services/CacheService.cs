/*
 * Keeps a list of IHaveCache objects and clears them all on request, in the order they were
 * registered. The Cache property returns a copy, so callers cannot change the registry through it.
 */
using System.Collections.Generic;

namespace LORNEREX.Runtime.Infrastructure.Services
{
    public class CacheService : ICacheService
    {
        private readonly List<IHaveCache> _cache = new();
        public IReadOnlyList<IHaveCache> Cache => new List<IHaveCache>(_cache); 

        /// <summary>
        /// Duplicates are not rejected, so an object registered twice is cleared twice. Unregister
        /// removes only one of the copies.
        /// </summary>
        public void Register(IHaveCache cache) { _cache.Add(cache); }

        public void Unregister(IHaveCache cache) { _cache.Remove(cache); }

        /// <summary>
        /// Clearing does not unregister anything, so every registered object is cleared again at
        /// each later CleanUp.
        /// </summary>
        public void CleanUp()
        {
            foreach (var v in _cache)
                v.CleanUp();
        }
    }
}
