/*
 * Declares the loading and instantiation operations that consumers depend on instead of the
 * concrete provider. Zenject binds it to one shared AssetProvider. The overloads differ only in
 * how position, parent and scale are applied.
 */
using UnityEngine;

namespace BRAMENEX.AssetManagementService
{
    public interface IAssetProvider
    {
        GameObject LoadResource(string name, string directory);
        GameObject Instantiate(GameObject prefab);
        GameObject Instantiate(GameObject prefab, Vector3 at);
        GameObject Instantiate(GameObject prefab, Transform under);
        GameObject Instantiate(GameObject prefab, Vector3 at, Transform under);
        TComponent Instantiate<TComponent>(GameObject prefab, Vector3 at, Transform under);
        GameObject Instantiate(GameObject prefab, Transform under, Vector3 localScale);
    }
}
