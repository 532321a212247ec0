/*
 * Maps one award the user has received. The award is referenced by integer id, and the awarded and
 * displayed times are kept as raw strings.
 */
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Models
{
    [System.Serializable]
    public sealed class ServerUserRewardModel
    {
        [JsonProperty("award_id")]     public int AwardId;
        [JsonProperty("awarded_at")]   public string AwardedAt;
        /// <summary>
        /// This is a plain string, so a JSON null stays null.
        /// </summary>
        [JsonProperty("displayed_at")] public string DisplayedAt;
    }
}
