/*
 * Implemented by elements that accept a float speed value.
 */
namespace LORNEREX.Runtime.Gameplay.Services.BattleSpeed
{
    public interface ISpeedChangable
    {
        public void SetSpeed(float speed);
    }
}
