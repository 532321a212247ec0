/*
 * A debug overlay tab: Name labels its button and Draw lays out its contents.
 */
namespace BRAMENEX.DebugSystem
{
    public interface IDebugPanel
    {
        string Name { get; }

        void Draw();
    }
}
