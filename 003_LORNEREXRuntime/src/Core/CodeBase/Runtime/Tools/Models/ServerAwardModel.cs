/*
 * Newtonsoft.Json shape of one award record from the backend, with its snake_case keys bound
 * through JsonProperty. ToolsProvider reads InstrumentId, AwardLevel and RequiredScores from these
 * records to unlock tools and to find the score each tool needs for its next level.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models
{
    public sealed class ServerAwardModel
    {
        [JsonProperty("id")]
        public int Id;

        [JsonProperty("created_at")]
        public string CreatedAt;

        [JsonProperty("updated_at")]
        public string UpdatedAt;

        [JsonProperty("tradition_id")]
        public int? TraditionId;

        /// <summary>
        /// Null for awards that are not tied to a tool; ToolsProvider skips those when unlocking
        /// tools.
        /// </summary>
        [JsonProperty("instrument_id")]
        public int? InstrumentId;

        /// <summary>
        /// Compared with a tool's current Level plus one to pick the threshold for the next level.
        /// </summary>
        [JsonProperty("award_level")]
        public int AwardLevel;

        [JsonProperty("dependency_level")]
        public int? DependencyLevel;

        /// <summary>
        /// Copied into ToolModel.NextScores when this award matches a tool's next level.
        /// </summary>
        [JsonProperty("required_scores")]
        public int RequiredScores;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("description")]
        public string Description;

        [JsonProperty("icon_url")]
        public string IconUrl;
    }
}
