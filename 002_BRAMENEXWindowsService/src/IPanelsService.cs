/*
 * Contract for stacked panels: Show opens a panel and makes it current, Close hides the top one,
 * and IsVisible checks the whole stack.
 */
using System;

namespace BRAMENEX.WindowsService
{
    public interface IPanelsService
    {
        TPanel Get<TPanel>() where TPanel : PanelBase;
        bool IsCurrent<TPanel>() where TPanel : PanelBase;
        bool IsVisible<TPanel>() where TPanel : PanelBase;
        void Show<TPanel>() where TPanel : PanelBase;
        void Show<TPanel, TOpenData>(TOpenData openData) where TPanel : PanelBase, IOpener<TOpenData>;
        void Close();
        bool IsCurrent(Type panelType);
    }
}
