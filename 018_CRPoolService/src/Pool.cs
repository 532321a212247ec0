using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace CR.PoolService
{
    /// <summary>
    /// Pool of injected prefab instances under their own container; an inactive instance counts
    /// as free, so an element returns itself by deactivating its GameObject.
    /// </summary>
    public sealed class Pool<T> where T : MonoBehaviour
    {
        private readonly DiContainer _container;
        private readonly GameObject _prefab;
        private readonly Transform _root;
        private readonly int _minCapacity;
        private readonly bool _autoExpand;
        private readonly List<T> _elements = new List<T>();
        private readonly List<T> _activeItems = new List<T>();

        /// <summary>
        /// With autoExpand off, GetFreeElement throws once all minCapacity instances are in use.
        /// </summary>
        public Pool(DiContainer container, GameObject prefab, Transform parent, int minCapacity, bool autoExpand)
        {
            _container = container;
            _prefab = prefab;
            _minCapacity = minCapacity;
            _autoExpand = autoExpand;
            _root = new GameObject($"{typeof(T).Name}Pool").transform;
            _root.SetParent(parent, false);
        }

        /// <summary>
        /// Instance id of the pool's own container object.
        /// </summary>
        public int ContainerInstanceID => _root.gameObject.GetInstanceID();

        /// <summary>
        /// The instances now in use (active), rebuilt on each read.
        /// </summary>
        public IReadOnlyList<T> ActiveItems
        {
            get
            {
                _activeItems.Clear();
                foreach (T element in _elements)
                {
                    if (element != null && element.gameObject.activeSelf)
                        _activeItems.Add(element);
                }

                return _activeItems;
            }
        }

        public void Initialize()
        {
            for (int i = _elements.Count; i < _minCapacity; i++)
                Create();
        }

        public T GetFreeElement(Vector3 position, Quaternion rotation)
        {
            T element = FindFree();
            if (element == null)
            {
                if (_autoExpand == false)
                    throw new InvalidOperationException($"There is no free element in the pool of {typeof(T).Name}");

                element = Create();
            }

            element.transform.SetPositionAndRotation(position, rotation);
            element.gameObject.SetActive(true);
            return element;
        }

        /// <summary>
        /// Returns every instance to the pool by deactivating it.
        /// </summary>
        public void Clear()
        {
            foreach (T element in _elements)
            {
                if (element != null)
                    element.gameObject.SetActive(false);
            }
        }

        private T FindFree()
        {
            _elements.RemoveAll(element => element == null);
            foreach (T element in _elements)
            {
                if (element.gameObject.activeSelf == false)
                    return element;
            }

            return null;
        }

        private T Create()
        {
            T element = _container.InstantiatePrefabForComponent<T>(_prefab, _root);
            element.gameObject.SetActive(false);
            _elements.Add(element);
            return element;
        }
    }
}
