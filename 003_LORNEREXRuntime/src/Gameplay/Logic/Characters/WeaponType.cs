/*
 * Weapon targeting kinds, with None as the default value 0.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public enum WeaponType
    {
        None,
        SingleTarget,
        MultipleTarget
    }
}
