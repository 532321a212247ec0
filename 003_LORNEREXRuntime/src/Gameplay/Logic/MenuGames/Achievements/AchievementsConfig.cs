/*
 * Asset describing one achievement, created from the Achievements create-asset menu. It holds an
 * icon, name, description and a GUID string that NewGuid replaces with a fresh random value.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.MenuGames.Achievements
{
    [CreateAssetMenu(menuName = "Achievements/AchievementsConfig",
        fileName = "AchievementsConfig_AchievementsName")]
    public class AchievementsConfig : ScriptableObject
    {
        public Sprite Icon;
        public string Name;
        public string Description;
        public string Guid;

        private void NewGuid()
        {
            Guid = System.Guid.NewGuid().ToString();
        }
    }
}
