
namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem
{
    /// <summary>
    /// The service responsible for calculating the rating of the player by killed enemies and level completion speed
    /// </summary>
    public interface IRatingCalculator
    {
        /// <summary>
        /// Gets the sum of points for the current level.
        /// </summary>
        public uint GetCurrentScore();
    }
}
