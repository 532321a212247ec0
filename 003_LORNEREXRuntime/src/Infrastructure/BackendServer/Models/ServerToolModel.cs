/*
 * Maps one tool entry of a tradition from snake_case JSON keys. It links the tool to a tradition
 * and a competence by integer id, and carries display name, image URL and description.
 */
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Models
{
    [System.Serializable]
    public sealed class ServerToolModel
    {
        [JsonProperty("id")]            public int Id;
        [JsonProperty("tradition_id")]  public int TraditionId;
        [JsonProperty("competence_id")] public int CompetenceId;
        [JsonProperty("name")]          public string Name;
        [JsonProperty("image")]         public string ImageUrl;
        [JsonProperty("description")]   public string Description;
    }
}
