// Replacement for Zenject: DiContainer (bindings, resolution, scopes, injection of fields/properties/methods/constructors, instantiation).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal enum BindScope { Unset, Transient, Single, Cached }
    internal enum FromKind { New, NewComponentOnNewGameObject, PrefabResource, ScriptableObjectResource, Method }

    internal class BindInfo
    {
        public static readonly object NotFound = new object();
        public Type[] Contracts;
        public Type Concrete;
        public FromKind From;
        public BindScope Scope;
        public Func<InjectContext, object> Method;
        public object Key;
        public string Resource;
        public object[] Arguments;
        public BindingCondition Condition;
        public bool NonLazy;
        public Delegate PoolFactory;
        public bool HasCache;
        public object Cache;
    }

    public class DiContainer
    {
        readonly Dictionary<Type, List<BindInfo>> bindings = new Dictionary<Type, List<BindInfo>>();
        readonly List<BindInfo> allBindings = new List<BindInfo>();
        readonly Dictionary<(Type, object), object> singletons = new Dictionary<(Type, object), object>();
        readonly HashSet<object> creating = new HashSet<object>();
        readonly HashSet<object> injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        int depth;

        // ---- binding ----

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>() => new ConcreteIdBinderGeneric<TContract>(AddBinding(typeof(TContract)));

        public ConcreteIdBinderNonGeneric Bind(params Type[] contractTypes) => new ConcreteIdBinderNonGeneric(AddBinding(contractTypes));

        public ScopeConditionCopyNonLazyBinder BindInstance<TContract>(TContract instance) => new ConcreteIdBinderGeneric<TContract>(AddBinding(typeof(TContract))).FromInstance(instance);

        /// <summary>Binds the pool class once per container (cached); its items come from Instantiate&lt;TItem&gt; (injected) unless FromMethod is given.</summary>
        public MemoryPoolInitialSizeBinder<TItem> BindMemoryPool<TItem, TPool>() where TPool : MemoryPoolBase<TItem>
        {
            var info = AddBinding(typeof(TPool));
            info.Scope = BindScope.Cached;
            info.From = FromKind.Method;
            info.Method = ctx =>
            {
                var pool = (TPool)Instantiate(typeof(TPool));
                pool.Setup(this, (Func<DiContainer, TItem>)info.PoolFactory);
                return pool;
            };
            return new MemoryPoolInitialSizeBinder<TItem>(info);
        }

        BindInfo AddBinding(params Type[] contracts)
        {
            if (contracts.Length == 0) throw new ZenjectException("Bind needs at least one type");
            var info = new BindInfo { Contracts = contracts, Concrete = contracts[0] };
            foreach (var c in contracts)
            {
                if (!bindings.TryGetValue(c, out var list)) bindings[c] = list = new List<BindInfo>();
                list.Add(info);
            }
            allBindings.Add(info);
            return info;
        }

        public bool HasBinding<TContract>() => HasBinding(typeof(TContract));

        public bool HasBinding(Type contractType)
        {
            var ctx = new InjectContext { Container = this, MemberType = contractType };
            return bindings.TryGetValue(contractType, out var list) && list.Any(b => b.Condition == null || b.Condition(ctx));
        }

        // ---- resolving ----

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));

        public object Resolve(Type contractType) => Resolve(new InjectContext { Container = this, MemberType = contractType });

        internal object Resolve(InjectContext ctx)
        {
            TryResolve(ctx, out var value);
            return value;
        }

        /// <summary>False only for an optional member with nothing to give; a missing required binding, or several matches, throw.</summary>
        internal bool TryResolve(InjectContext ctx, out object value)
        {
            var type = ctx.MemberType;
            value = null;
            if (type == typeof(DiContainer)) { value = this; return true; }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Lazy<>))
            {
                value = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { ctx.WithType(type, false) }, null);
                return true;
            }
            var matches = bindings.TryGetValue(type, out var list) ? list.Where(b => b.Condition == null || b.Condition(ctx)).ToList() : new List<BindInfo>();
            if (matches.Count > 1)
            {
                var conditional = matches.Where(b => b.Condition != null).ToList();
                if (conditional.Count != 1)
                    throw new ZenjectException($"Found multiple matches when only one was expected for type '{Describe(type)}' while building object with type '{Describe(ctx.ObjectType)}' (member '{ctx.MemberName}')");
                matches = conditional;
            }
            if (matches.Count == 0)
            {
                if (ctx.Optional) return false;
                throw new ZenjectException($"Unable to resolve type '{Describe(type)}' while building object with type '{Describe(ctx.ObjectType)}' (member '{ctx.MemberName}')");
            }
            value = Provide(matches[0], ctx);
            if (value != BindInfo.NotFound) return true;
            value = null;
            return false;
        }

        object Provide(BindInfo b, InjectContext ctx)
        {
            object key = b.Scope == BindScope.Single ? (b.Concrete, b.Key ?? (object)b.From + b.Resource) : b.Scope == BindScope.Cached ? b : null;
            if (b.Scope == BindScope.Cached && b.HasCache) return b.Cache;
            if (b.Scope == BindScope.Single && singletons.TryGetValue(((Type, object))key, out var single)) return single;
            if (key != null && !creating.Add(key)) throw new ZenjectException($"Circular dependency while creating '{Describe(b.Concrete)}'");
            depth++;
            try
            {
                if (depth > 500) throw new ZenjectException($"Dependency chain too deep while creating '{Describe(b.Concrete)}' (circular transient bindings?)");
                object instance;
                Action finish;
                try { instance = Create(b, ctx, out finish); }
                finally { if (key != null) creating.Remove(key); }
                if (instance == BindInfo.NotFound) return instance;
                if (b.Scope == BindScope.Single) singletons[((Type, object))key] = instance;
                else if (b.Scope == BindScope.Cached) { b.Cache = instance; b.HasCache = true; }
                finish?.Invoke();
                return instance;
            }
            finally { depth--; }
        }

        /// <summary>Makes the instance; member injection and activation go in finish, run after a singleton is cached, so field cycles resolve.</summary>
        object Create(BindInfo b, InjectContext ctx, out Action finish)
        {
            finish = null;
            var args = b.Arguments?.ToList() ?? new List<object>();
            switch (b.From)
            {
                case FromKind.Method:
                    return b.Method(ctx);
                case FromKind.New:
                {
                    var obj = CreateUninjected(b.Concrete, args);
                    finish = () => { Inject(obj, args); CheckArgs(obj.GetType(), args); };
                    return obj;
                }
                case FromKind.NewComponentOnNewGameObject:
                {
                    var go = new GameObject(b.Concrete.Name);
                    go.SetActive(false);
                    var comp = go.AddComponent(b.Concrete);
                    finish = () => { Inject(comp, args); CheckArgs(b.Concrete, args); go.SetActive(true); };
                    return comp;
                }
                case FromKind.PrefabResource:
                {
                    var prefab = Resources.Load<GameObject>(b.Resource);
                    if (prefab == null) throw new ZenjectException($"Could not find prefab resource '{b.Resource}' for '{Describe(b.Concrete)}'");
                    var go = CloneInactive(prefab, null, out var active);
                    var comp = go.GetComponentsInChildren(b.Concrete, true).FirstOrDefault();
                    if (comp == null) throw new ZenjectException($"Prefab resource '{b.Resource}' has no component of type '{Describe(b.Concrete)}'");
                    finish = () => { InjectGameObject(go); go.SetActive(active); };
                    return comp;
                }
                case FromKind.ScriptableObjectResource:
                {
                    var asset = Resources.Load(b.Resource, b.Concrete);
                    if (asset == null) throw new ZenjectException($"Could not find ScriptableObject resource '{b.Resource}' of type '{Describe(b.Concrete)}'");
                    finish = () => Inject(asset);
                    return asset;
                }
            }
            throw new ZenjectException("Unknown binding kind " + b.From);
        }

        /// <summary>Creates every NonLazy binding, in binding order.</summary>
        internal void ResolveRoots()
        {
            // A NonLazy scene-object binding whose object this scene lacks creates nothing.
            foreach (var b in allBindings.Where(b => b.NonLazy).ToList())
                Provide(b, new InjectContext { Container = this, MemberType = b.Contracts[0], Optional = "hierarchy".Equals(b.Key) });
        }

        // ---- instantiating ----

        public T Instantiate<T>() => (T)Instantiate(typeof(T), null);
        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Instantiate(typeof(T), extraArgs);
        public object Instantiate(Type concreteType) => Instantiate(concreteType, null);

        /// <summary>Constructor injection, then fields, properties and [Inject] methods; extra arguments fill members by type first. ScriptableObjects are created with CreateInstance; components are refused.</summary>
        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs)
        {
            var args = extraArgs?.ToList() ?? new List<object>();
            var obj = CreateUninjected(concreteType, args);
            Inject(obj, args);
            CheckArgs(concreteType, args);
            return obj;
        }

        object CreateUninjected(Type type, List<object> args)
        {
            if (type.IsAbstract || type.IsInterface) throw new ZenjectException($"Cannot instantiate abstract type '{Describe(type)}'");
            if (typeof(Component).IsAssignableFrom(type)) throw new ZenjectException($"'{Describe(type)}' is a component: use InstantiateComponent or a GameObject binding");
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            var ctor = InjectInfo.Get(type).Constructor;
            if (ctor == null) return Activator.CreateInstance(type);
            var ps = ctor.GetParameters();
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                values[i] = ResolveParameter(ps[i], new InjectContext { Container = this, ObjectType = type }, args);
            return Call(() => ctor.Invoke(values));
        }

        static void CheckArgs(Type type, List<object> args)
        {
            if (args.Count > 0) throw new ZenjectException($"Passed unnecessary parameters when injecting into type '{Describe(type)}': {string.Join(", ", args.Select(a => a?.GetType().Name ?? "null"))}");
        }

        /// <summary>AddComponent first (Awake and OnEnable run on an active GameObject), then injection.</summary>
        public T InstantiateComponent<T>(GameObject gameObject) where T : Component => (T)InstantiateComponent(typeof(T), gameObject);

        public Component InstantiateComponent(Type componentType, GameObject gameObject)
        {
            var comp = gameObject.AddComponent(componentType);
            Inject(comp);
            return comp;
        }

        /// <summary>Clones the prefab while it is deactivated, injects every MonoBehaviour of the clone, then activates it as the prefab was.</summary>
        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefab(prefab, null);

        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform)
        {
            var source = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (source == null) throw new ZenjectException("InstantiatePrefab needs a GameObject or component prefab");
            var go = CloneInactive(source, parentTransform, out var active);
            InjectGameObject(go);
            go.SetActive(active);
            return go;
        }

        public GameObject InstantiatePrefabResource(string resourcePath, Transform parentTransform = null)
        {
            var prefab = Resources.Load<GameObject>(resourcePath);
            if (prefab == null) throw new ZenjectException($"Could not find prefab resource '{resourcePath}'");
            return InstantiatePrefab(prefab, parentTransform);
        }

        public T InstantiatePrefabResourceForComponent<T>(string resourcePath)
        {
            var go = InstantiatePrefabResource(resourcePath);
            var comp = go.GetComponentsInChildren(typeof(T), true).FirstOrDefault();
            if (comp == null) throw new ZenjectException($"Prefab resource '{resourcePath}' has no component of type '{Describe(typeof(T))}'");
            return (T)(object)comp;
        }

        static GameObject CloneInactive(GameObject prefab, Transform parent, out bool active)
        {
            active = prefab.activeSelf;
            prefab.SetActive(false);
            try { return parent != null ? Object.Instantiate(prefab, parent) : Object.Instantiate(prefab); }
            finally { prefab.SetActive(active); }
        }

        void InjectGameObject(GameObject go)
        {
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true)) Inject(mb);
        }

        // ---- scene ----

        internal static IEnumerable<Component> SceneComponents(Type type, bool includeInactive) =>
            SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren(type, includeInactive));

        /// <summary>The scene's MonoBehaviours as a context finds them when it starts (inactive ones included).</summary>
        internal static List<MonoBehaviour> SceneMonoBehaviours() => SceneComponents(typeof(MonoBehaviour), true).Cast<MonoBehaviour>().ToList();

        /// <summary>Injects those of the given objects still alive that this container has not injected yet.</summary>
        internal void InjectAll(IEnumerable<MonoBehaviour> queue)
        {
            foreach (var mb in queue)
                if (mb != null && !injected.Contains(mb)) Inject(mb);
        }

        // ---- injecting ----

        /// <summary>Injects fields and properties (most derived class first), then runs [Inject] methods (base class first); every call injects again.</summary>
        public void Inject(object injectable) => Inject(injectable, new List<object>());

        void Inject(object obj, List<object> args)
        {
            if (obj == null) throw new ZenjectException("Cannot inject into null");
            injected.Add(obj);
            var type = obj.GetType();
            var info = InjectInfo.Get(type);
            foreach (var m in info.Members)
            {
                var ctx = new InjectContext { Container = this, ObjectInstance = obj, ObjectType = type, MemberName = m.Info.Name, MemberType = m.Type, Optional = m.Optional };
                if (TakeArg(args, m.Type, out var value) || TryResolve(ctx, out value))
                {
                    if (m.Info is FieldInfo f) f.SetValue(obj, value);
                    else ((PropertyInfo)m.Info).SetValue(obj, value);
                }
            }
            foreach (var method in info.Methods)
            {
                var ps = method.GetParameters();
                var values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    values[i] = ResolveParameter(ps[i], new InjectContext { Container = this, ObjectInstance = obj, ObjectType = type }, args);
                var result = Call(() => method.Invoke(obj, values));
                if (method.ReturnType == typeof(IEnumerator) && result is IEnumerator routine) EngineHost.StartCoroutine(routine);
            }
        }

        object ResolveParameter(ParameterInfo p, InjectContext ctx, List<object> args)
        {
            var optional = p.GetCustomAttribute<InjectAttributeBase>()?.Optional == true || p.HasDefaultValue;
            ctx.MemberName = p.Name;
            ctx.MemberType = p.ParameterType;
            ctx.Optional = optional;
            if (TakeArg(args, p.ParameterType, out var value) || TryResolve(ctx, out value)) return value;
            if (p.HasDefaultValue) return p.DefaultValue;
            return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
        }

        static bool TakeArg(List<object> args, Type type, out object value)
        {
            int i = args.FindIndex(a => a != null && type.IsInstanceOfType(a));
            value = i >= 0 ? args[i] : null;
            if (i >= 0) args.RemoveAt(i);
            return i >= 0;
        }

        static object Call(Func<object> f)
        {
            try { return f(); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        static string Describe(Type t) => t == null ? "(root)" : t.IsGenericType ? t.Name.Split('`')[0] + "<" + string.Join(",", t.GetGenericArguments().Select(Describe)) + ">" : t.FullName;
    }

    /// <summary>Per type, cached: the constructor to use, the [Inject] fields/properties and [Inject] methods in Zenject's order.</summary>
    internal class InjectInfo
    {
        internal struct Member { public MemberInfo Info; public Type Type; public bool Optional; }

        static readonly Dictionary<Type, InjectInfo> cache = new Dictionary<Type, InjectInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public ConstructorInfo Constructor;
        public readonly List<Member> Members = new List<Member>();
        public readonly List<MethodInfo> Methods = new List<MethodInfo>();

        public static InjectInfo Get(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var info)) return info;
                return cache[type] = Build(type);
            }
        }

        static InjectInfo Build(Type type)
        {
            var info = new InjectInfo();
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info.Constructor = ctors.Length == 1 ? ctors[0]
                : ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttributeBase), false))
                  ?? ctors.Where(c => !c.IsPrivate).OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Add(t);
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(Flags).OrderBy(f => f.MetadataToken))
                    if (f.GetCustomAttribute<InjectAttributeBase>(false) is InjectAttributeBase a)
                        info.Members.Add(new Member { Info = f, Type = f.FieldType, Optional = a.Optional });
                foreach (var p in t.GetProperties(Flags).OrderBy(p => p.MetadataToken))
                    if (p.CanWrite && p.GetCustomAttribute<InjectAttributeBase>(false) is InjectAttributeBase a)
                        info.Members.Add(new Member { Info = p, Type = p.PropertyType, Optional = a.Optional });
            }
            chain.Reverse();
            var seen = new HashSet<MethodInfo>();
            foreach (var t in chain)
                foreach (var m in t.GetMethods(Flags).OrderBy(m => m.MetadataToken))
                    if (m.IsDefined(typeof(InjectAttributeBase), false) && seen.Add(m.GetBaseDefinition()))
                        info.Methods.Add(m);
            return info;
        }
    }
}
