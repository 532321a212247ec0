/*
 * Loads Unity scenes asynchronously by running a coroutine through the injected runner, then
 * invokes the caller's callback once loading finishes. Additive requests for a scene that is
 * already loaded skip loading and call back at once.
 */
using System;
using System.Collections;
using BRAMENEX.CoroutineRunnerService;
using UnityEngine.SceneManagement;

namespace BRAMENEX.SceneLoaderService
{
public class SceneLoader : ISceneLoader
{
    private readonly ICoroutineRunner _coroutineRunner;

    public SceneLoader(ICoroutineRunner coroutineRunner)
    {
        _coroutineRunner = coroutineRunner;
    }

    public void Load(string name, Action onLoaded = null)
    {
        _coroutineRunner.StartCoroutine(LoadScene(name, onLoaded));
    }

    public void LoadAdditional(string name, Action onLoaded = null)
    {
        // A repeat additive request calls back synchronously instead of loading a duplicate copy.
        if (!IsLoaded(name))
        {
            _coroutineRunner.StartCoroutine(LoadScene(name, onLoaded, LoadSceneMode.Additive));
        }
        else
        {
            onLoaded?.Invoke();
        }
    }

    private static bool IsLoaded(string sceneName) =>
        SceneManager.GetSceneByName(sceneName).isLoaded;

    private static IEnumerator LoadScene(string nextScene, Action onLoaded = null,
        LoadSceneMode sceneMode = LoadSceneMode.Single)
    {
        // Single mode, the default, replaces open scenes; the loop polls once per frame.
        var waitNextScene = SceneManager.LoadSceneAsync(nextScene, sceneMode);

        while (!waitNextScene.isDone) yield return null;

        onLoaded?.Invoke();
    }

}
}
