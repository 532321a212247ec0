/*
 * Lets non-MonoBehaviour code start and stop Unity coroutines through ICoroutineRunner, on a host
 * object kept alive across scene loads.
 */
using UnityEngine;

namespace BRAMENEX.CoroutineRunnerService {
    public class CoroutineRunner : MonoBehaviour, ICoroutineRunner {
#region Unity lifecycle

        private void Start() {
            DontDestroyOnLoad(this);
        }

#endregion

#region ICoroutineRunner

        void ICoroutineRunner.StopCoroutine(Coroutine coroutine) {
            // A null handle is skipped rather than passed on to Unity.
            if (coroutine is not null) {
                StopCoroutine(coroutine);
            }
        }

        Coroutine ICoroutineRunner.StartCoroutine(System.Collections.IEnumerator coroutine) {
            return StartCoroutine(coroutine);
        }

#endregion
    }
}
