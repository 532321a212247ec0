/*
 * Contract for anything advanced by elapsed time passed in each tick.
 */
namespace BRAMENEX.TimerService
{
    public interface ITimeUpdater
    {
        void Update(float deltaTime);
    }
}
