// Stand-in for Unity (Physics module): LayerMask with a fixed stand-in table of layer names. Not the real engine.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A mask of layers. Layer names come from a stand-in table: Default=0, TransparentFX=1, Ignore Raycast=2, Water=4, UI=5;
    /// any other name asked for gets the next free index from 6 to 31, in the order the names are first asked for.
    /// In data files a mask may be written as an int, a name, "A|B" or an array of names.
    /// </summary>
    [JsonConverter(typeof(LayerMaskJsonConverter))]
    public struct LayerMask
    {
        static readonly string[] Names = new string[32];
        static readonly object Gate = new object();

        static LayerMask()
        {
            Names[0] = "Default"; Names[1] = "TransparentFX"; Names[2] = "Ignore Raycast"; Names[4] = "Water"; Names[5] = "UI";
        }

        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer > 31) return "";
            lock (Gate) return Names[layer] ?? "";
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (Gate)
            {
                for (int i = 0; i < 32; i++) if (Names[i] == layerName) return i;
                for (int i = 6; i < 32; i++)
                    if (Names[i] == null) { Names[i] = layerName; return i; }
                return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        public override string ToString() => m_Mask.ToString();
    }

    internal sealed class LayerMaskJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(LayerMask);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((LayerMask)value).value);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            switch (token.Type)
            {
                case JTokenType.Integer: return (LayerMask)token.Value<int>();
                case JTokenType.String: return (LayerMask)LayerMask.GetMask(token.Value<string>().Split('|', ',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
                case JTokenType.Array:
                    var names = new List<string>();
                    foreach (var t in token) names.Add(t.Value<string>());
                    return (LayerMask)LayerMask.GetMask(names.ToArray());
                case JTokenType.Object:
                    var v = token["value"] ?? token["m_Mask"] ?? token["m_Bits"];
                    return (LayerMask)(v != null ? v.Value<int>() : 0);
                default: return default(LayerMask);
            }
        }
    }
}
