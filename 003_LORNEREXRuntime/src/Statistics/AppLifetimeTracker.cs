/*
 * Persistent object that reports the start and end of the app session to the backend. Start
 * records a launch activity entry, Update adds up unscaled time, and OnDestroy records a closing
 * entry with that total as session_time and then asks the wrapper to send every stored entry.
 */
using System.Collections;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Statistics
{
    public sealed class AppLifetimeTracker : MonoBehaviour
    {
        [Inject]
        private readonly IBackendRequestsWrapper _backendRequestsWrapper;

        [Inject]
        private readonly IContextProvider _contextProvider;

        private float _timeSinceStart;

        private void Awake()
        {
            gameObject.name = nameof(AppLifetimeTracker);
            // Keeps the object across scene loads, so the timer covers the whole session and
            // OnDestroy runs only when the object itself is destroyed.
            DontDestroyOnLoad(gameObject);
        }

        private IEnumerator Start()
        {
            string contextId = _contextProvider.GetContextId(CommonContextConstantNames.LaunchGame);
            // WaitForSeconds counts scaled time, so the launch entry is stored only once the 0.25
            // s have passed under the current Time.timeScale.
            yield return new WaitForSeconds(0.25f);
            _backendRequestsWrapper.StoreActivityData(contextId, null, null, null);
        }

        private void Update()
        {
            // Unscaled time keeps counting while Time.timeScale is 0, so paused time is part of
            // session_time.
            _timeSinceStart += Time.unscaledDeltaTime;
        }

        private void OnDestroy()
        {
            // Started without being awaited; OnDestroy returns before the send completes.
            SendQuitStatsAndQuit().Forget();
        }

        private async UniTaskVoid SendQuitStatsAndQuit()
        {
            string contextId = _contextProvider.GetContextId(CommonContextConstantNames.ClosingGame);
            JObject data = new JObject
            {
                ["session_time"] = _timeSinceStart
            };

            _backendRequestsWrapper.StoreActivityData(contextId, data, null, null);
            // Sends whatever the wrapper has stored, which includes the closing entry added just
            // above.
            await _backendRequestsWrapper.SendAllStoredActivity();
        }
    }
}
