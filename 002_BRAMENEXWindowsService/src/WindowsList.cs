/*
 * Asset holding window prefabs that the windows service instantiates at startup.
 */
using UnityEngine;

namespace BRAMENEX.WindowsService
{
    [CreateAssetMenu(menuName = "BRAMENEX Plugins/Configs/WindowsList", fileName = "WindowsList")]
    public class WindowsList : ScriptableObject
    {
        public WindowBase[] Windows;
    }
}
