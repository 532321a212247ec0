using System.Collections.Generic;
using Newtonsoft.Json;

namespace CR.DataService
{
    /// <summary>
    /// JSON with the type name of every stored object, so values come back as their own types.
    /// </summary>
    public sealed class JsonDataEncoder : IDataEncoder
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.None
        };

        public string Encode(Dictionary<string, object> storage) => JsonConvert.SerializeObject(storage, Settings);

        public Dictionary<string, object> Decode(string encodedStorage) =>
            JsonConvert.DeserializeObject<Dictionary<string, object>>(encodedStorage, Settings)
            ?? new Dictionary<string, object>();
    }
}
