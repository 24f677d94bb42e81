// Engine stand-in: UnityEngine.Object (null after Destroy, Instantiate as a copy of Unity's serialized fields, Find), ScriptableObject, TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        int m_id;
        string m_name;
        internal bool m_destroyed, m_destroyPending;

        public Object() { }

        public string name
        {
            get { return this is Component c && !ReferenceEquals(c.m_gameObject, null) ? c.m_gameObject.name : m_name; }
            set { if (this is Component c && !ReferenceEquals(c.m_gameObject, null)) c.m_gameObject.name = value; else m_name = value; }
        }
        public int GetInstanceID() => m_id != 0 ? m_id : (m_id = -(++s_nextId) * 2);
        public override int GetHashCode() => GetInstanceID();
        public override bool Equals(object other) => other == null ? m_destroyed : other is Object o && this == o;
        public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // ---- destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            Lifecycle.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Lifecycle.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) SceneManagement.SceneManager.MoveToDontDestroy(go.transform.root.gameObject);
        }

        // ---- find ----
        public static T FindObjectOfType<T>() => (T)(object)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Lifecycle.FindAll(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() => Lifecycle.FindAll(typeof(T)).Cast<T>().ToArray();

        // ---- instantiate ----
        public static Object Instantiate(Object original) => Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

        static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)NewInstance(so.GetType());
                copy.name = so.name + "(Clone)";
                CopyFields(so, copy, map);
                Lifecycle.ScriptableCreated(copy);
                return copy;
            }
            if (original is TextAsset ta) return new TextAsset(ta.bytes) { name = ta.name + "(Clone)" };
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) { var o = NewInstance(original.GetType()); o.name = original.name + "(Clone)"; CopyFields(original, o, map); return o; }
            GameObject root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
            Transform t = root.transform, st = srcGo.transform;
            t.position = pos ?? st.position; t.rotation = rot ?? st.rotation;
            SceneManagement.SceneManager.Place(root, null);
            Lifecycle.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            map[src] = go;
            go.layer = src.layer; go.tag = src.tag; go.m_activeSelf = src.m_activeSelf;
            Transform st = src.transform, t = go.transform;
            foreach (var c in src.m_components)
            {
                if (c is Transform) continue;
                var nc = (Component)NewInstance(c.GetType());
                go.Attach(nc);
                map[c] = nc;
            }
            if (st is RectTransform srt)
            {
                var rt = go.MakeRectTransform();
                rt.CopyRect(srt);
            }
            map[st] = go.transform;
            go.transform.CopyLocal(st);
            foreach (Transform child in st.m_children.ToArray())
                CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        internal static Object NewInstance(Type type)
        {
            // the parameterless ctor; else the shortest one with default arguments (its field initializers run); else none
            var ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor != null)
                try
                {
                    return (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsArray ? Array.CreateInstance(p.ParameterType.GetElementType(), 0)
                        : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
                }
                catch (TargetInvocationException) when (ctor.GetParameters().Length > 0) { }
            return (Object)RuntimeHelpers.GetUninitializedObject(type);
        }

        // Unity's serialization rules: public or [SerializeField] fields of serializable types; engine types copy all their own fields.
        static readonly Assembly s_engine = typeof(Object).Assembly;
        static readonly HashSet<Type> s_coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (f.DeclaringType.Assembly == s_engine) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object) && !s_coreTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in Fields(src.GetType()))
                if (IsSerialized(f) && TryCloneValue(f.GetValue(src), f.DeclaringType.Assembly == s_engine, map, depth, out object v)) f.SetValue(dst, v);
        }

        static bool TryCloneValue(object v, bool engine, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            if (v == null || v is string || v is Delegate) return true;
            Type t = v.GetType();
            if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
            if (t.IsValueType) { if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly) CopyFields(v, v, map, depth + 1); return true; }   // a boxed copy: its class fields copied too
            if (depth > 7) return false;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) if (TryCloneValue(arr.GetValue(i), engine, map, depth + 1, out var e)) na.SetValue(e, i);
                r = na; return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) nl.Add(TryCloneValue(item, engine, map, depth + 1, out var e) ? e : null);
                r = nl; return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is IDictionary) || t.Assembly == s_engine)
            {
                object n = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map, depth + 1);
                r = n; return true;
            }
            return engine;
        }
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)NewInstance(type);
            so.name = "";
            Lifecycle.ScriptableCreated(so);
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public byte[] bytes => m_bytes;
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }
}
