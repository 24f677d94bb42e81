// Engine stand-in: Component, Behaviour (enabled runs OnEnable/OnDisable), MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        public Component() { }
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.m_transform;
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public Component GetComponentInParent(Type type) => m_gameObject.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>() => m_gameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_gameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool m_disabled;
        internal bool m_awoken, m_started, m_running;   // Awake called; Start called; between OnEnable and OnDisable
        public Behaviour() { }
        public bool enabled
        {
            get => !m_disabled;
            set { if (m_disabled != value) return; m_disabled = !value; if (m_gameObject != null) Lifecycle.Refresh(m_gameObject, this); }
        }
        public bool isActiveAndEnabled => !m_disabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> m_coroutines = new List<Coroutine>();
        internal List<Lifecycle.Invocation> m_invokes = new List<Lifecycle.Invocation>();
        public MonoBehaviour() { }

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_gameObject.m_scene == null)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            (m_coroutines ??= new List<Coroutine>()).Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Lifecycle.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) foreach (var c in m_coroutines?.Where(c => c.m_root == routine).ToArray() ?? new Coroutine[0]) c.Stop(); }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopAllCoroutines() { foreach (var c in m_coroutines?.ToArray() ?? new Coroutine[0]) c.Stop(); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Lifecycle.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => m_invokes?.Clear();
    }
}
