// Engine stand-in: scenes by name. No scene files: a loaded scene holds what the host or a test puts in it (new objects go to the active scene).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public int handle;
        public string name;
        public bool loaded;
    }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        SceneData Data => SceneManager.Find(m_Handle);
        public int handle => m_Handle;
        public string name => Data?.name;
        public bool isLoaded => Data != null && Data.loaded;
        /// <summary>
        /// An unloaded or unknown scene gives an empty array here, whereas Unity throws an
        /// ArgumentException for a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() { var d = Data; return Lifecycle.SceneObjects().Where(g => g.m_scene == d && g.transform.parent == null).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        static readonly List<string> s_build = new List<string>();
        static readonly List<SceneData> s_scenes = new List<SceneData>();   // loaded scenes, in load order
        static readonly List<SceneData> s_all = new List<SceneData>();      // every scene made, so an unloaded one still has its name
        static readonly List<KeyValuePair<AsyncOperation, System.Action>> s_pending = new List<KeyValuePair<AsyncOperation, System.Action>>();
        static SceneData s_active, s_dontDestroy;
        static int s_nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>The stand-in's own: names the scenes "in the build", the ones LoadScene and LoadSceneAsync accept.</summary>
        public static void AddToBuild(params string[] names) { foreach (var n in names) if (!s_build.Contains(n)) s_build.Add(n); }

        internal static SceneData Find(int handle) => s_all.FirstOrDefault(s => s.handle == handle);
        public static Scene GetActiveScene() => new Scene(Active.handle);
        public static Scene GetSceneByName(string name) => new Scene(s_scenes.FirstOrDefault(s => s.name == name)?.handle ?? 0);
        public static bool SetActiveScene(Scene scene)
        {
            var d = Find(scene.handle);
            if (d == null || !d.loaded || d == s_dontDestroy) return false;
            if (d != s_active) { var old = s_active; s_active = d; Raise(activeSceneChanged, h => h(new Scene(old?.handle ?? 0), scene)); }
            return true;
        }

        // the active scene; an untitled one is made when objects are created before any load
        static SceneData Active => s_active ?? (s_active = AddScene("Untitled"));
        static SceneData AddScene(string name)
        {
            var d = new SceneData { handle = ++s_nextHandle, name = name, loaded = true };
            s_scenes.Add(d); s_all.Add(d);
            return d;
        }

        // ---- objects ----
        internal static void Place(GameObject go, Transform parent)
        {
            SceneData d = parent != null ? parent.gameObject.m_scene : Active;
            if (parent == null && go.m_scene != null && go.m_scene.loaded) d = go.m_scene;   // unparenting keeps the scene
            if (d == null && parent != null) return;   // under a template
            foreach (var g in go.Tree(true)) { g.m_scene = d; Lifecycle.Register(g); }
        }
        internal static void MoveToDontDestroy(GameObject root)
        {
            if (s_dontDestroy == null) s_all.Add(s_dontDestroy = new SceneData { handle = ++s_nextHandle, name = "DontDestroyOnLoad", loaded = true });
            if (root.m_scene != null) foreach (var g in root.Tree(true)) g.m_scene = s_dontDestroy;
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            var d = Find(scene.handle);
            if (go == null || d == null || go.transform.parent != null) { Debug.LogError("MoveGameObjectToScene: the object must be a root object and the scene loaded."); return; }
            foreach (var g in go.Tree(true)) g.m_scene = d;
        }

        // ---- loading: takes effect at the start of the next frame, as in Unity ----
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (LoadSceneAsync(sceneName, mode) == null) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // An unknown name gives null here with nothing logged. Unity's LoadSceneAsync also
            // logs an error, which this stub leaves to LoadScene.
            if (!s_build.Contains(sceneName) && !AssetBundle.HoldsScene(sceneName)) return null;
            // Progress is a fixed 0.9 from the start and the whole load runs at once in
            // ProcessPending. In Unity, progress climbs from 0 while the scene loads.
            var op = new AsyncOperation { m_progress = 0.9f };
            s_pending.Add(new KeyValuePair<AsyncOperation, System.Action>(op, () => Load(sceneName, mode)));
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = Find(scene.handle);
            if (d == null || !d.loaded || d == s_dontDestroy) return null;
            // Progress stays fixed at 0.5 until ProcessPending runs the unload, unlike Unity,
            // where it rises as the unload proceeds.
            var op = new AsyncOperation { m_progress = 0.5f };
            s_pending.Add(new KeyValuePair<AsyncOperation, System.Action>(op, () => Unload(d)));
            return op;
        }

        internal static void ProcessPending()
        {
            foreach (var kv in s_pending.ToArray())
            {
                if (!kv.Key.allowSceneActivation) continue;
                s_pending.Remove(kv);
                kv.Value();
                kv.Key.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_scenes.ToArray()) Unload(s);
            var d = AddScene(name);
            if (mode == LoadSceneMode.Single || s_active == null) SetActiveScene(new Scene(d.handle));
            Raise(sceneLoaded, h => h(new Scene(d.handle), mode));
        }

        static void Unload(SceneData d)
        {
            if (!d.loaded) return;
            foreach (var g in Lifecycle.SceneObjects().Where(g => g.m_scene == d && g.transform.parent == null).ToArray()) Lifecycle.DestroyNow(g);
            d.loaded = false;
            s_scenes.Remove(d);
            if (s_active == d) s_active = s_scenes.FirstOrDefault();
            Raise(sceneUnloaded, h => h(new Scene(d.handle)));
        }

        // a handler's exception is logged, as the player does, and the other handlers still run
        static void Raise<T>(T handlers, System.Action<T> call) where T : System.Delegate
        {
            if (handlers != null)
                foreach (T h in handlers.GetInvocationList())
                    try { call(h); } catch (System.Exception ex) { Debug.LogException(ex); }
        }

        internal static void Reset()
        {
            s_scenes.Clear(); s_all.Clear(); s_pending.Clear(); s_active = s_dontDestroy = null;
            AssetBundle.Reset();
        }
    }
}
