/*
 * Loads prefabs from Unity Resources and creates instances through the Zenject container, so the
 * new objects get their dependencies injected. Most positioning and parenting overloads call the
 * single-argument Instantiate and then adjust the transform.
 */
using BRAMENEX.LogService;
using UnityEngine;
using Zenject;

namespace BRAMENEX.AssetManagementService
{
    public class AssetProvider : IAssetProvider
    {
        private readonly DiContainer _container;

        public AssetProvider(DiContainer container)
        {
            _container = container;
        }

        public GameObject LoadResource(string name, string directory)
        {
            // The path is plain concatenation, so directory must end with a slash: "Enemies/" +
            // "Orc" loads "Enemies/Orc".
            GameObject prefab = Resources.Load<GameObject>(directory + name);

            // A missing asset is logged as an error but nothing is thrown; callers receive null
            // and must check it before instantiating.
            if (prefab == null)
                LogService.LogService.Log<AssetProvider>($"{name} <color=red>не загружен!</color>",
                    LogLevel.Error);

            return prefab;
        }

        /// <summary>
        /// Going through the container rather than Object.Instantiate lets Zenject inject
        /// dependencies into the new object's components.
        /// </summary>
        public GameObject Instantiate(GameObject prefab) =>
            _container.InstantiatePrefab(prefab);

        public GameObject Instantiate(GameObject prefab, Vector3 at)
        {
            GameObject obj = Instantiate(prefab);
            obj.transform.position = at;
            return obj;
        }

        public GameObject Instantiate(GameObject prefab, Transform under)
        {
            GameObject obj = Instantiate(prefab);
            obj.transform.SetParent(under);
            // SetParent keeps the world position by default, so the object is then moved onto the
            // parent's position.
            obj.transform.position = under.position;
            return obj;
        }

        public GameObject Instantiate(GameObject prefab, Vector3 at, Transform under)
        {
            // Parenting first moves the object onto the parent's position; the explicit point then
            // replaces that position while the parent stays.
            GameObject obj = Instantiate(prefab, under);
            obj.transform.position = at;
            return obj;
        }

        public GameObject Instantiate(GameObject prefab, Transform under, Vector3 localScale)
        {
            GameObject obj = Instantiate(prefab, under);
            obj.transform.localScale = localScale;
            return obj;
        }

        /// <summary>
        /// Zenject places the object, sets an identity rotation and parents it in one call, then
        /// returns the requested component from the instance.
        /// </summary>
        public TComponent Instantiate<TComponent>(GameObject prefab, Vector3 at, Transform under) =>
            _container.InstantiatePrefabForComponent<TComponent>(prefab, at, Quaternion.identity, under);
    }
}
