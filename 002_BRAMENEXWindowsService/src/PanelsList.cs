/*
 * Asset holding panel prefabs that the panels service instantiates at startup.
 */
using UnityEngine;

namespace BRAMENEX.WindowsService
{
    [CreateAssetMenu(menuName = "BRAMENEX Plugins/Configs/PanelsList", fileName = "PanelsList")]
    public class PanelsList : ScriptableObject
    {
        public PanelBase[] Panels;
    }
}
