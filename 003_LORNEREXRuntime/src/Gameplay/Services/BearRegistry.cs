using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// The bears the bear factory has built, the latest one per id.
    /// </summary>
    public class BearRegistry : IRegistry
    {
        private readonly Dictionary<BearID, Bear> _bears = new Dictionary<BearID, Bear>();

        public IReadOnlyDictionary<BearID, Bear> Bears => _bears;

        public void Register(Bear bear) => _bears[bear.Data.ID] = bear;
    }
}
