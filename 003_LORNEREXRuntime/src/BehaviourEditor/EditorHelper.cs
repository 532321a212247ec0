/*
 * Answers whether the behaviour editor window is in front with none of its panels over it. The two
 * flags are plain state that other code sets and reads.
 */
using System;
using System.Linq;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.UI.Panels;
using BRAMENEX.WindowsService;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class EditorHelper
    {
        private readonly IPanelsService _panelsService;
        private readonly IWindowsService _windowsService;
        public bool IsRadialMenuOpened { get; set; }
        public bool IsGraphMoved { get; set; }

        /// <summary>
        /// If any of these panel types is current, IsEditorOnTop returns false.
        /// </summary>
        private readonly Type[] _editorPanels =
        {
            typeof(PanelAddModule),
            typeof(PanelConnectionEditor),
            typeof(LoadSchemaPanel),
            typeof(SaveSchemaPanel),
            typeof(PanelYesNoPopUp),
            typeof(PanelInputPopUp)
        };

        public EditorHelper(IPanelsService panelsService, IWindowsService windowsService)
        {
            _panelsService = panelsService;
            _windowsService = windowsService;
        }

        public bool IsEditorOnTop()
        {
            return _windowsService.IsCurrent<WindowBehaviourEditor>() && !IsAnyPanelVisible();
        }

        private bool IsAnyPanelVisible()
        {
            // Asks the panels service about each listed type in turn and stops at the first one
            // that is current.
            return _editorPanels.Any(panelType => _panelsService.IsCurrent(panelType));
        }
    }
}
