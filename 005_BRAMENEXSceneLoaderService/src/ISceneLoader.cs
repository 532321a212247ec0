/*
 * Contract for loading a scene by name, with an optional completion callback.
 */
using System;

namespace BRAMENEX.SceneLoaderService
{
public interface ISceneLoader
{
    void Load(string name, Action onLoaded = null);
    void LoadAdditional(string name, Action onLoaded = null);
}
}
