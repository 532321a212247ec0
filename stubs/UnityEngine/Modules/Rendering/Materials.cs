// Stand-in for Unity (rendering): Shader (property ids), Material (property values kept), Renderer/MeshRenderer, Gizmos (no-ops). Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>A stable id per property name (the first name asked gets 1, the next 2...).</summary>
        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name ?? "", out var id)) Ids[name ?? ""] = id = Ids.Count + 1;
                return id;
            }
        }

        /// <summary>Any name finds a (blank) shader of that name; the same name gives the same shader.</summary>
        public static Shader Find(string name)
        {
            // Unity's Shader.Find gives null for a name it does not find; here every name
            // succeeds.
            lock (Found)
            {
                if (!Found.TryGetValue(name ?? "", out var s)) Found[name ?? ""] = s = new Shader { name = name };
                return s;
            }
        }

        /// <summary>
        /// Both are fixed values here; in Unity they depend on the shader and the platform.
        /// </summary>
        public bool isSupported => true;
        public int renderQueue => 2000;
    }

    /// <summary>Keeps the values set on it by property id; `color` is "_Color" (white until set).</summary>
    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");
        readonly Dictionary<int, object> _props = new Dictionary<int, object>();
        readonly HashSet<string> _keywords = new HashSet<string>();

        /// <summary>Stand-in: a blank material (placeholders).</summary>
        public Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            foreach (var kv in source._props) _props[kv.Key] = kv.Value;
            foreach (var k in source._keywords) _keywords.Add(k);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => _props.TryGetValue(ColorId, out var v) ? (Color)v : Color.white; set => _props[ColorId] = value; }
        public Texture mainTexture { get => GetTexture(MainTexId); set => SetTexture(MainTexId, value); }
        public string[] shaderKeywords { get { var a = new string[_keywords.Count]; _keywords.CopyTo(a); return a; } set { _keywords.Clear(); if (value != null) foreach (var k in value) _keywords.Add(k); } }

        T Get<T>(int id, T fallback) => _props.TryGetValue(id, out var v) && v is T t ? t : fallback;

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// In Unity the answer comes from the shader's declared properties. Here it is true for any
        /// id that was set, and always for _Color and _MainTex, whatever the shader.
        /// </summary>
        public bool HasProperty(int id) => _props.ContainsKey(id) || id == ColorId || id == MainTexId;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => _props[id] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => id == ColorId ? color : Get(id, new Color(0f, 0f, 0f, 0f));
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => _props[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => Get(id, 0f);
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int id, int value) => SetFloat(id, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int id) => (int)GetFloat(id);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) => _props[id] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => Get(id, Vector4.zero);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => _props[id] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => Get<Texture>(id, null);
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
        public void CopyPropertiesFromMaterial(Material mat) { if (mat != null) foreach (var kv in mat._props) _props[kv.Key] = kv.Value; }
    }

    /// <summary>
    /// `material` gives this renderer's own copy of its material (made on first read, as in Unity; a blank one if none is set);
    /// `sharedMaterial` is the assigned one.
    /// </summary>
    public class Renderer : Component
    {
        Material[] _materials = Array.Empty<Material>();
        bool[] _owned = Array.Empty<bool>();

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity's isVisible is true only while some camera renders the renderer; here it only
        /// checks enabled and active.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool receiveShadows { get; set; } = true;
        /// <summary>
        /// A box at the position sized by lossyScale, not the world bounds of the mesh that Unity
        /// reports.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set { if (_materials.Length == 0) { _materials = new Material[1]; _owned = new bool[1]; } _materials[0] = value; _owned[0] = false; }
        }

        public Material material
        {
            get
            {
                if (_materials.Length == 0) { _materials = new Material[1]; _owned = new bool[1]; }
                Own(0);
                return _materials[0];
            }
            set => sharedMaterial = value;
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set { _materials = value != null ? (Material[])value.Clone() : Array.Empty<Material>(); _owned = new bool[_materials.Length]; }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < _materials.Length; i++) Own(i); return (Material[])_materials.Clone(); }
            set => sharedMaterials = value;
        }

        void Own(int i)
        {
            if (_owned[i]) return;
            var m = _materials[i];
            _materials[i] = m != null ? new Material(m) { name = m.name + " (Instance)" } : new Material();
            _owned[i] = true;
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Scene-view drawing: does nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }
}
