using UnityEngine;
using UnityEngine.Pool;

namespace CR.PoolService
{
    /// <summary>
    /// Pool of prefab instances kept under a container object named containerName. Released
    /// instances are deactivated and reused; beyond maxSize free ones a released instance is
    /// destroyed. With collectionCheck, releasing an instance twice throws.
    /// </summary>
    public sealed class GameObjectPool<T> : IGameObjectPool<T> where T : Component, IPoolElement<T>
    {
        private readonly T _prefab;
        private readonly ObjectPool<T> _pool;

        public Transform Parent { get; }

        public GameObjectPool(T prefab, string containerName, bool collectionCheck, int maxSize)
        {
            _prefab = prefab;
            Parent = new GameObject(containerName).transform;
            _pool = new ObjectPool<T>(Create, null, OnRelease, OnDestroy, collectionCheck, maxSize, maxSize);
        }

        public T Get(Vector3 position, Quaternion rotation)
        {
            T element = _pool.Get();
            // Placed before activation, so OnEnable already sees the new pose.
            element.transform.SetPositionAndRotation(position, rotation);
            element.gameObject.SetActive(true);
            return element;
        }

        public void Release(T element) => _pool.Release(element);

        private T Create()
        {
            T element = Object.Instantiate(_prefab, Parent);
            element.gameObject.SetActive(false);
            element.SetPool(this);
            return element;
        }

        private static void OnRelease(T element) => element.gameObject.SetActive(false);

        private static void OnDestroy(T element) => Object.Destroy(element.gameObject);
    }
}
