/*
 * Maps one entry of the server's application list from snake_case JSON keys.
 */
using System;
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Models
{
    [Serializable]
    public sealed class ServerGameInfo
    {
        [JsonProperty("id")] public string Id;
        /// <summary>
        /// The timestamps are kept as raw strings, and no date parsing happens here.
        /// </summary>
        [JsonProperty("created_at")] public string CreatedAt;
        [JsonProperty("updated_at")] public string UpdatedAt;
        [JsonProperty("is_public")] public bool IsPublic;
        [JsonProperty("name")] public string Name;
        [JsonProperty("icon_url")] public string IconURL;
        [JsonProperty("package_name")] public string PackageName;
        [JsonProperty("store_url")] public string StoreURL;
        [JsonProperty("launch_url")] public string LaunchURL;
        [JsonProperty("intro")] public string Intro;
    }
}
