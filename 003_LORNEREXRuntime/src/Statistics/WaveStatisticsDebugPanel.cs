/*
 * Draws a debug panel with immediate-mode GUI that shows wave statistics, either for the live wave
 * or for one history entry chosen with a slider and step buttons. Draw runs every GUI pass. It
 * offers a button to send match results, a toggle between live and historical data, and two tabs
 * that list player stats or per-unit stats. GetCurrentData decides which record both tabs read,
 * and scroll position and selected wave persist across passes in fields.
 */
using System;
using System.Globalization;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using BRAMENEX.DebugSystem;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Statistics
{
    public sealed class WaveStatisticsDebugPanel : IDebugPanel
    {
        [Inject] private readonly IWaveStatistics _statistics;
        [Inject] private readonly IMatchResultsSender _resultsSender;

        public string Name => "WaveStats";

        /// <summary>
        /// When true, the wave selector is hidden and both tabs read the live record.
        /// </summary>
        private bool _showLastWaveStats = true;
        private Tab _tab;
        private Vector2 _scroll;
        /// <summary>
        /// Selected history index; it is re-checked against the history length before use.
        /// </summary>
        private int _wave;

        public void Draw()
        {
            // The send runs asynchronously without being awaited.
            if (GUILayout.Button("Send results"))
                _resultsSender.GetMatchResult().Forget();

            _showLastWaveStats = GUILayout.Toggle(_showLastWaveStats, "Show last wave stats");
            DrawWaveSelection();

            // The tab buttons change GUI.color, so the previous colour is restored afterwards.
            var color = GUI.color;
            GUILayout.BeginHorizontal();
            DrawTab(Tab.PlayerStats, "Player stats");
            DrawTab(Tab.UnitStats, "Unit stats");
            GUILayout.EndHorizontal();
            GUI.color = color;

            switch (_tab)
            {
                case Tab.PlayerStats:
                    DrawPlayerStats();
                    break;

                case Tab.UnitStats:
                    DrawUnitStats();
                    break;

                // Reached only if _tab holds a value outside the two enum members.
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private void DrawWaveSelection()
        {
            if (_showLastWaveStats)
                return;

            // With an empty history the slider would have a range of 0 to -1, so a notice is shown
            // instead.
            if (_statistics.History.Count <= 0)
            {
                var color = GUI.color;
                GUI.color = Color.red;
                GUILayout.Label("No history entries. Waiting for wave completions");
                GUI.color = color;
                return;
            }

            // The slider yields a float between 0 and Count-1, which is rounded to the nearest
            // index; for example, 2.6 selects wave 3.
            float value = GUILayout.HorizontalSlider(_wave, 0, _statistics.History.Count - 1);
            _wave = Mathf.RoundToInt(value);

            GUILayout.BeginHorizontal();

            if (GUILayout.Button("<<"))
                _wave = 0;

            // The step buttons only move within 0 to Count-1, while "<<" and ">>" jump straight to
            // either end.
            if (GUILayout.Button("<") && _wave > 0)
                _wave--;

            GUILayout.Label($"Wave: {_wave}/{_statistics.History.Count - 1}");

            if (GUILayout.Button(">") && _wave < _statistics.History.Count - 1)
                _wave++;

            if (GUILayout.Button(">>"))
                _wave = _statistics.History.Count - 1;

            GUILayout.EndHorizontal();
        }

        private void DrawTab(Tab tab, string name)
        {
            // The selected tab is drawn green and the other white.
            GUI.color = _tab == tab ? Color.green : Color.white;

            if (GUILayout.Button(name))
            {
                _tab = tab;
                // Switching tabs resets the scroll so the new list starts at the top.
                _scroll = Vector2.zero;
            }
        }

        private WaveStatisticData GetCurrentData()
        {
            // Falls back to the live record whenever the selected index is out of range, for
            // example after history changes.
            if (!_showLastWaveStats && 0 <= _wave && _wave < _statistics.History.Count)
                return _statistics.History[_wave];

            return _statistics.Data;
        }

        private void DrawPlayerStats()
        {
            GUILayout.BeginHorizontal("box");
            GUILayout.Label("name", GUILayout.Width(150));
            GUILayout.Label("value", GUILayout.Width(150));
            GUILayout.EndHorizontal();

            var data = GetCurrentData();

            _scroll = GUILayout.BeginScrollView(_scroll, GUILayout.Height(350));
            GUILayout.BeginVertical("box");

            foreach (var (key, value) in data.PlayerStats)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(key.ToString(), GUILayout.Width(150));
                GUILayout.Label(value.ToString(CultureInfo.InvariantCulture), GUILayout.Width(150));
                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();
            GUILayout.EndScrollView();
        }

        private void DrawUnitStats()
        {
            GUILayout.BeginHorizontal("box");
            GUILayout.Label("program", GUILayout.Width(75));
            GUILayout.Label("type", GUILayout.Width(75));
            GUILayout.Label("metric", GUILayout.Width(75));
            GUILayout.Label("value", GUILayout.Width(75));
            GUILayout.EndHorizontal();

            var data = GetCurrentData();

            _scroll = GUILayout.BeginScrollView(_scroll, GUILayout.Height(350));
            GUILayout.BeginVertical("box");

            foreach (var (key, value) in data.UnitStats)
            {
                // Keys have the form "id.stat", as written by WaveStatistics.Add; the first part
                // finds the unit's info and the second part is the metric.
                var ids = key.Split(".");
                var id = ids[0];
                var stat = ids[1];

                // The info is present because WaveStatistics records it before the unit's first
                // stat.
                var info = data.UnitInfos[id];

                GUILayout.BeginHorizontal();
                GUILayout.Label(info.BehaviourName, GUILayout.Width(75));
                GUILayout.Label(info.Type.ToString(), GUILayout.Width(75));
                GUILayout.Label(stat, GUILayout.Width(75));
                GUILayout.Label(value.ToString(CultureInfo.InvariantCulture), GUILayout.Width(75));
                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();
            GUILayout.EndScrollView();
        }

        private enum Tab
        {
            PlayerStats,
            UnitStats
        }
    }
}
