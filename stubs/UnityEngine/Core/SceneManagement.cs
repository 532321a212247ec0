// Stand-in for UnityEngine.SceneManagement: scenes built by registered builders (stand-in), SceneManager, Scene. Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public string Name; public int Handle, BuildIndex = -1; public bool Loaded;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }
    public enum LocalPhysicsMode { None, Physics2D, Physics3D }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode; public LocalPhysicsMode localPhysicsMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; localPhysicsMode = LocalPhysicsMode.None; }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData m_Data;
        internal Scene(SceneData d) { m_Data = d; }
        internal SceneData Data => m_Data;
        public int handle => m_Data?.Handle ?? 0;
        public string name => m_Data?.Name;
        /// <summary>
        /// The path is always built from a fixed folder and the scene name in this stub, whereas
        /// Unity returns the scene's real asset path.
        /// </summary>
        public string path => m_Data == null ? null : "Assets/Scenes/" + m_Data.Name + ".unity";
        public int buildIndex => m_Data?.BuildIndex ?? -1;
        public bool isLoaded => m_Data != null && m_Data.Loaded;
        /// <summary>
        /// Always false in this stub, whereas Unity reports whether the scene has unsaved edits.
        /// </summary>
        public bool isDirty => false;
        public bool IsValid() => m_Data != null;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            var d = m_Data;
            // An invalid scene gives an empty array in this stub, unlike Unity, which throws an
            // ArgumentException for a scene that is not loaded.
            return d == null ? new GameObject[0] : GameObject.s_All.Where(g => !g.m_Destroyed && !g.m_IsAssetRoot && g.transform.parent == null && g.m_Scene == d).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> into) { into.Clear(); into.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public bool Equals(Scene o) => m_Data == o.m_Data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<(string name, Action build)> s_Builders = new List<(string, Action)>();
        static readonly List<Action> s_Pending = new List<Action>();
        static SceneData s_Active, s_Building, s_DontDestroy;
        static int s_NextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        // Stand-in: how the scene called sceneName is set up (its root objects, installers...). Re-registering replaces it.
        public static void RegisterSceneBuilder(string sceneName, Action build)
        {
            var i = s_Builders.FindIndex(b => b.name == sceneName);
            if (i >= 0) s_Builders[i] = (sceneName, build); else s_Builders.Add((sceneName, build));
        }
        public static bool HasSceneBuilder(string sceneName) => s_Builders.Any(b => b.name == sceneName);

        internal static SceneData DontDestroyScene => s_DontDestroy ??= new SceneData { Name = "DontDestroyOnLoad", Handle = --s_NextHandle, Loaded = true };
        internal static SceneData TargetScene => s_Building ?? ActiveData;
        static SceneData ActiveData
        {
            get
            {
                if (s_Active == null)
                {
                    s_Active = new SceneData { Name = "", Handle = ++s_NextHandle, Loaded = true };
                    s_Loaded.Add(s_Active);
                }
                return s_Active;
            }
        }

        public static int sceneCount => s_Loaded.Count;
        public static int loadedSceneCount => s_Loaded.Count(s => s.Loaded);
        public static int sceneCountInBuildSettings => s_Builders.Count;
        public static Scene GetActiveScene() => new Scene(ActiveData);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || !s_Loaded.Contains(scene.Data)) return false;
            var old = GetActiveScene();
            s_Active = scene.Data;
            if (old != scene) Raise(() => activeSceneChanged?.Invoke(old, scene));
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.Name == name));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(s_Loaded.FirstOrDefault(s => s.BuildIndex == index));

        static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < s_Builders.Count ? s_Builders[buildIndex].name : null;
        static bool Known(string name, string what)
        {
            if (s_Builders.Any(b => b.name == name)) return true;
            Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
            return false;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int buildIndex) => LoadScene(NameOf(buildIndex) ?? buildIndex.ToString(), LoadSceneMode.Single);
        public static void LoadScene(int buildIndex, LoadSceneMode mode) => LoadScene(NameOf(buildIndex) ?? buildIndex.ToString(), mode);
        /// <summary>
        /// Inside a frame the load is still pending, so the lookup by name finds no scene or an
        /// older scene of that name, whereas Unity returns the scene being loaded, valid but not
        /// yet loaded; localPhysicsMode is ignored here.
        /// </summary>
        public static Scene LoadScene(string sceneName, LoadSceneParameters p) { LoadScene(sceneName, p.loadSceneMode); return GetSceneByName(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Like Unity, a load asked for during a frame happens at the start of the next one.
            if (!Known(sceneName, "load")) return;
            // Outside a frame the load runs at once, so sceneLoaded fires before LoadScene
            // returns, unlike Unity, which always loads the scene in the next frame.
            if (EngineLoop.InFrame) s_Pending.Add(() => Load(sceneName, mode)); else Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int buildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(NameOf(buildIndex) ?? buildIndex.ToString(), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters p) => LoadSceneAsync(sceneName, p.loadSceneMode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName, "load")) return null;
            var op = new AsyncOperation();
            void Try()
            {
                if (!op.allowSceneActivation) { op.progress = 0.9f; s_Pending.Add(Try); return; }
                Load(sceneName, mode);
                op.Complete();
            }
            s_Pending.Add(Try);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int buildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(buildIndex));
        /// <summary>
        /// The options are ignored here, so UnloadAllEmbeddedSceneObjects has no effect, unlike in
        /// Unity.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || !s_Loaded.Contains(scene.Data)) { Debug.LogError("Scene to unload is invalid"); return null; }
            if (s_Loaded.Count == 1) { Debug.LogWarning("Unloading the last loaded scene is not supported."); return null; }
            var op = new AsyncOperation();
            s_Pending.Add(() => { Unload(scene.Data); op.Complete(); });
            return op;
        }

        // Stand-in: moves a root object into another scene.
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null || !scene.IsValid()) { Debug.LogError("MoveGameObjectToScene: only root GameObjects can be moved to a valid scene."); return; }
            go.m_Scene = scene.Data;
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Loaded.ToArray()) Unload(s);
            var data = new SceneData { Name = name, Handle = ++s_NextHandle, BuildIndex = s_Builders.FindIndex(b => b.name == name) };
            s_Loaded.Add(data);
            var prevBuilding = s_Building;
            s_Building = data;
            if (mode == LoadSceneMode.Single) { s_Active = data; Time.s_LevelLoad = Time.s_Time; }
            try { s_Builders.First(b => b.name == name).build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building = prevBuilding; }
            data.Loaded = true;
            var scene = new Scene(data);
            Raise(() => sceneLoaded?.Invoke(scene, mode));
            if (mode == LoadSceneMode.Single) Raise(() => activeSceneChanged?.Invoke(default, scene));
        }

        static void Unload(SceneData data)
        {
            foreach (var go in new Scene(data).GetRootGameObjects()) Lifecycle.DestroyNow(go);
            data.Loaded = false;
            s_Loaded.Remove(data);
            if (s_Active == data) s_Active = s_Loaded.FirstOrDefault();
            var scene = new Scene(data);
            Raise(() => sceneUnloaded?.Invoke(scene));
        }

        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0) return;
            var now = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var a in now) a();
        }

        static void Raise(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_Loaded.Clear();
            s_Active = null; s_Building = null; s_DontDestroy = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
