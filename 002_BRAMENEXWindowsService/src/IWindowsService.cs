/*
 * The same stacked contract for windows: Open pushes a window so it becomes current, Close hides
 * the top window, and Get returns the registered instance.
 */
namespace BRAMENEX.WindowsService
{
    public interface IWindowsService
    {
        bool IsCurrent<TWindow>() where TWindow : WindowBase;
        bool IsVisible<TWindow>() where TWindow : WindowBase;
        void Open<TWindow>() where TWindow : WindowBase;
        void Open<TWindow, TOpenData>(TOpenData openData) where TWindow : WindowBase, IOpener<TOpenData>;
        void Close();
        TWindow Get<TWindow>() where TWindow : WindowBase;
    }
}
