/*
 * Named speed levels whose numbers are ordinal, not multipliers: Quadruple is 3.
 */
namespace LORNEREX.Runtime.Gameplay.Services.BattleSpeed
{
    public enum SpeedType
    {
        Stop = 0,
        Normal = 1,
        Double = 2,
        Quadruple = 3
    }
}
