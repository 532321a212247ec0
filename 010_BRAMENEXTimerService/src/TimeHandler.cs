/*
 * Opaque timer handle; the manager's dictionary keys on its reference identity, not on the Guid.
 */
using System;

namespace BRAMENEX.TimerService
{
    public class TimeHandler
    {
        public readonly Guid Guid = Guid.NewGuid();
    }
}
