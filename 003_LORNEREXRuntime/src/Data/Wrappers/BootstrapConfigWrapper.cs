/*
 * Serializable holder for a single BootstrapType value, so that it can be set in the inspector.
 */
using System;
using LORNEREX.Runtime.Infrastructure;

namespace LORNEREX.Runtime.Data.Wrappers
{
    [Serializable]
    public class BootstrapConfigWrapper
    {
        public BootstrapType BootstrapMode;
    }
}
