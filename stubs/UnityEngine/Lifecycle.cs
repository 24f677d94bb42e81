// Engine stand-in: the script lifecycle (Awake, OnEnable, Start, Update..., OnDisable, OnDestroy) and the player loop that Engine.Frame runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }

        static readonly List<GameObject> s_objects = new List<GameObject>();        // every object in a scene, in creation order
        static readonly List<Behaviour> s_behaviours = new List<Behaviour>();       // every awoken behaviour, in Awake order
        static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> s_delayed = new List<KeyValuePair<float, Object>>();

        // ---- registry ----
        internal static void Register(GameObject go) { if (!go.m_registered) { go.m_registered = true; s_objects.Add(go); } }
        internal static IEnumerable<GameObject> SceneObjects() => s_objects.Where(g => !g.m_destroyed && g.m_scene != null && g.m_scene.loaded).ToArray();
        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type)) return SceneObjects().Where(g => g.activeInHierarchy).ToArray();
            var found = SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Live).Where(type.IsInstanceOfType).Cast<Object>();
            return found.Concat(s_scriptables.Where(s => !s.m_destroyed && type.IsInstanceOfType(s))).ToArray();
        }
        internal static void ScriptableCreated(ScriptableObject so)
        {
            s_scriptables.Add(so);
            Call(so, "Awake");
            Call(so, "OnEnable");
        }

        // ---- messages (found by reflection on the script's own classes, any access) ----
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly HashSet<Type> s_stop = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(object) };

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (s_methods.TryGetValue((type, name, args), out var m)) return m;
            for (Type t = type; m == null && t != null && !s_stop.Contains(t); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
            return s_methods[(type, name, args)] = m;
        }

        internal static object Call(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                object r = m.Invoke(target, args.Length == 0 ? null : args);
                if (r is IEnumerator e && target is MonoBehaviour mb && name == "Start") mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, target); }
            catch (Exception ex) { Debug.LogException(ex, target); }
            return null;
        }

        // ---- activation: bring every behaviour of the object's tree (or the one given) to its due state ----
        internal static void Refresh(GameObject go, Component only = null)
        {
            if (go.m_scene == null || go.m_destroyed) return;
            foreach (var c in only != null ? new[] { only } : go.m_components.ToArray())
            {
                if (!(c is Behaviour b) || b.m_destroyed) continue;
                if (!b.m_awoken && go.activeInHierarchy)
                {
                    b.m_awoken = true;
                    s_behaviours.Add(b);
                    Call(b, "Awake");
                }
                bool due = b.m_awoken && !b.m_destroyed && b.enabled && go.activeInHierarchy && !go.m_destroyed;
                if (due && !b.m_running) { b.m_running = true; Call(b, "OnEnable"); }
                else if (!due && b.m_running) { b.m_running = false; Call(b, "OnDisable"); }
                if (!go.activeInHierarchy && b is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            if (only == null)
                foreach (Transform child in go.m_transform.m_children.ToArray()) Refresh(child.gameObject);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) { s_delayed.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); return; }
            if (obj.m_destroyPending) return;
            obj.m_destroyPending = true;
            s_destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var b in go.Tree(true).SelectMany(g => g.m_components).OfType<Behaviour>().Where(b => b.m_running).ToArray())
                { b.m_running = false; Call(b, "OnDisable"); }
                DestroyTree(go);
                go.m_transform.SetParentRaw(null);
            }
            else if (obj is Component c) DestroyComponent(c);
            else if (obj is ScriptableObject so) { obj.m_destroyed = true; Call(so, "OnDisable"); Call(so, "OnDestroy"); s_scriptables.Remove(so); }
            else obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_destroyed) return;
            foreach (var c in go.m_components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.m_transform.m_children.ToArray()) DestroyTree(child.gameObject);
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c is Behaviour b)
            {
                if (b.m_running) { b.m_running = false; Call(b, "OnDisable"); }
                if (b.m_awoken) Call(b, "OnDestroy");
                s_behaviours.Remove(b);
            }
            if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
            c.m_destroyed = true;
            if (!(c is Transform)) c.m_gameObject.m_components.Remove(c);
        }

        internal static void FlushDestroys()
        {
            for (int i = s_delayed.Count - 1; i >= 0; i--)
                if (s_delayed[i].Key <= Time.time) { ScheduleDestroy(s_delayed[i].Value, 0f); s_delayed.RemoveAt(i); }
            while (s_destroyQueue.Count > 0)
            {
                var obj = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (FindMethod(owner.GetType(), method, 0) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called."); return; }
            var inv = new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat };
            (owner.m_invokes ??= new List<Invocation>()).Add(inv);
            s_invokes.Add(inv);
        }

        static void RunInvokes()
        {
            foreach (var inv in s_invokes.ToArray())
            {
                var o = inv.owner;
                if (o.m_destroyed || o.m_invokes == null || !o.m_invokes.Contains(inv)) { s_invokes.Remove(inv); continue; }
                if (inv.time > Time.time || !o.gameObject.activeInHierarchy) continue;
                if (inv.repeat > 0f) inv.time += inv.repeat;
                else { o.m_invokes.Remove(inv); s_invokes.Remove(inv); }
                Call(o, inv.method);
            }
        }

        // ---- the player loop ----
        static Behaviour[] Running() => s_behaviours.Where(b => b.m_running).ToArray();
        static void Each(string message) { foreach (var b in Running()) if (b.m_running && b.m_started && FindMethod(b.GetType(), message, 0) != null) Call(b, message); }

        static void RunStarts()
        {
            foreach (var b in Running())
                if (b.m_running && !b.m_started) { b.m_started = true; Call(b, "Start"); }
        }

        /// <summary>
        /// Unity also steps physics after each FixedUpdate and renders before the end of the frame,
        /// but no such step appears among the calls below.
        /// </summary>
        internal static void Frame()
        {
            Time.BeginFrame();
            SceneManagement.SceneManager.ProcessPending();
            RunStarts();
            while (Time.NextFixedStep())
            {
                Each("FixedUpdate");
                Coroutine.Resume(Coroutine.Phase.FixedUpdate);
            }
            Time.EndFixed();
            RunStarts();
            Each("Update");
            RunInvokes();
            Coroutine.Resume(Coroutine.Phase.Update);
            Each("LateUpdate");
            Coroutine.Resume(Coroutine.Phase.EndOfFrame);
            FlushDestroys();
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (var b in s_behaviours.ToArray()) if (!b.m_destroyed && b is MonoBehaviour && b.gameObject.activeInHierarchy) Call(b, message, args);
        }

        internal static void DestroyAll()
        {
            // OnDestroy handlers may make new objects (singletons): a few passes, then whatever is left counts as destroyed
            for (int pass = 0; pass < 4 && s_objects.Count > 0; pass++)
                foreach (var g in s_objects.Where(g => g.m_transform.m_parent == null).ToArray()) DestroyNow(g);
            foreach (var o in s_objects.SelectMany(g => g.m_components.Cast<Object>().Append(g)).Concat(s_behaviours).ToArray()) o.m_destroyed = true;
            foreach (var s in s_scriptables.ToArray()) DestroyNow(s);
            s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroyQueue.Clear(); s_delayed.Clear();
        }
    }
}
