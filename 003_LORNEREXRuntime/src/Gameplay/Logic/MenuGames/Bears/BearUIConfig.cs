/*
 * Asset holding a bear's icon, name, skill and GUID string for menu display; NewGuid overwrites
 * the GUID with a random new one.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.MenuGames.Bears
{
    [CreateAssetMenu(menuName = "Bear/BearConfig", fileName = "BearConfig_BearName")]
    public class BearUIConfig : ScriptableObject
    {
        public Sprite Icon;
        public string Name;
        public ISkill Skill;
        
        public string Guid;

        private void NewGuid()
        {
            Guid = System.Guid.NewGuid().ToString();
        }
    }
}
