/*
 * Hands out node ids as strings, and its Clear call resets the provider.
 */
namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface INodeIdProvider
    {
        string GetId();
        void Clear();
    }
}
