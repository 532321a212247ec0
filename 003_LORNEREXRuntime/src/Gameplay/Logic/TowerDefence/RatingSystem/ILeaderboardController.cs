using Cysharp.Threading.Tasks;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem
{
    /// <summary>
    /// Provides access to leaderboard data per level.
    /// </summary>
    public interface ILeaderboardController
    {
        /// <summary>
        /// Loads all leaderboards.
        /// </summary>
        void LoadAllLeaderboards();

        /// <summary>
        /// Returns true if leaderboard data exists for the specified level.
        /// </summary>
        bool HasLeaderboard(int level);

        /// <summary>
        /// Gets the leaderboard for a given level.
        /// </summary>
        LeaderboardModel GetLeaderboard(int level);
        
        /// <summary>
        /// Sends the score from IRatingCalculator.GetCurrentScore for the current level.
        /// </summary>
        void SendCurrentScore();

        /// <summary>
        /// Returns true if at least one player exists in any leaderboard.
        /// </summary>
        bool HasAny();
    }
}
