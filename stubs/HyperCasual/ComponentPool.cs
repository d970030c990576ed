// Replacement for the maker's SDK ComponentPool<T> (real logic): a pool of instances of a prefab
// component under a parent, like UniRx.Toolkit.ObjectPool over Instantiate.
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace HyperCasual
{
    public class ComponentPool<T> where T : Component
    {
        readonly Transform parent;
        readonly T prefab;
        readonly Stack<T> pool = new Stack<T>();

        public ComponentPool(Transform parent, T prefab)
        {
            this.parent = parent;
            this.prefab = prefab;
        }

        public T Rent()
        {
            T item = null;
            while (item == null && pool.Count > 0) item = pool.Pop(); // skips destroyed ones
            if (item == null) item = UnityEngine.Object.Instantiate(prefab, parent);
            item.gameObject.SetActive(true);
            return item;
        }

        public void Return(T item)
        {
            item.gameObject.SetActive(false);
            pool.Push(item);
        }

        // Fills the pool up to `count` inactive instances when subscribed, then emits once and completes.
        public IObservable<Unit> PreloadAsync(int count, int threshold)
        {
            return new AnonymousObservable<Unit>(observer =>
            {
                while (pool.Count < count) Return(UnityEngine.Object.Instantiate(prefab, parent));
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                return new Disposer(null);
            });
        }
    }
}
