// Stand-in for Lunar Mobile Console: the LunarConsole component. Not the real library.
using UnityEngine;

namespace LunarConsolePlugin
{
    /// <summary>
    /// The on-device debug console, kept across scene loads. Here it only reports that it opened; the game's log already goes to the console.
    /// </summary>
    public class LunarConsole : MonoBehaviour
    {
        /// <summary>The live console, or null when none was created (or it was destroyed).</summary>
        public static LunarConsole instance { get; private set; }

        private void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Debug.Log("[LunarConsole] Debug console opened");
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
