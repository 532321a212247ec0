/*
 * Contract for refreshing a connection's icons and for requesting that it be pushed apart.
 */
namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IConnectionScreenBuilder
    {
        void RefreshIcons(ConnectionModel model);
        void RequestPushApart(ConnectionModel model);
    }
}
