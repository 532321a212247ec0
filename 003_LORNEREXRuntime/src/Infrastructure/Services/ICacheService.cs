/*
 * A registry of cache holders that is itself cleanable, exposing its registered entries read-only.
 */
using System.Collections.Generic;

namespace LORNEREX.Runtime.Infrastructure.Services
{
    public interface ICacheService : IHaveCache
    {
        IReadOnlyList<IHaveCache> Cache { get; }

        void Register(IHaveCache haveCache);
        void Unregister(IHaveCache haveCache);
    }
}
