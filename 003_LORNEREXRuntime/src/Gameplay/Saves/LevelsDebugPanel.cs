/*
 * Debug panel for the per-level unlock flags stored in the player's save, which also lets you jump
 * straight into any level. Draw is an immediate-mode GUI call and runs for every GUI event.
 * Changes write straight into the save service's UnlockedLevels list. That list is only written to
 * disk when something else saves.
 */
using LORNEREX.Runtime.Infrastructure;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.DebugSystem;
using BRAMENEX.GameStateMachineService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Saves
{
    public sealed class LevelsDebugPanel : IDebugPanel
    {
        [Inject]
        private readonly SavesService _savesService;
        [Inject]
        private readonly IGameStateMachine _gameStateMachine;
        [Inject]
        private readonly ITranslator _translator;

        /// <summary>
        /// Read again on each access, so the panel follows PlayerInfo after the saves service
        /// replaces it.
        /// </summary>
        private System.Collections.Generic.List<bool> UnlockedLevels => _savesService.PlayerInfo.UnlockedLevels;

        public string Name => "Levels";

        public void Draw()
        {
            if (GUILayout.Button("Unlock all levels"))
            {
                for (int i = 0; i < UnlockedLevels.Count; ++i)
                {
                    UnlockedLevels[i] = true;
                }
            }
            

            // Stops at Count - 1, so the last level gets no row; only "Unlock all levels" changes
            // it.
            for (int i = 0; i < UnlockedLevels.Count - 1; ++i)
            {
                GUILayout.BeginHorizontal();
                Color previous = GUI.color;
                // The label is white for an unlocked level and red for a locked one.
                GUI.color = UnlockedLevels[i] ? Color.white : Color.red;
                GUILayout.Label($"Level #{i} `{_translator.GetLevelName(i)}`");
                GUILayout.Space(50);
                // The Unlock button is greyed when the level is already unlocked, and white
                // otherwise.
                GUI.color = UnlockedLevels[i] ? Color.grey : Color.white;
                if (GUILayout.Button("Unlock"))
                {
                    _savesService.PlayerInfo.UnlockedLevels[i] = true;
                }
                // The saved colour is restored before the Load button, so that button always uses
                // the colour in effect before the row.
                GUI.color = previous;
                
                if (GUILayout.Button("Load"))
                {
                    // Reset starts a fresh run while keeping the unlock flags and bear, and saves
                    // it; then the start-level scene is loaded with index i.
                    _savesService.Reset();
                    _savesService.IsNewGame = true;
                    _gameStateMachine.Enter<LoadSceneState, string, int>(AssetName.Scene.StartLevel, i);
                }
                GUILayout.EndHorizontal();
            }
        }
    }
}
