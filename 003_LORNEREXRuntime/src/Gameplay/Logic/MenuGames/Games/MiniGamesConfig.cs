/*
 * Asset describing one mini game: an icon, a display name, a scene name and a GUID string that
 * NewGuid regenerates randomly.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.MenuGames.Games
{
    [CreateAssetMenu(menuName = "Menu/MiniGamesConfig", fileName = "MiniGamesConfig_NAME")]
    public class MiniGamesConfig : ScriptableObject
    {
        public Sprite Icon;
        public string NameGames;
        public string ScenesName;

        public string Guid;

        private void NewGuid()
        {
            Guid = System.Guid.NewGuid().ToString();
        }
    }
}
