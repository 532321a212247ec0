/*
 * Debug panel that prints fields of the player's save from SavesService and offers buttons to
 * save, load or reset it, plus an indented JSON dump of PlayerInfo. The JSON text is cached in
 * _json, and each button that can change the save clears it, so the next frame serializes again.
 */
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player;
using LORNEREX.Runtime.Gameplay.Saves;
using BRAMENEX.DebugSystem;
using CR.DataService;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Debug
{
    /// <summary>
    /// Shows the player's save and lets testers save, reload or reset it.
    /// </summary>
    public sealed class SaveDataDebugPanel : IDebugPanel
    {
        [Inject] private readonly SavesService _savesService;
        [Inject] private readonly IDataService _dataService;

        /// <summary>
        /// _showJson toggles the dump, _json is its cached text with null meaning it must be
        /// rebuilt, and _scroll keeps the scroll position between frames.
        /// </summary>
        private bool _showJson;
        private string _json;
        private Vector2 _scroll;

        public string Name => "SaveData";

        public void Draw()
        {
            // Read once per frame, before the buttons below can change the save, so the labels
            // show the state from before a press.
            PlayerInfo info = _savesService.PlayerInfo;

            GUILayout.Label($"New game: {_savesService.IsNewGame}");
            GUILayout.Label($"Bear: {info.Bear} (current {info.CurrentBear})");
            GUILayout.Label($"Last level: {info.LastLevelNumber}");
            GUILayout.Label($"Unlocked levels: {string.Join(", ", info.UnlockedLevels)}");
            GUILayout.Label($"Game infos: {info.GameInfoCount}, selected #{info.GameInfoNumber}");

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Save"))
            {
                _savesService.Save();
                _json = null;
            }

            if (GUILayout.Button("Load"))
            {
                _savesService.Load();
                _json = null;
            }

            // Writes everything the data service holds, not only the player's save.
            if (GUILayout.Button("Write all"))
            {
                _dataService.Save();
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            // A new run keeps unlocked levels and the bear; the full reset drops everything.
            if (GUILayout.Button("Reset run"))
            {
                _savesService.Reset();
                _json = null;
            }

            if (GUILayout.Button("Reset progress"))
            {
                _savesService.ResetProgress();
                _json = null;
            }

            // Clears the last level number and saves at once, so the change is kept without a
            // separate Save press.
            if (GUILayout.Button("Forget last level"))
            {
                _savesService.ResetLastLevelNumber();
                _savesService.Save();
                _json = null;
            }

            GUILayout.EndHorizontal();

            // The toggle also drops the cache, so reopening the dump shows the current save.
            if (GUILayout.Button("Save JSON " + FlagHelper.GetFlag(_showJson)))
            {
                _showJson = !_showJson;
                _json = null;
            }

            if (!_showJson)
                return;

            // Serialised once per change rather than every frame.
            _json ??= JsonConvert.SerializeObject(_savesService.PlayerInfo, Formatting.Indented);
            // The height is capped at 300 so a long save scrolls instead of stretching the panel.
            _scroll = GUILayout.BeginScrollView(_scroll, GUILayout.MaxHeight(300));
            GUILayout.TextArea(_json);
            GUILayout.EndScrollView();
        }
    }
}
