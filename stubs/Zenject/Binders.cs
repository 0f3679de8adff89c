// Replacement for Zenject: the fluent binder chain (Bind<T>().To<>().From...().AsSingle().WithArguments().When().NonLazy()).
using System;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public class NonLazyBinder
    {
        internal readonly BindInfo Info;
        internal NonLazyBinder(BindInfo info) { Info = info; }
        public void NonLazy() { Info.NonLazy = true; }
    }

    /// <summary>
    /// Zenject's CopyNonLazyBinder adds CopyIntoAllSubContainers and related copy and move methods;
    /// this stub adds nothing to NonLazyBinder, so a binding cannot be copied or moved into
    /// subcontainers.
    /// </summary>
    public class CopyNonLazyBinder : NonLazyBinder
    {
        internal CopyNonLazyBinder(BindInfo info) : base(info) { }
    }

    public class ConditionCopyNonLazyBinder : CopyNonLazyBinder
    {
        internal ConditionCopyNonLazyBinder(BindInfo info) : base(info) { }
        public CopyNonLazyBinder When(BindingCondition condition) { Info.Condition = condition; return this; }
    }

    public class ArgConditionCopyNonLazyBinder : ConditionCopyNonLazyBinder
    {
        internal ArgConditionCopyNonLazyBinder(BindInfo info) : base(info) { }
        public ConditionCopyNonLazyBinder WithArguments(params object[] args) { Info.Arguments = args; return this; }
    }

    public class ScopeConditionCopyNonLazyBinder : ConditionCopyNonLazyBinder
    {
        internal ScopeConditionCopyNonLazyBinder(BindInfo info) : base(info) { }
        public ConditionCopyNonLazyBinder AsSingle() { Info.Scope = BindScope.Single; return this; }
        public ConditionCopyNonLazyBinder AsCached() { Info.Scope = BindScope.Cached; return this; }
        public ConditionCopyNonLazyBinder AsTransient() { Info.Scope = BindScope.Transient; return this; }
    }

    public class ScopeArgConditionCopyNonLazyBinder : ArgConditionCopyNonLazyBinder
    {
        internal ScopeArgConditionCopyNonLazyBinder(BindInfo info) : base(info) { }
        public ArgConditionCopyNonLazyBinder AsSingle() { Info.Scope = BindScope.Single; return this; }
        public ArgConditionCopyNonLazyBinder AsCached() { Info.Scope = BindScope.Cached; return this; }
        public ArgConditionCopyNonLazyBinder AsTransient() { Info.Scope = BindScope.Transient; return this; }
    }

    /// <summary>The From... choices shared by the generic and non-generic binders; with none, the binding is FromNew.</summary>
    public class FromBinder : ScopeArgConditionCopyNonLazyBinder
    {
        internal FromBinder(BindInfo info) : base(info) { }

        public ScopeArgConditionCopyNonLazyBinder FromNew() { Info.From = FromKind.New; return this; }
        public ScopeArgConditionCopyNonLazyBinder FromNewComponentOnNewGameObject() { Info.From = FromKind.NewComponentOnNewGameObject; return this; }
        public ScopeArgConditionCopyNonLazyBinder FromComponentInNewPrefabResource(string resourcePath) { Info.From = FromKind.PrefabResource; Info.Resource = resourcePath; return this; }
        public ScopeArgConditionCopyNonLazyBinder FromScriptableObjectResource(string resourcePath) { Info.From = FromKind.ScriptableObjectResource; Info.Resource = resourcePath; return this; }
    }

    public class FromBinderGeneric<TContract> : FromBinder
    {
        internal FromBinderGeneric(BindInfo info) : base(info) { }

        public ScopeArgConditionCopyNonLazyBinder FromMethod(Func<InjectContext, TContract> method)
        {
            Info.From = FromKind.Method; Info.Method = ctx => method(ctx); Info.Key = method; return this;
        }

        public ScopeConditionCopyNonLazyBinder FromResolveGetter<TObj>(Func<TObj, TContract> method)
        {
            Info.From = FromKind.Method; Info.Key = method;
            Info.Method = ctx => ctx.Container.TryResolve(ctx.WithType(typeof(TObj), ctx.Optional), out var obj) ? method((TObj)obj) : BindInfo.NotFound;
            return new ScopeConditionCopyNonLazyBinder(Info);
        }

        public ScopeConditionCopyNonLazyBinder FromInstance(TContract instance)
        {
            Info.From = FromKind.Method; Info.Method = _ => instance; Info.Key = instance; return new ScopeConditionCopyNonLazyBinder(Info);
        }

        /// <summary>The single component of the concrete type under the active scene's roots (not the injectee itself); zero or several throw, zero is skipped for an optional member.</summary>
        public ScopeArgConditionCopyNonLazyBinder FromComponentInHierarchy(Func<TContract, bool> predicate = null, bool includeInactive = false)
        {
            Info.From = FromKind.Method; Info.Key = "hierarchy";
            var type = Info.Concrete;
            Info.Method = ctx =>
            {
                var found = DiContainer.SceneComponents(type, includeInactive)
                    .Where(c => !ReferenceEquals(c, ctx.ObjectInstance) && (predicate == null || predicate((TContract)(object)c))).ToList();
                if (found.Count == 1) return found[0];
                if (found.Count == 0 && ctx.Optional) return BindInfo.NotFound;
                throw new ZenjectException($"FromComponentInHierarchy found {found.Count} components of type '{type}' in the scene, needed exactly one (member '{ctx.MemberName}' of '{ctx.ObjectType}')");
            };
            return this;
        }
    }

    public class ConcreteBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        internal ConcreteBinderGeneric(BindInfo info) : base(info) { }
        public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract { Info.Concrete = typeof(TConcrete); return new FromBinderGeneric<TConcrete>(Info); }
    }

    /// <summary>
    /// Zenject's ConcreteIdBinderGeneric adds WithId; this stub adds nothing to
    /// ConcreteBinderGeneric, so bindings made here carry no identifier.
    /// </summary>
    public class ConcreteIdBinderGeneric<TContract> : ConcreteBinderGeneric<TContract>
    {
        internal ConcreteIdBinderGeneric(BindInfo info) : base(info) { }
    }

    public class FromBinderNonGeneric : FromBinder
    {
        internal FromBinderNonGeneric(BindInfo info) : base(info) { }
    }

    /// <summary>
    /// Zenject's ConcreteBinderNonGeneric adds To methods for choosing the concrete type; this stub
    /// adds none, so a non-generic binding keeps its first contract type as the concrete type.
    /// </summary>
    public class ConcreteBinderNonGeneric : FromBinderNonGeneric
    {
        internal ConcreteBinderNonGeneric(BindInfo info) : base(info) { }
    }

    public class ConcreteIdBinderNonGeneric : ConcreteBinderNonGeneric
    {
        internal ConcreteIdBinderNonGeneric(BindInfo info) : base(info) { }
    }

    public class FactoryFromBinder<TContract> : ConditionCopyNonLazyBinder
    {
        internal FactoryFromBinder(BindInfo info) : base(info) { }
        /// <summary>Pool items come from this method (given the container) instead of the container's Instantiate; they are not injected.</summary>
        public ConditionCopyNonLazyBinder FromMethod(Func<DiContainer, TContract> method) { Info.PoolFactory = method; return this; }
    }

    /// <summary>
    /// Zenject's version adds WithInitialSize; this stub adds nothing to FactoryFromBinder, so no
    /// initial pool size can be set.
    /// </summary>
    public class MemoryPoolInitialSizeBinder<TItemContract> : FactoryFromBinder<TItemContract>
    {
        internal MemoryPoolInitialSizeBinder(BindInfo info) : base(info) { }
    }
}
