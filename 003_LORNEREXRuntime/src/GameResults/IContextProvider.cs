/*
 * Returns context id strings keyed by bear, by a level with a bear or unit type, or by a common
 * name.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;

namespace LORNEREX.Runtime.GameResults
{
    public interface IContextProvider
    {
        string GetContextId(BearID bear);
        string GetContextId(int level, BearID bear);
        string GetContextId(int level, PlayerUnitType unit);
        string GetContextId(string commonName);
    }
}
