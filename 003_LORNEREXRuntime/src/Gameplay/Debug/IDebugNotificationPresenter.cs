/*
 * Contract with a single call that shows a debug notification.
 */
namespace LORNEREX.Runtime.Gameplay.Debug
{
    public interface IDebugNotificationPresenter
    {
        void ShowNotificationUnchecked();
    }
}
