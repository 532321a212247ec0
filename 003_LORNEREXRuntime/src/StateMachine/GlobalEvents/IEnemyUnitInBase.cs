/*
 * Event-bus subscriber called with an enemy that reached the base.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;

namespace LORNEREX.Runtime.StateMachine.GlobalEvents
{
    public interface IEnemyUnitInBase : ISubscriber
    {
        void OnEnemyUnitInBase(Enemy unit);
    }
}
