/*
 * Exposes one read-write switch that turns the debug connection screens on or off.
 */
namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IDebugConnectionScreenBuilder
    {
        bool IsScreensEnabled { get; set; }
    }
}
