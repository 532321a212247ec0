/*
 * JSON shapes for a leaderboard, mapped by Newtonsoft.Json property names. A leaderboard holds an
 * array of player entries plus a separate current-player entry. Each entry carries an id, rank,
 * score, name and avatar number.
 */
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem
{
    [System.Serializable]
    public sealed class LeaderboardModel
    {
        [JsonProperty("players")]
        public PlayerScoreModel[] Players;

        [JsonProperty("currentPlayer")]
        public PlayerScoreModel CurrentPlayer;
    }

    [System.Serializable]
    public sealed class PlayerScoreModel
    {
        [JsonProperty("userId")]
        public string UserId;
        
        /// <summary>
        /// Nullable, so a null or absent rank stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("rank")]
        public int? Rank;
        
        [JsonProperty("scores")]
        public int Scores;
        
        [JsonProperty("name")]
        public string Name;

        [JsonProperty("avatarId")]
        public int AvatarId;
    }
}
