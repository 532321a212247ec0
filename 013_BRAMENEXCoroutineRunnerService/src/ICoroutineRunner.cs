using System.Collections;
using UnityEngine;

namespace BRAMENEX.CoroutineRunnerService {
    /// <summary>
    /// Runs coroutines for plain classes that have no MonoBehaviour of their own.
    /// </summary>
    public interface ICoroutineRunner {
        Coroutine StartCoroutine(IEnumerator coroutine);

        void StopCoroutine(Coroutine coroutine);
    }
}
