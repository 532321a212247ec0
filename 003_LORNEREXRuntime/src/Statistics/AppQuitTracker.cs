/*
 * Reports the previous session's length and completed waves as a GameExit analytics event on the
 * next launch. While the app runs, Update writes a marker, the elapsed real time and the session's
 * waves_completed count to PlayerPrefs about every five seconds, so the values survive even if the
 * app is killed. On the next launch, Start finds the marker, sends the event with those stored
 * strings, and deletes the keys. _isReady blocks Update until that happens, so the new session
 * cannot overwrite the old values before they are sent.
 */
using System.Collections;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Statistics
{
    public sealed class AppQuitTracker : MonoBehaviour
    {
        private const string LastSessionKey = "LastSession";
        private const string SessionDurationKey = "SessionDurationSeconds";
        private const string WavesCompletedKey = "WavesCompletedInSession";
        private const string WavesCompletedStatKey = "waves_completed";
        /// <summary>
        /// Seconds of real time between PlayerPrefs snapshots.
        /// </summary>
        private const float SaveInterval = 5f;

        [Inject]
        private readonly IAnalyticsController _analytics;

        [Inject]
        private readonly IStatistics _statistics;

        [Inject]
        private readonly IBackendRequestsWrapper _backendRequestsWrapper;

        private float _lastUpdateTime;
        private bool _isReady;

        private void Awake()
        {
            gameObject.name = nameof(AppQuitTracker);
            _lastUpdateTime = Time.realtimeSinceStartup;
            DontDestroyOnLoad(this);
        }

        private IEnumerator Start()
        {
            // No marker means no earlier session was recorded, so there is nothing to report.
            if (!PlayerPrefs.HasKey(LastSessionKey))
            {
                _isReady = true;
                yield break;
            }

            // Both values are read before any writes from this session can happen, because
            // _isReady is still false.
            string lastDuration = PlayerPrefs.GetString(SessionDurationKey);
            string lastWavesCompleted = PlayerPrefs.GetString(WavesCompletedKey);

            yield return null;

            CustomAnalyticsParameters parameters = new CustomAnalyticsParameters();
            parameters.AddParameter(SessionDurationKey, lastDuration);
            parameters.AddParameter(WavesCompletedKey, lastWavesCompleted);
            _analytics.SendCustomEvent(AnalyticEventType.GameExit, parameters, true);

            // Deleting the marker stops the same session from being reported again on the
            // following launch.
            PlayerPrefs.DeleteKey(LastSessionKey);
            PlayerPrefs.DeleteKey(SessionDurationKey);
            PlayerPrefs.DeleteKey(WavesCompletedKey);
            PlayerPrefs.Save();

            // Restarts the interval, so the first snapshot of this session comes about five
            // seconds after the report.
            _lastUpdateTime = Time.realtimeSinceStartup;
            _isReady = true;
        }

        private void Update()
        {
            // Saves only when more than five seconds have passed; exactly five seconds does not
            // trigger a save.
            if (!_isReady || Time.realtimeSinceStartup - _lastUpdateTime <= SaveInterval)
            {
                return;
            }

            _lastUpdateTime = Time.realtimeSinceStartup;
            int wavesCompleted = _statistics.GetSessionValue(WavesCompletedStatKey);
            // These values are flushed with PlayerPrefs.Save below, so they survive an unclean
            // quit.
            PlayerPrefs.SetString(LastSessionKey, "true");
            // Time since app start to two decimals, e.g. 12.345 becomes "12.35"; ToString uses the
            // current culture, so the decimal separator can vary between devices.
            PlayerPrefs.SetString(SessionDurationKey, Time.realtimeSinceStartup.ToString("F2"));
            PlayerPrefs.SetString(WavesCompletedKey, wavesCompleted.ToString());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// On resume (pause is false), stored activity is sent; the returned task is not awaited.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                _backendRequestsWrapper.SendAllStoredActivity();
            }
        }
    }
}
