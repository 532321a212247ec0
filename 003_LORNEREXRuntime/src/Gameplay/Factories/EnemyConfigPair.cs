using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;

namespace LORNEREX.Runtime.Gameplay.Factories
{
    /// <summary>
    /// Links an enemy name used by waves to the config its enemies are built from.
    /// </summary>
    [Serializable]
    public class EnemyConfigPair
    {
        public EnemyName Name;
        public EnemyConfig Config;
    }
}
