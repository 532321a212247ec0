/*
 * Event-bus subscriber called with the enemy whose health changed.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;

namespace LORNEREX.Runtime.StateMachine.GlobalEvents
{
    public interface IEnemyUnitChangeHp : ISubscriber
    {
        void OnEnemyUnitChangeHp(Enemy unit);
    }
}
