/*
 * Holds one scheme save's file path, display name, target unit type and date, all read-only and
 * set once by the constructor.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;

namespace LORNEREX.Runtime.BehaviourEditor
{
  [Serializable]
  public sealed class SaveInfo
  {
    public readonly string Path;
    public readonly string Name;
    public readonly PlayerUnitType UnitType;
    public readonly DateTime Date;

    public SaveInfo(string path, string name, PlayerUnitType unitType, DateTime date)
    {
      Path = path;
      Name = name;
      UnitType = unitType;
      Date = date;
    }
  }
}
