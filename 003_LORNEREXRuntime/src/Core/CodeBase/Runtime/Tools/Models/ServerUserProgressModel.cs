/*
 * One progress entry for the user from the backend; ToolsProvider keys entries by InstrumentId,
 * drops those whose id is null or not positive, and copies Scores and RewardLevel onto the
 * matching tool.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic;
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models
{
    [Serializable]
    public sealed class ServerUserProgressModel
    {
        [JsonProperty("tradition_id")]
        public int? TraditionId;

        [JsonProperty("instrument_id")]
        public int? InstrumentId;

        [JsonProperty("scores")]
        public int Scores;

        /// <summary>
        /// The JSON key award_level is read into the field named RewardLevel.
        /// </summary>
        [JsonProperty("award_level")]
        public int RewardLevel;
    }
}
