// Replacement for Zenject: injection attributes, InjectContext, BindingCondition, ZenjectException and Lazy<T>.
using System;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
        public ZenjectException(string message, Exception inner) : base(message, inner) { }
    }

    public abstract class InjectAttributeBase : Attribute
    {
        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : InjectAttributeBase { }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    /// <summary>What is being injected: ObjectInstance is the injectee (null for constructor parameters), MemberName the field or parameter name.</summary>
    public class InjectContext
    {
        public DiContainer Container;
        public Type MemberType;
        public string MemberName = "";
        public object ObjectInstance;
        public Type ObjectType;
        public bool Optional;

        internal InjectContext WithType(Type t, bool optional) => new InjectContext { Container = Container, MemberType = t, MemberName = MemberName, ObjectInstance = ObjectInstance, ObjectType = ObjectType, Optional = optional };
    }

    public delegate bool BindingCondition(InjectContext context);

    /// <summary>Resolves T from the container on the first read of Value, then keeps it.</summary>
    public class Lazy<T>
    {
        readonly InjectContext context;
        bool resolved;
        T value;

        internal Lazy(InjectContext context) { this.context = context; }

        public T Value
        {
            get
            {
                if (!resolved) { value = (T)context.Container.Resolve(context.WithType(typeof(T), false)); resolved = true; }
                return value;
            }
        }
    }
}
