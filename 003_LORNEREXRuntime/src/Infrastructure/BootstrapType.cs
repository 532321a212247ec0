/*
 * Selects the default or the debug bootstrap; it is the type of BootstrapConfig.Type.
 */
namespace LORNEREX.Runtime.Infrastructure
{
    public enum BootstrapType
    {
        Default = 0,
        Debug = 1,
    }
}
