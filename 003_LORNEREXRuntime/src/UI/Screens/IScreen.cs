/*
 * Minimal contract for a screen that can be shown and hidden.
 */
namespace LORNEREX.Runtime.UI.Screens
{
    public interface IScreen
    {
        void Show();
        void Hide();
    }
}
