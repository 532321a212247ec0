/*
 * Event-bus subscriber called with the enemy that died.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;

namespace LORNEREX.Runtime.StateMachine.GlobalEvents
{
    public interface IEnemyUnitDeath : ISubscriber
    {
        void OnEnemyUnitDeath(Enemy unit);
    }
}
