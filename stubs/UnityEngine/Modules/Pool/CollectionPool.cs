// Stand-in for Unity (UnityEngine.Pool): collection pools that hand out empty collections and take them back. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        int CountInactive { get; }
        T Get();
        PooledObject<T> Get(out T v);
        void Release(T element);
        void Clear();
    }

    /// <summary>Returned by Get(out ...): disposing it gives the object back to its pool.</summary>
    public struct PooledObject<T> : IDisposable where T : class
    {
        readonly T _value;
        readonly IObjectPool<T> _pool;
        public PooledObject(T value, IObjectPool<T> pool) { _value = value; _pool = pool; }
        void IDisposable.Dispose() => _pool?.Release(_value);
    }

    /// <summary>A pool that reuses released objects (thread-safe). Releasing the same object twice throws, as in Unity's collection check.</summary>
    public class ObjectPool<T> : IObjectPool<T>, IDisposable where T : class
    {
        readonly Stack<T> _free = new Stack<T>();
        readonly Func<T> _create;
        readonly Action<T> _onGet, _onRelease, _onDestroy;
        readonly bool _check;
        readonly int _max;

        /// <summary>
        /// defaultCapacity is ignored and maxSize is not checked here; Unity's pool throws for a
        /// maxSize of zero or less.
        /// </summary>
        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            _create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            _onGet = actionOnGet; _onRelease = actionOnRelease; _onDestroy = actionOnDestroy; _check = collectionCheck; _max = maxSize;
        }

        public int CountAll { get; private set; }
        public int CountActive => CountAll - CountInactive;
        public int CountInactive { get { lock (_free) return _free.Count; } }

        public T Get()
        {
            T item;
            lock (_free)
            {
                if (_free.Count > 0) item = _free.Pop();
                else { item = _create(); CountAll++; }
            }
            _onGet?.Invoke(item);
            return item;
        }

        public PooledObject<T> Get(out T v) => new PooledObject<T>(v = Get(), this);

        public void Release(T element)
        {
            if (element == null) return;
            // actionOnRelease runs before the double-release check, so on a second release of the
            // same object it runs again before the throw; Unity checks first.
            _onRelease?.Invoke(element);
            lock (_free)
            {
                if (_check && _free.Contains(element)) throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
                if (_free.Count < _max) { _free.Push(element); return; }
                CountAll--;
            }
            _onDestroy?.Invoke(element);
        }

        public void Clear()
        {
            T[] items;
            lock (_free) { items = _free.ToArray(); _free.Clear(); CountAll -= items.Length; }
            if (_onDestroy != null) foreach (var i in items) _onDestroy(i);
        }

        public void Dispose() => Clear();
    }

    /// <summary>Shared pool of collections: Get gives an empty collection, Release clears it and keeps it for reuse.</summary>
    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        internal static readonly ObjectPool<TCollection> s_Pool = new ObjectPool<TCollection>(() => new TCollection(), null, c => c.Clear());
        public static TCollection Get() => s_Pool.Get();
        public static PooledObject<TCollection> Get(out TCollection value) => s_Pool.Get(out value);
        public static void Release(TCollection toRelease) => s_Pool.Release(toRelease);
    }

    public class ListPool<T> : CollectionPool<List<T>, T> { }
    public class HashSetPool<T> : CollectionPool<HashSet<T>, T> { }
    public class DictionaryPool<TKey, TValue> : CollectionPool<Dictionary<TKey, TValue>, KeyValuePair<TKey, TValue>> { }
}
