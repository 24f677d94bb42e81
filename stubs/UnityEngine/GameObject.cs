// Engine stand-in: GameObject (components, active state, tags, layers, scene membership, Find, primitives).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true, m_registered;
        internal SceneData m_scene;   // null: a template (prefab) outside every scene

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_transform = new Transform();
            Attach(m_transform);
            if (inScene) SceneManager.Place(this, null);
        }

        internal void Attach(Component c) { c.m_gameObject = this; m_components.Add(c); }
        internal RectTransform MakeRectTransform()
        {
            if (m_transform is RectTransform rt) return rt;
            rt = new RectTransform();
            rt.TakeOver(m_transform);
            rt.m_gameObject = this;
            m_components[m_components.IndexOf(m_transform)] = rt;
            m_transform = rt;
            return rt;
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Unity logs an error for a layer outside 0 to 31, but this setter stores any int without
        /// a check.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Unity throws when a tag that is not defined in the project's tag list is set, but this
        /// stub stores any string, so CompareTag is plain string equality.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
        public Scene scene => m_scene == null ? default(Scene) : new Scene(m_scene.handle);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() => (T)(object)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform)) return MakeRectTransform();
            if (componentType == typeof(Transform)) return null;
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            var c = (Component)NewInstance(componentType);
            Attach(c);
            Lifecycle.Refresh(this, c);
            return c;
        }

        internal IEnumerable<Component> Live => m_components.Where(c => !c.m_destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => Live.Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.Live).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.Live).OfType<T>().ToArray();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type) => Ancestors(false).SelectMany(g => g.Live).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => Ancestors(includeInactive).SelectMany(g => g.Live).OfType<T>().ToArray();

        // Unity skips inactive objects in these searches unless asked (the object itself counts when searching children of it).
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform c in m_transform.m_children.ToArray())
                foreach (var g in c.gameObject.Tree(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        // Primitives: an object with the named collider and a mesh renderer, where those stand-ins exist.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            string collider = type == PrimitiveType.Sphere ? "SphereCollider" : type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? "CapsuleCollider" : type == PrimitiveType.Plane || type == PrimitiveType.Quad ? "MeshCollider" : "BoxCollider";
            foreach (var n in new[] { "MeshFilter", "MeshRenderer", collider })
            {
                // Unity always adds a mesh filter, a mesh renderer and the collider, but here a
                // component whose class is not defined in this assembly is skipped, so a primitive
                // can end up with fewer components.
                var t = typeof(GameObject).Assembly.GetType("UnityEngine." + n);
                if (t != null) go.AddComponent(t);
            }
            return go;
        }
    }
}
