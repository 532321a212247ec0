/*
 * Event-bus subscriber called with the player unit that died.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;

namespace LORNEREX.Runtime.StateMachine.GlobalEvents
{
    public interface IPlayerUnitDeath : ISubscriber
    {
        void OnPlayerUnitDeath(PlayerUnit playerUnit);
    }
}
