/*
 * Maps the server's JSON answer for a posted activity onto an id and an optional score.
 */
using System;
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Models
{
    [Serializable]
    public sealed class ActivityData
    {
        [JsonProperty("id")] public string Id;
        /// <summary>
        /// Because this is nullable, a missing or null "scores" value stays null instead of
        /// becoming 0.
        /// </summary>
        [JsonProperty("scores")] public float? Scores;
    }
}
