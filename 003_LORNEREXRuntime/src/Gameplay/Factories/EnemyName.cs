/*
 * Enemy names: Beetle, Wasp, Ant and Bombardier in each of four groups. Values run in declaration
 * order from None = 0 to BombardierRam = 16.
 */
namespace LORNEREX.Runtime.Gameplay.Factories
{
    public enum EnemyName
    {
        None,

        //DEFAULT
        BeetleDefault,
        WaspDefault,
        AntDefault,
        BombardierDefault,

        //DEVASTATOR
        BeetleDevastator,
        WaspDevastator,
        AntDevastator,
        BombardierDevastator,
        
        //HUNTER
        BeetleHunter,
        WaspHunter,
        AntHunter,
        BombardierHunter,
        
        //RAM
        BeetleRam,
        WaspRam,
        AntRam,
        BombardierRam,
    }
}
