/*
 * Reads save info from a path, or builds it from a unit type, a name and a time that defaults to
 * default(DateTime).
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;

using System;
namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface ISaveInfoHelper
    {
        bool TryGetInfoFromPath(string savePath, out SaveInfo info);
        SaveInfo CreateInfo(PlayerUnitType unitType, string saveName, DateTime dateTime = default);
    }
}
