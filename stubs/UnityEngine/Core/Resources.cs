// Stand-in for UnityEngine: Resources over JSON data files, plus stand-in Placeholders and Data (UnityEngine.StandIn). Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    // Load<T>(path) reads <Resources.RootDirectory>/<path>.json; the file's fields are the type's serialized fields, and an optional
    // "$type" names the concrete type (needed when several types share a folder, or the asked type is abstract).
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        // Stand-in: where the data files are (default <AppContext.BaseDirectory>/Resources).
        public static string RootDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => LoadPath(Norm(path), systemTypeInstance, true);
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var rel = Norm(path);
            var dir = Path.Combine(RootDirectory, rel);
            var result = new List<Object>();
            if (File.Exists(dir + ".json")) { var one = LoadPath(rel, systemTypeInstance, false); if (one != null) result.Add(one); }
            if (!Directory.Exists(dir)) return result.ToArray();
            foreach (var file in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var r = Path.GetRelativePath(RootDirectory, file).Replace('\\', '/');
                var o = LoadPath(r.Substring(0, r.Length - 5), systemTypeInstance, false);
                if (o != null) result.Add(o);
            }
            return result.ToArray();
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        public static void UnloadAsset(Object assetToUnload) { }
        internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); }

        static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');

        static Object LoadPath(string rel, Type want, bool logErrors)
        {
            Object o;
            lock (s_Cache)
            {
                if (!s_Cache.TryGetValue(rel, out o) || !Object.Alive(o))
                {
                    var file = Path.Combine(RootDirectory, rel + ".json");
                    if (!File.Exists(file)) return null;
                    o = Data.CreateFromJson(JObject.Parse(File.ReadAllText(file)), want, Path.GetFileName(rel), rel);
                    if (o == null) return null;
                    s_Cache[rel] = o;
                }
            }
            if (want.IsInstanceOfType(o)) return o;
            if (want == typeof(GameObject) && o is Component c) return c.gameObject;
            if (typeof(Component).IsAssignableFrom(want) && o is Component c2) return c2.gameObject.GetComponent(want);
            if (logErrors) Debug.LogWarning($"Resources.Load: '{rel}' holds a {o.GetType().Name}, not a {want.Name}.");
            return null;
        }
    }
}

namespace UnityEngine.StandIn
{
    // Stand-in only: blank assets, and Unity's defaults for serialized fields that no data sets.
    public static class Placeholders
    {
        static readonly Dictionary<Type, Object> s_Shared = new Dictionary<Type, Object>();
        static readonly HashSet<Type> s_Making = new HashSet<Type>();
        [ThreadStatic] static int s_Depth;
        [ThreadStatic] internal static bool s_Suppress;

        // A blank asset of type t: for a Component type an asset GameObject carrying it (plus its [RequireComponent]s), for
        // GameObject an empty asset GameObject, for a ScriptableObject CreateInstance, for other assets (Sprite, AudioClip...) a blank one.
        public static Object Create(Type t)
        {
            if (t == typeof(GameObject) || t == typeof(Object)) return GameObject.CreateAsset("Placeholder");
            var c = TypeHelper.Concrete(t);
            if (c == null) { Debug.LogWarning("Placeholders: no concrete type for " + t); return null; }
            if (typeof(Component).IsAssignableFrom(c))
            {
                var go = GameObject.CreateAsset(c.Name);
                return go.AddComponent(c);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(c))
            {
                var so = ScriptableObject.CreateInstance(c);
                so.name = c.Name;
                Fill(so);
                return so;
            }
            var o = (Object)TypeHelper.New(c);
            o.m_Name = c.Name;
            return o;
        }

        // One shared blank asset per type (prefab references, settings, art).
        public static Object Shared(Type t)
        {
            lock (s_Shared)
            {
                if (s_Shared.TryGetValue(t, out var o) && Object.Alive(o)) return o;
                if (!s_Making.Add(t)) return null;
            }
            try
            {
                var made = Create(t);
                lock (s_Shared) s_Shared[t] = made;
                return made;
            }
            finally { lock (s_Shared) s_Making.Remove(t); }
        }
        internal static void ClearCache() { lock (s_Shared) s_Shared.Clear(); }

        internal static void FillComponent(Component c)
        {
            if (s_Suppress || c.GetType().Assembly == TypeHelper.StubAssembly) return;
            Fill(c);
        }

        // Gives every serialized field that is still null Unity's value: "" for strings, empty arrays/lists, new [Serializable]
        // objects and UnityEvents, and a placeholder for UnityEngine.Object references. A component's scene references become
        // child objects named after the field (inactive for "prototype"/"template" fields); "prefab" fields get shared assets.
        public static void Fill(Object target)
        {
            if (s_Depth > 3) return;
            s_Depth++;
            try { FillObject(target, target as Component, 0); }
            finally { s_Depth--; }
        }

        static void FillObject(object target, Component owner, int depth)
        {
            foreach (var f in TypeHelper.SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == TypeHelper.StubAssembly) continue;
                var cur = f.GetValue(target);
                var ft = f.FieldType;
                if (cur == null && Data.IsSetNull(target, TypeHelper.CleanName(f.Name))) continue;
                if (cur != null)
                {
                    if (depth < 8 && TypeHelper.IsUnitySerializableClass(cur.GetType())) FillObject(cur, owner, depth + 1);
                    else if (depth < 8 && cur is IList items && TypeHelper.ElementType(ft) is Type et && TypeHelper.IsUnitySerializableClass(et))
                        foreach (var item in items) if (item != null) FillObject(item, owner, depth + 1);
                    continue;
                }
                object v = null;
                try
                {
                    if (ft == typeof(string)) v = "";
                    else if (TypeHelper.ElementType(ft) != null) v = ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft);
                    else if (typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract) v = TypeHelper.New(ft);
                    else if (typeof(Object).IsAssignableFrom(ft)) v = Reference(ft, TypeHelper.CleanName(f.Name), owner);
                    else if (depth < 8 && TypeHelper.IsUnitySerializableClass(ft))
                    {
                        v = TypeHelper.New(ft);
                        FillObject(v, owner, depth + 1);
                    }
                }
                catch (Exception e) { Debug.LogWarning($"Placeholders: {target.GetType().Name}.{f.Name}: {e.Message}"); }
                if (v != null) f.SetValue(target, v);
            }
        }

        static Object Reference(Type ft, string field, Component owner)
        {
            var lower = field.ToLowerInvariant();
            bool prefab = lower.Contains("prefab") || lower.Contains("pref");
            bool inactive = lower.Contains("prototype") || lower.Contains("template");
            bool sceneObject = typeof(Component).IsAssignableFrom(ft) || ft == typeof(GameObject);
            if (owner == null || !sceneObject || (prefab && !typeof(Transform).IsAssignableFrom(ft))) return Shared(ft);
            if (typeof(Component).IsAssignableFrom(ft) && !typeof(Transform).IsAssignableFrom(ft))
            {
                if (ft.IsInstanceOfType(owner)) return null;
                var same = owner.m_GameObject.GetComponent(ft);
                if (same != null) return same;
                for (var p = owner.transform.parent; p != null; p = p.parent)
                {
                    var up = p.m_GameObject.GetComponent(ft);
                    if (up != null) return up;
                }
            }
            var concrete = TypeHelper.Concrete(ft);
            if (concrete == null) return null;
            bool rect = owner.transform is RectTransform || concrete == typeof(RectTransform);
            var child = new GameObject(field, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            child.m_ActiveSelf = !inactive;
            child.m_IsPlaceholder = true;
            child.transform.SetParent(owner.transform, false);
            if (ft == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(ft)) return child.transform;
            return child.AddComponent(concrete);
        }
    }

    // Stand-in only: sets an object's serialized fields from JSON (what Unity does when it loads a scene, prefab or asset).
    // A UnityEngine.Object field may be written as a Resources path of another data file, as the name of a type (a shared
    // placeholder of it), or as an object {"$type": "...", fields...} (a new asset of that type with those fields; in a
    // component's field, unless the field names a prefab, a new child object of the component's GameObject instead).
    // A component's data may also hold "$components" (more components on its GameObject) and "$children" (child objects),
    // each an object {"$type": "...", fields...}: how a prefab or scene object is a tree. A field written "." or "./A/B" refers to
    // the component's own GameObject or an object of its tree, "../A" one under its parent, "/Name" an object of the loaded scene; an object with "$active": false starts inactive; "$layer" and
    // "$position" set its GameObject's layer (by name) and local position. A field written null stays null (no placeholder).
    // The stand-in's own components (colliders, agents...) take their public settable properties as fields.
    // A UnityEvent's persistent calls are written {"persistentCalls": [{"target": reference, "method": "Name", "argument": value}]}.
    public static class Data
    {
        [ThreadStatic] static Component s_Owner;

        static readonly JsonSerializer s_Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            Converters = { new ObjectRefConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        });

        public static void Populate(object target, string json) => Populate(target, JObject.Parse(json));
        public static void Populate(object target, JObject json)
        {
            var before = Snapshot(target);
            var copy = (JObject)json.DeepClone();
            copy.Remove("$type");
            var owner = target as Component;
            if (owner != null) AddParts(owner, copy);
            if (copy.TryGetValue("name", out var n) && target is Object uo && TypeHelper.SerializedFields(target.GetType()).All(f => TypeHelper.CleanName(f.Name) != "name"))
            {
                uo.name = (string)n;
                copy.Remove("name");
            }
            foreach (var nul in copy.Properties().Where(p => p.Value.Type == JTokenType.Null)) s_Nulls.GetOrCreateValue(target).Add(nul.Name);
            var prevOwner = s_Owner;
            s_Owner = owner;
            try { using (var reader = copy.CreateReader()) s_Serializer.Populate(reader, target); }
            finally { s_Owner = prevOwner; }
            foreach (var (f, old) in before)
                if (old is Object o && Object.Alive(o) && !ReferenceEquals(f.GetValue(target), old))
                {
                    var go = o as GameObject ?? (o as Component)?.gameObject;
                    if (go != null && go.m_IsPlaceholder) Object.DestroyImmediate(go);
                }
        }
        // "$components" go on the owner's GameObject (before its fields are read, so unset references find them), "$children" under it.
        static void AddParts(Component owner, JObject json)
        {
            var go = owner.gameObject;
            if (json["$layer"] is JValue layer) { json.Remove("$layer"); go.layer = LayerMask.NameToLayer((string)layer); }
            if (json["$position"] is JObject position) { json.Remove("$position"); go.transform.localPosition = position.ToObject<Vector3>(); }
            if (json["$active"] is JValue active) { json.Remove("$active"); go.SetActive((bool)active); }
            var added = json["$components"] is JArray components ? AddComponents(go, components).ToList() : new List<(Component, JObject)>();
            json.Remove("$components");
            if (json["$children"] is JArray children)
            {
                json.Remove("$children");
                foreach (var part in children.OfType<JObject>())
                    CreateFromJson(part, typeof(Object), (string)part["name"] ?? (string)part["$type"], "$children of " + owner.name, owner);
            }
            foreach (var (c, part) in added) Populate(c, part);
            foreach (var (c, _) in added) Placeholders.FillComponent(c);
        }

        // Each "$components" entry's component (an existing one of that type is reused), added before any is filled, so their
        // unset references find each other.
        static IEnumerable<(Component, JObject)> AddComponents(GameObject go, JArray components)
        {
            foreach (var part in components.OfType<JObject>())
            {
                var t = TypeHelper.Find((string)part["$type"]);
                if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError($"Data: unknown component '{part["$type"]}' on {go.name}."); continue; }
                var prev = Placeholders.s_Suppress;
                Placeholders.s_Suppress = true;
                try { yield return (go.GetComponent(t) ?? go.AddComponent(t), part); } finally { Placeholders.s_Suppress = prev; }
            }
        }

        // Fields a data file sets to null stay null (no placeholder).
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>> s_Nulls = new System.Runtime.CompilerServices.ConditionalWeakTable<object, HashSet<string>>();
        internal static bool IsSetNull(object target, string field) => s_Nulls.TryGetValue(target, out var set) && set.Contains(field);

        static List<(FieldInfo, object)> Snapshot(object target) =>
            TypeHelper.SerializedFields(target.GetType()).Where(f => typeof(Object).IsAssignableFrom(f.FieldType)).Select(f => (f, f.GetValue(target))).ToList();

        // A new asset from a data object: the "$type" in it, else the asked type.
        // With a parent, a component's new GameObject is made under the parent's (before its fields are read, so its unset
        // references find the parent's components).
        internal static Object CreateFromJson(JObject json, Type want, string name, string where, Component parent = null)
        {
            var typeName = (string)json["$type"];
            var t = typeName != null ? TypeHelper.Find(typeName) : want;
            if (t == null) { Debug.LogError($"Data: unknown type '{typeName}' in {where}."); return null; }
            if (typeName == null && (t.IsAbstract || t == typeof(Object))) { Debug.LogError($"Data: {where} needs a \"$type\" (asked for {want.Name})."); return null; }
            if (typeName != null && !want.IsAssignableFrom(t) && !(want == typeof(GameObject) && typeof(Component).IsAssignableFrom(t))) return null;
            Object result;
            if (typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))
            {
                var go = GameObject.CreateAsset(name);
                if (json["$active"]?.Type == JTokenType.Boolean && !(bool)json["$active"]) go.m_ActiveSelf = false;
                if (parent != null)
                {
                    go.m_IsAssetRoot = false;
                    go.transform.SetParent(parent.transform, false);
                }
                if (t == typeof(GameObject)) return go;
                var prev = Placeholders.s_Suppress;
                Placeholders.s_Suppress = true;
                Component c;
                try
                {
                    if (json["$components"] is JArray components) AddComponents(go, components).ToList();
                    c = go.AddComponent(t);
                }
                finally { Placeholders.s_Suppress = prev; }
                Populate(c, json);
                Placeholders.FillComponent(c);
                result = c;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var so = ScriptableObject.CreateInstance(t);
                so.name = name;
                Populate(so, json);
                Placeholders.Fill(so);
                result = so;
            }
            else
            {
                result = Placeholders.Create(t);
                if (result != null) { result.name = name; Populate(result, json); }
            }
            return result;
        }

        static Object Resolve(string s, Type want)
        {
            if (string.IsNullOrEmpty(s)) return null;
            if ((s == "." || s == ".." || s.StartsWith("./") || s.StartsWith("../")) && s_Owner != null) return Local(s_Owner, s, want);
            if (s.StartsWith("/")) return SceneObject(s.Substring(1), want);
            var file = Path.Combine(Resources.RootDirectory, s.Replace('\\', '/').Trim('/') + ".json");
            if (File.Exists(file)) return Resources.Load(s, want);
            var t = TypeHelper.Find(s);
            if (t != null && typeof(Object).IsAssignableFrom(t))
            {
                if (want == typeof(GameObject) && typeof(Component).IsAssignableFrom(t)) return (Placeholders.Shared(t) as Component)?.gameObject;
                if (want.IsAssignableFrom(t)) return Placeholders.Shared(t);
            }
            Debug.LogWarning($"Data: '{s}' is neither a data file nor a {want.Name} type; a blank {want.Name} is used.");
            return Placeholders.Shared(want);
        }

        // "." is the component's own GameObject, "./A/B" an object of its tree (made by "$children"), ".." its parent, "../A" one under
        // its parent (each "../" a level higher, already made): a reference inside a prefab.
        static Object Local(Component owner, string path, Type want)
        {
            var t = owner.transform;
            for (; path == ".." || path.StartsWith("../"); path = path.Substring(Math.Min(3, path.Length))) t = t?.parent;
            path = path.TrimStart('.').Trim('/');
            t = t == null || path.Length == 0 ? t : t.Find(path);
            if (t == null) { Debug.LogWarning($"Data: no '{path}' from {owner.name}."); return null; }
            var go = t.gameObject;
            if (want == typeof(GameObject) || want == typeof(Object)) return go;
            if (want == typeof(RectTransform) && !(go.transform is RectTransform)) go.AddComponent<RectTransform>();
            return go.GetComponent(want) ?? (want.IsAbstract || typeof(Transform).IsAssignableFrom(want) ? null : go.AddComponent(want));
        }

        // "/Name" is an object of the loaded scene (another scene object's reference), found by name as GameObject.Find does.
        static Object SceneObject(string name, Type want)
        {
            var go = GameObject.Find(name);
            if (go == null) { Debug.LogWarning($"Data: no scene object '/{name}'."); return null; }
            return want == typeof(GameObject) || want == typeof(Object) ? go : go.GetComponent(want);
        }

        sealed class ObjectRefConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            {
                var path = reader.Path;
                var token = JToken.Load(reader);
                switch (token.Type)
                {
                    case JTokenType.String: return Resolve((string)token, t);
                    case JTokenType.Object:
                        var field = Regex.Replace(path, @"\[\d+\]$", "");
                        field = field.Substring(field.LastIndexOf('.') + 1);
                        var owner = field.ToLowerInvariant().Contains("pref") ? null : s_Owner;
                        var o = CreateFromJson((JObject)token, t, owner != null && token["name"] == null ? field : t.Name, "an inline object", owner);
                        return t == typeof(GameObject) && o is Component c ? c.gameObject : o;
                    default: return null;
                }
            }
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            static bool UnityRules(Type t) => typeof(Object).IsAssignableFrom(t) || TypeHelper.IsUnitySerializableClass(t);
            // Unity's own components (the stand-in's) serialize their settings: here their public settable properties (of a game
            // component derived from one, e.g. a Toggle, those its stand-in base declares).
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                !UnityRules(t) ? base.GetSerializableMembers(t)
                : typeof(Component).IsAssignableFrom(t)
                    ? TypeHelper.SerializedFields(t).Cast<MemberInfo>().Concat(t.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .Where(p => p.SetMethod?.IsPublic == true && p.GetIndexParameters().Length == 0 && p.DeclaringType.Assembly == TypeHelper.StubAssembly
                                    && (t.Assembly == TypeHelper.StubAssembly || !TypeHelper.IsCore(p.DeclaringType)))).ToList()
                    : TypeHelper.SerializedFields(t).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                if (member is FieldInfo f && UnityRules(f.DeclaringType))
                {
                    p.Readable = p.Writable = true;
                    if (!f.IsDefined(typeof(JsonPropertyAttribute), true)) p.PropertyName = TypeHelper.CleanName(f.Name);
                    p.Ignored = false;
                }
                return p;
            }
            protected override JsonContract CreateContract(Type t) =>
                typeof(Object).IsAssignableFrom(t) ? CreateObjectContract(t) : base.CreateContract(t);
        }
    }
}
