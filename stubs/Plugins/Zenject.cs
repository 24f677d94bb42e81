// Library replacement: Zenject (dependency injection), only what src calls: bindings, injection, lists, single instances, new components, memory pools, 5.x signals, MonoInstaller, SceneContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public bool Optional { get; set; }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    /// <summary>One Bind line: the contract asked for, the concrete type made, how it is made and whether it is shared.</summary>
    public class Binder
    {
        internal Type ContractType, ConcreteType;
        internal object Instance;
        internal Func<DiContainer, object> Factory;
        internal bool OnNewGameObject, Single, IsNonLazy;
        internal Transform Parent;

        public Binder To<TConcrete>() { ConcreteType = typeof(TConcrete); return this; }
        public Binder FromInstance(object instance) { Instance = instance; return this; }
        public Binder FromNewComponentOnNewGameObject() { OnNewGameObject = true; return this; }
        public Binder UnderTransform(Transform parent) { Parent = parent; return this; }
        /// <summary>One instance per concrete type in this container, whichever contract asks for it.</summary>
        public Binder AsSingle() { Single = true; return this; }
        public Binder NonLazy() { IsNonLazy = true; return this; }
    }

    public class MemoryPoolBinder<TItem, TPool> where TItem : Component where TPool : MonoMemoryPool<TItem>
    {
        readonly Binder _binder;
        int _initialSize;

        internal MemoryPoolBinder(Binder binder) { _binder = binder; }

        public MemoryPoolBinder<TItem, TPool> WithInitialSize(int size) { _initialSize = size; return this; }

        public MemoryPoolBinder<TItem, TPool> FromComponentInNewPrefab(GameObject prefab)
        {
            _binder.Factory = c =>
            {
                var pool = (TPool)c.Instantiate(typeof(TPool));
                pool.Setup(() => c.InstantiatePrefabForComponent<TItem>(prefab), _initialSize);
                return pool;
            };
            return this;
        }
    }

    public class DiContainer
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        readonly DiContainer _parent;
        readonly List<Binder> _bindings = new List<Binder>();
        readonly Dictionary<Type, object> _singles = new Dictionary<Type, object>();

        public DiContainer() { }
        public DiContainer(DiContainer parent) { _parent = parent; }

        public Binder Bind<TContract>() { return Bind(typeof(TContract)); }

        internal Binder Bind(Type contract)
        {
            var binder = new Binder { ContractType = contract, ConcreteType = contract };
            _bindings.Add(binder);
            return binder;
        }

        public MemoryPoolBinder<TItem, TPool> BindMemoryPool<TItem, TPool>() where TItem : Component where TPool : MonoMemoryPool<TItem>
        {
            return new MemoryPoolBinder<TItem, TPool>(Bind<TPool>().AsSingle());
        }

        /// <summary>Zenject 5.x: a signal is one shared instance of its class in the container.</summary>
        public Binder DeclareSignal<TSignal>() { return Bind<TSignal>().AsSingle(); }

        public T Resolve<T>() { return (T)Resolve(typeof(T)); }

        public object Resolve(Type type)
        {
            object result;
            if (!TryResolve(type, out result))
                throw new ZenjectException("Unable to resolve type " + type.FullName);
            return result;
        }

        /// <summary>DiContainer is this container; List&lt;T&gt; gets every binding of T (here, then the parents) in order.</summary>
        bool TryResolve(Type type, out object result)
        {
            result = this;
            if (type == typeof(DiContainer)) return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                var item = type.GetGenericArguments()[0];
                for (var c = this; c != null; c = c._parent)
                    foreach (var b in c._bindings.Where(b => b.ContractType == item).ToList())
                        list.Add(c.GetInstance(b));
                result = list;
                return true;
            }
            for (var c = this; c != null; c = c._parent)
            {
                var b = c._bindings.FirstOrDefault(x => x.ContractType == type);
                if (b != null)
                {
                    result = c.GetInstance(b);
                    return true;
                }
            }
            result = null;
            return false;
        }

        object GetInstance(Binder b)
        {
            if (b.Instance != null) return b.Instance;
            object obj;
            if (b.Single && _singles.TryGetValue(b.ConcreteType, out obj)) return obj;
            obj = b.Factory != null ? b.Factory(this)
                : b.OnNewGameObject ? NewComponentOnNewGameObject(b.ConcreteType, b.Parent)
                : Instantiate(b.ConcreteType);
            if (b.Single) _singles[b.ConcreteType] = obj;
            return obj;
        }

        public T Instantiate<T>() { return (T)Instantiate(typeof(T)); }

        /// <summary>Constructor injection (the [Inject] constructor, else the one with fewest parameters, private ones too), then member injection.</summary>
        public object Instantiate(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                ?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            var obj = ctor == null ? Activator.CreateInstance(type) : ctor.Invoke(ctor.GetParameters().Select(ResolveParameter).ToArray());
            Inject(obj);
            return obj;
        }

        object ResolveParameter(ParameterInfo p)
        {
            object value;
            if (TryResolve(p.ParameterType, out value)) return value;
            if (p.HasDefaultValue) return p.DefaultValue;
            if (IsOptional(p.GetCustomAttribute<InjectAttribute>())) return null;
            throw new ZenjectException("Unable to resolve type " + p.ParameterType.FullName + " for parameter " + p.Name + " of " + p.Member.DeclaringType.FullName);
        }

        static bool IsOptional(InjectAttribute attr) { return attr != null && attr.Optional; }

        /// <summary>Fills [Inject] fields and properties, then calls [Inject] methods, base classes first.</summary>
        public void Inject(object obj)
        {
            var chain = new List<Type>();
            for (var t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(Members))
                {
                    var attr = f.GetCustomAttribute<InjectAttribute>();
                    object value;
                    if (attr == null) continue;
                    if (TryResolve(f.FieldType, out value)) f.SetValue(obj, value);
                    else if (!attr.Optional) throw new ZenjectException("Unable to resolve type " + f.FieldType.FullName + " for field " + f.Name + " of " + t.FullName);
                }
                foreach (var p in t.GetProperties(Members))
                {
                    var attr = p.GetCustomAttribute<InjectAttribute>();
                    object value;
                    if (attr == null) continue;
                    if (TryResolve(p.PropertyType, out value)) p.SetValue(obj, value);
                    else if (!attr.Optional) throw new ZenjectException("Unable to resolve type " + p.PropertyType.FullName + " for property " + p.Name + " of " + t.FullName);
                }
            }
            foreach (var t in chain)
                foreach (var m in t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                    m.Invoke(obj, m.GetParameters().Select(ResolveParameter).ToArray());
        }

        public void InjectGameObject(GameObject gameObject)
        {
            foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(behaviour);
        }

        /// <summary>Adds the component and injects it (its Awake has already run, as in Zenject).</summary>
        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.AddComponent<T>();
            Inject(component);
            return component;
        }

        /// <summary>A new object named after the type, inactive while the component is added and injected, so Awake comes after injection.</summary>
        Component NewComponentOnNewGameObject(Type type, Transform parent)
        {
            var go = new GameObject(type.Name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            var component = go.AddComponent(type);
            Inject(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>Copies the prefab with it inactive, injects the copy's behaviours, then gives it the prefab's active state.</summary>
        internal T InstantiatePrefabForComponent<T>(GameObject prefab) where T : Component
        {
            var wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            var go = Object.Instantiate(prefab);
            prefab.SetActive(wasActive);
            InjectGameObject(go);
            go.SetActive(wasActive);
            return go.GetComponentInChildren<T>(true);
        }

        internal void ResolveNonLazy()
        {
            foreach (var b in _bindings.Where(b => b.IsNonLazy).ToList())
                GetInstance(b);
        }

        /// <summary>Disposes the instances made for this container's IDisposable bindings.</summary>
        internal void DisposeAll()
        {
            foreach (var b in _bindings.Where(b => b.ContractType == typeof(IDisposable)))
            {
                var obj = b.Instance;
                if (obj != null || _singles.TryGetValue(b.ConcreteType, out obj))
                    ((IDisposable)obj).Dispose();
            }
        }
    }

    public class MonoInstaller : MonoBehaviour
    {
        [Inject]
        protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    /// <summary>Put beside components of a scene to bind each of them, as its own type, in the scene's container.</summary>
    public class ZenjectBinding : MonoBehaviour
    {
        public Component[] Components = new Component[0];
    }

    /// <summary>
    /// On Awake: a container whose parent is the container of the last SceneContext still alive (so an additive scene sees the
    /// bindings of the scene that loaded it); runs the Installers (if none are set, every MonoInstaller of its scene) and the
    /// ZenjectBindings; makes the NonLazy instances; then injects every MonoBehaviour that was in its scene (inactive ones too).
    /// Build the scene's objects before adding the SceneContext, inactive if they must be injected before their Awake/OnEnable.
    /// OnDestroy disposes the IDisposable bindings.
    /// </summary>
    public class SceneContext : MonoBehaviour
    {
        static readonly List<SceneContext> s_live = new List<SceneContext>();

        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        void Awake()
        {
            s_live.RemoveAll(c => !c);
            var parent = s_live.LastOrDefault();
            s_live.Add(this);
            Container = new DiContainer(parent != null ? parent.Container : null);

            var behaviours = gameObject.scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
            foreach (var binding in behaviours.OfType<ZenjectBinding>())
                foreach (var component in binding.Components)
                    Container.Bind(component.GetType()).FromInstance(component);
            var installers = Installers.Count > 0 ? Installers : behaviours.OfType<MonoInstaller>().ToList();
            foreach (var installer in installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            Container.ResolveNonLazy();
            foreach (var behaviour in behaviours)
                if (behaviour != this && !installers.Contains(behaviour as MonoInstaller))
                    Container.Inject(behaviour);
        }

        void OnDestroy()
        {
            s_live.Remove(this);
            if (Container != null) Container.DisposeAll();
        }
    }

    /// <summary>Zenject's MonoMemoryPool: items start inactive, Spawn activates one (a new one when none is free), Despawn deactivates it.</summary>
    public class MonoMemoryPool<TValue> where TValue : Component
    {
        readonly Stack<TValue> _inactive = new Stack<TValue>();
        Func<TValue> _factory;

        internal void Setup(Func<TValue> factory, int initialSize)
        {
            _factory = factory;
            for (int i = 0; i < initialSize; i++)
                _inactive.Push(Create());
        }

        TValue Create()
        {
            var item = _factory();
            item.gameObject.SetActive(false);
            return item;
        }

        public TValue Spawn()
        {
            var item = _inactive.Count > 0 ? _inactive.Pop() : Create();
            item.gameObject.SetActive(true);
            return item;
        }

        public void Despawn(TValue item)
        {
            item.gameObject.SetActive(false);
            _inactive.Push(item);
        }
    }

    /// <summary>Listener list shared by the 5.x signal classes.</summary>
    public abstract class SignalBase<TAction> where TAction : Delegate
    {
        readonly List<TAction> _listeners = new List<TAction>();

        public void Listen(TAction listener) { if (!_listeners.Contains(listener)) _listeners.Add(listener); }
        public void Unlisten(TAction listener) { _listeners.Remove(listener); }
        protected TAction[] Listeners { get { return _listeners.ToArray(); } }
    }

    public abstract class Signal<TParam1, TDerived> : SignalBase<Action<TParam1>> where TDerived : Signal<TParam1, TDerived>
    {
        public void Fire(TParam1 p1) { foreach (var l in Listeners) l(p1); }
    }

    public abstract class Signal<TParam1, TParam2, TDerived> : SignalBase<Action<TParam1, TParam2>> where TDerived : Signal<TParam1, TParam2, TDerived>
    {
        public void Fire(TParam1 p1, TParam2 p2) { foreach (var l in Listeners) l(p1, p2); }
    }

    public abstract class Signal<TParam1, TParam2, TParam3, TDerived> : SignalBase<Action<TParam1, TParam2, TParam3>> where TDerived : Signal<TParam1, TParam2, TParam3, TDerived>
    {
        public void Fire(TParam1 p1, TParam2 p2, TParam3 p3) { foreach (var l in Listeners) l(p1, p2, p3); }
    }
}
