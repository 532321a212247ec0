/*
 * Maps one news banner from the server. The JSON key "news_image" is read into ImageUrl.
 */
using System;
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Models
{
    [Serializable]
    public sealed class ServerNewsModel
    {
        /// <summary>
        /// Id is an int, so a JSON id that is not a number makes Newtonsoft fail the
        /// deserialization.
        /// </summary>
        [JsonProperty("id")]          public int Id;
        [JsonProperty("title")]       public string Title;
        [JsonProperty("description")] public string Description;
        [JsonProperty("link")]        public string Link;
        [JsonProperty("news_image")]  public string ImageUrl;
    }
}
