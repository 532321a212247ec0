/*
 * Event-bus subscriber called with the player unit whose health changed.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;

namespace LORNEREX.Runtime.StateMachine.GlobalEvents
{
    public interface IPlayerUnitChangeHp : ISubscriber
    {
        void OnPlayerUnitChangeHp(PlayerUnit playerUnit);
    }
}
