/*
 * Serializable record of one bear tradition whose fields map to the "id", "name", "description"
 * and "image" JSON keys.
 */
using System;
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions.Models
{
    [Serializable]
    public sealed class BearTraditionModel
    {
        [JsonProperty("id")] public int Id;
        [JsonProperty("name")] public string Name;
        [JsonProperty("description")] public string Description;
        [JsonProperty("image")] public string Image;
    }
}
