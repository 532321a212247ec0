/*
 * Player unit types: None = 0, then four kinds valued 1 to 4.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public enum PlayerUnitType
    {
        None,
        Autoborder,
        Stapler,
        Smoker,
        Generator
    }
}
