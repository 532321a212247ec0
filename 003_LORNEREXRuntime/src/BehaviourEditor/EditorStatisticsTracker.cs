/*
 * Measures each stay in the behaviour editor window and reports it as a QuitEditor analytics event
 * when the window closes. Initialize starts a coroutine that waits one real-time second, then
 * subscribes to the window's Opened and Closed events and to LeanTouch finger-downs, and resets
 * the three session counters. Opening stamps the start time and clears the click list.
 * Finger-downs are stored only while the editor window is current. Closing turns the stamps into
 * total and active time and adds the number of elements created in the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Analytics;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Statistics;
using BRAMENEX.CoroutineRunnerService;
using BRAMENEX.WindowsService;
using Lean.Touch;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class EditorStatisticsTracker : IInitializable, IDisposable
    {
        private readonly ICoroutineRunner _coroutineRunner;
        private readonly IWindowsService _windowsService;
        private readonly IAnalyticsController _analytics;
        private readonly IStatistics _statistics;
        private readonly BehaviourEditorSettings _settings;

        /// <summary>
        /// Zero means no stay is being tracked. OnEditorClosed skips reporting in that case and
        /// sets the value back to zero after it reports.
        /// </summary>
        private float _editorOpenedAt = 0f;
        /// <summary>
        /// Real-time stamps of finger-downs taken while the editor window is current, kept in the
        /// order they happened.
        /// </summary>
        private readonly List<float> _clicks = new List<float>();

        public EditorStatisticsTracker(ICoroutineRunner coroutineRunner, IWindowsService windowsService, IAnalyticsController analytics, IStatistics statistics, BehaviourEditorSettings settings)
        {
            _coroutineRunner = coroutineRunner;
            _windowsService = windowsService;
            _analytics = analytics;
            _statistics = statistics;
            _settings = settings;
        }

        public void Initialize()
        {
            _coroutineRunner.StartCoroutine(DelayedInitialization());
        }

        private IEnumerator DelayedInitialization()
        {
            //Wait for other services to do their things
            yield return new WaitForSecondsRealtime(1);

            var editor = _windowsService.Get<WindowBehaviourEditor>();
            editor.Opened += OnEditorOpened;
            editor.Closed += OnEditorClosed;
            LeanTouch.OnFingerDown += OnFingerDown;
            
            _statistics.ResetSession("editor.commands_created");
            _statistics.ResetSession("editor.nodes_created");
            _statistics.ResetSession("editor.connections_created");
        }

        private void OnEditorOpened()
        {
            _editorOpenedAt = Time.realtimeSinceStartup;
            _clicks.Clear();
        }

        private void OnFingerDown(LeanFinger finger)
        {
            if (!_windowsService.IsCurrent<WindowBehaviourEditor>())
            {
                return;
            }

            _clicks.Add(Time.realtimeSinceStartup);
        }

        private void OnEditorClosed()
        {
            if (_editorOpenedAt.IsZero())
            {
                return;
            }

            float timeSpent = Time.realtimeSinceStartup - _editorOpenedAt;
            // Active time starts as the span from the first click to the last; one click or none
            // gives zero.
            float timeActive = _clicks.Count >= 1 ? _clicks.Last() - _clicks.First() : 0f;

            // Long idle gaps are subtracted, comparing each click from the second one onward with
            // the next. With clicks at 0, 2, 10 and 11 and a limit of 5, the span of 11 loses the
            // gap 10 − 2 = 8, giving 3, while the gap 11 − 10 = 1 is kept.
            for (int i = 1; i < _clicks.Count - 1; i++)
            {
                float previousClick = _clicks[i];
                float diff = _clicks[i + 1] - previousClick;
                if (diff > _settings.MaxTimeBetweenActiveClicks)
                {
                    timeActive -= diff;
                }
            }

            _clicks.Clear();
            _editorOpenedAt = 0f;

            int blocks = _statistics.GetSessionValue("editor.nodes_created");
            int actions = _statistics.GetSessionValue("editor.commands_created");
            int conditions = _statistics.GetSessionValue("editor.connections_created");
            int totalElements = blocks + actions + conditions;

            var parameters = new CustomAnalyticsParameters();
            parameters.AddParameter("TimeInEditor", timeSpent.ToString("F2"));
            parameters.AddParameter("ActiveTimeInEditor", timeActive.ToString("F2"));
            parameters.AddParameter("ElementsAdded", totalElements);
            _analytics.SendCustomEvent(AnalyticEventType.QuitEditor, parameters, true);
        }

        public void Dispose()
        {
            LeanTouch.OnFingerDown -= OnFingerDown;
            var editor = _windowsService.Get<WindowBehaviourEditor>();
            editor.Opened -= OnEditorOpened;
            editor.Closed -= OnEditorClosed;
        }
    }
}
