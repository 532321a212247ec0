using LORNEREX.Runtime.Infrastructure.Services.EventBusService;

namespace LORNEREX.Runtime.Infrastructure.Services
{
    /// <summary>
    /// Для регистрации в общей шине событий, чтобы получать события во время ухода из игры
    /// </summary>
    public interface IGameLeaveListener : ISubscriber
    {
        /// <summary>
        /// Called through the global event bus when the player leaves the game.
        /// </summary>
        void OnGameLeave();
    }
}
