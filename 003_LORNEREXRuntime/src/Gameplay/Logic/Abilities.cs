/*
 * Ids of passive and active abilities, with each enum starting at None = 0.
 */
namespace LORNEREX.Runtime.Gameplay.Logic
{
    public enum PassiveAbilityID
    {
        None,
        Modernization,
        StandbyGenerators,
        Cashback,
        HighStrength
    }

    public enum ActiveAbilityID
    {
        None,
        ReserveCapacity,
        Overload,
        MyWayOut
    }
}
