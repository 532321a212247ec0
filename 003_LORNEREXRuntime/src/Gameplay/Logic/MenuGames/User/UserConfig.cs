/*
 * Plain data for a user: identifier, name, level and the list of bear configs attached to them.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.MenuGames.Bears;

namespace LORNEREX.Runtime.Gameplay.Logic.MenuGames.User
{
    public class UserConfig
    {
        public string ID;
        public string Name;
        public List<BearUIConfig> Bears;
        public uint Level;
    }
}
