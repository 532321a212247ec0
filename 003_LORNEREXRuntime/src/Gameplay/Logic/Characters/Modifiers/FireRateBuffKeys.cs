/*
 * Keys naming fire-rate buffs, with None as the default value 0.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers
{
    public enum FireRateBuffKeys
    {
        None,
        Maximize,
        Loading
    }
}
