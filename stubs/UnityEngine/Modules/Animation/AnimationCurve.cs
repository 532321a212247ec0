// Stand-in for Unity (Animation module): AnimationCurve and Keyframe with Hermite evaluation. Not the real engine.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField, JsonProperty("time")] float m_Time;
        [SerializeField, JsonProperty("value")] float m_Value;
        [SerializeField, JsonProperty("inTangent")] float m_InTangent;
        [SerializeField, JsonProperty("outTangent")] float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
        [JsonIgnore] public float time { get => m_Time; set => m_Time = value; }
        [JsonIgnore] public float value { get => m_Value; set => m_Value = value; }
        [JsonIgnore] public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        [JsonIgnore] public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    /// <summary>A curve of keyframes evaluated with cubic Hermite segments; outside the keys the end values hold (clamp).
    /// In data files: {"keys":[{"time":0,"value":0,"inTangent":0,"outTangent":1}, ...]}.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField, JsonProperty("keys")] Keyframe[] m_Keys = Array.Empty<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        [JsonIgnore] public Keyframe[] keys
        {
            get => (Keyframe[])Sorted().Clone();
            set { m_Keys = (Keyframe[])(value ?? Array.Empty<Keyframe>()).Clone(); Sorted(); }
        }
        [JsonIgnore] public int length => Sorted().Length;
        public Keyframe this[int index] => Sorted()[index];
        [JsonIgnore] public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        [JsonIgnore] public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        Keyframe[] Sorted()
        {
            m_Keys ??= Array.Empty<Keyframe>();
            for (int i = 1; i < m_Keys.Length; i++)
                if (m_Keys[i].time < m_Keys[i - 1].time) { Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); break; }
            return m_Keys;
        }

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            var list = new List<Keyframe>(Sorted());
            foreach (var k in list) if (k.time == key.time) return -1;
            int at = 0;
            while (at < list.Count && list[at].time < key.time) at++;
            list.Insert(at, key);
            m_Keys = list.ToArray();
            return at;
        }
        public void RemoveKey(int index) { var list = new List<Keyframe>(Sorted()); list.RemoveAt(index); m_Keys = list.ToArray(); }
        public int MoveKey(int index, Keyframe key) { RemoveKey(index); return AddKey(key); }

        /// <summary>
        /// preWrapMode and postWrapMode are never read here, so times outside the keys always give
        /// the end values, while Unity applies modes such as Loop or PingPong there.
        /// </summary>
        public float Evaluate(float time)
        {
            var k = Sorted();
            int n = k.Length;
            if (n == 0) return 0f;
            if (n == 1 || time <= k[0].time) return k[0].value;
            if (time >= k[n - 1].time) return k[n - 1].value;
            int i = 0;
            while (time > k[i + 1].time) i++;
            Keyframe k0 = k[i], k1 = k[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent
                 + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
            => new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }
}
