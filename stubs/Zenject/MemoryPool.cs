// Replacement for Zenject: memory pools (MemoryPoolBase<T>, MemoryPool<T>) bound with DiContainer.BindMemoryPool.
using System;
using System.Collections.Generic;

namespace Zenject
{
    public abstract class MemoryPoolBase<TContract>
    {
        readonly Stack<TContract> inactive = new Stack<TContract>();
        DiContainer container;
        Func<DiContainer, TContract> factory;

        public int NumActive { get; private set; }
        public int NumInactive => inactive.Count;
        public int NumTotal => NumActive + NumInactive;

        internal void Setup(DiContainer container, Func<DiContainer, TContract> factory) { this.container = container; this.factory = factory; }

        /// <summary>Takes the last returned item, or makes one (through the container, so it is injected once).</summary>
        protected TContract GetInternal()
        {
            TContract item;
            if (inactive.Count > 0) item = inactive.Pop();
            else
            {
                item = factory != null ? factory(container) : container.Instantiate<TContract>();
                OnCreated(item);
            }
            NumActive++;
            OnSpawned(item);
            return item;
        }

        /// <summary>Returning an item twice throws; where the item came from is not checked.</summary>
        public void Despawn(TContract item)
        {
            if (inactive.Contains(item)) throw new ZenjectException($"Tried to return an item to pool {GetType().Name} twice");
            inactive.Push(item);
            NumActive--;
            OnDespawned(item);
        }

        protected virtual void OnCreated(TContract item) { }
        protected virtual void OnSpawned(TContract item) { }
        protected virtual void OnDespawned(TContract item) { }
    }

    public class MemoryPool<TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn()
        {
            var item = GetInternal();
            Reinitialize(item);
            return item;
        }

        protected virtual void Reinitialize(TValue item) { }
    }
}
