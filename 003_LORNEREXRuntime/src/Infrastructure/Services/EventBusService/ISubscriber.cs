namespace LORNEREX.Runtime.Infrastructure.Services.EventBusService
{
    /// <summary>
    /// Marker of the global event bus: subscriber interfaces derive from it, and EventBus lists a
    /// subscriber under each of them.
    /// </summary>
    public interface ISubscriber
    {
    }
}
