/*
 * Holds a player's backend identity and its session token.
 */
using System;
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Models
{
    [Serializable]
    public sealed class BackendUserData
    {
        /// <summary>
        /// These two map to snake_case JSON keys. Token and TokenExpiration have no attribute, so
        /// Newtonsoft uses their member names.
        /// </summary>
        [JsonProperty("player_id")]     public string UserId;
        [JsonProperty("player_secret")] public string PlayerSecret;
        
        public string Token;
        public DateTime TokenExpiration;
    }
}
