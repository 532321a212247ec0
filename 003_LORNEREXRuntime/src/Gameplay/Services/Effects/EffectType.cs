/*
 * Identifies the kind of visual effect to pass to the effects service when spawning VFX.
 */
namespace LORNEREX.Runtime.Gameplay.Services.Effects
{
    public enum EffectType
    {
        Hit = 0,
        Death = 1,
        HitOnBase = 2,
        EnemyPortal = 3,
        OverloadStun = 4,
        ReserveCapacityImprove = 5,
        EnemySpawnPoint = 6,
        UnitUpgrade = 7,
        GeneratorExplosion = 8,
        EnemyDustCloud = 9,
        TankUnitRepair = 10
    }
}
