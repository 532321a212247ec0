/*
 * A mutable pair of integer counters for allies and enemies.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.WeaponArea
{
    public class UnitCount
    {
        public int Ally;
        public int Enemy;
    }
}
