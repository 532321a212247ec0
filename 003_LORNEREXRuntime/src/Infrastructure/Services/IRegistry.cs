namespace LORNEREX.Runtime.Infrastructure.Services
{
    /// <summary>
    /// Marker of the registries that factories fill and their callers read.
    /// </summary>
    public interface IRegistry
    {
    }
}
