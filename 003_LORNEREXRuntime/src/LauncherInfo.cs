using UnityEngine;
using UnityEngine.Assertions;

namespace LORNEREX.Runtime
{
    /// <summary>
    /// The menu path and default asset file name are what appear in the editor's Create menu.
    /// </summary>
    [CreateAssetMenu(menuName = "Dev/Settings/LauncherInfo", fileName = "IconsList")]
    public sealed class LauncherInfo : ScriptableObject
    {
        public string PackageName;
        public string StoreLink;
        
    }
}
