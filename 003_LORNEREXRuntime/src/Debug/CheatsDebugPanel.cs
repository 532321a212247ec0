/*
 * Debug panel that draws IMGUI buttons on every pass and hands each press to an injected service.
 * Honey changes go to the save's Honey, wave moves and enemy kills to EnemySpawner, unit kills to
 * PlayerUnitSpawner, and wins or losses to IDebugBattle. Whether a button is enabled is read from
 * IWaveController and BattleState, and the panel keeps nothing between frames.
 */
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using BRAMENEX.DebugSystem;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Debug
{
    /// <summary>
    /// Level cheats: honey up and down, wave back, forward and complete, killing all enemies or
    /// units, and forcing a win or a loss through the live battle.
    /// </summary>
    public sealed class CheatsDebugPanel : IDebugPanel
    {
        /// <summary>
        /// Both the add row and the spend row offer these steps, one button per value.
        /// </summary>
        private static readonly uint[] HoneyValues = { 10, 100, 1000 };

        [Inject] private readonly SavesService _savesService;
        [Inject] private readonly EnemySpawner _enemySpawner;
        [Inject] private readonly PlayerUnitSpawner _playerUnitSpawner;
        [Inject] private readonly IWaveController _waveController;
        [Inject] private readonly BattleState _battleState;
        [Inject] private readonly IDebugBattle _debugBattle;

        public string Name => "Cheats";

        /// <summary>
        /// Read through the save each time, as the save may replace the honey object.
        /// </summary>
        private Honey Honey => _savesService.GameInfo.Honey;

        /// <summary>
        /// Runs on every IMGUI pass, and the four sections stack vertically in this order.
        /// </summary>
        public void Draw()
        {
            DrawHoney();
            DrawWaves();
            DrawKills();
            DrawGameOver();
        }

        private void DrawHoney()
        {
            GUILayout.Label($"Honey: {Honey.Amount}");

            // Sell adds honey and Buy spends it; spending more than there is changes nothing.
            GUILayout.BeginHorizontal();
            // The labels read +10, +100 and +1000, and a press passes that amount to Sell.
            foreach (uint value in HoneyValues)
            {
                if (GUILayout.Button($"+{value}"))
                    Honey.Sell(value);
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            foreach (uint value in HoneyValues)
            {
                if (GUILayout.Button($"-{value}"))
                    Honey.Buy(value);
            }
            GUILayout.EndHorizontal();
        }

        private void DrawWaves()
        {
            // Wave indices are shown one-based, so Wave 0 of 5 reads 1/5; infinite mode shows only
            // the count, so an InfiniteWave of 3 reads 4 (infinite).
            string wave = _waveController.IsInfinite
                ? $"{_waveController.InfiniteWave + 1} (infinite)"
                : $"{_waveController.Wave + 1}/{_waveController.TotalWaves}";
            GUILayout.Label($"Wave: {wave}");

            // The incoming GUI.enabled is kept so a disabled parent stays disabled; each button
            // ANDs it with its own condition, and it is restored after the row.
            bool enabled = GUI.enabled;
            GUILayout.BeginHorizontal();

            // Previous is greyed out on the first wave and Next on the last, so the panel offers
            // no step past either end.
            GUI.enabled = enabled && !_waveController.IsFirst;
            if (GUILayout.Button("Previous wave"))
                _enemySpawner.SetPreviousWave();

            GUI.enabled = enabled && !_waveController.IsLast;
            if (GUILayout.Button("Next wave"))
                _enemySpawner.SetNextWave();

            // A wave can only be completed while it runs.
            GUI.enabled = enabled && _battleState.IsDefence;
            if (GUILayout.Button("Complete wave"))
                _enemySpawner.CompleteWave();

            GUI.enabled = enabled;
            GUILayout.EndHorizontal();
        }

        private void DrawKills()
        {
            GUILayout.BeginHorizontal();

            if (GUILayout.Button("Kill all enemies"))
                _enemySpawner.KillAllEnemies();

            if (GUILayout.Button("Kill all units"))
                _playerUnitSpawner.KillAllPlayerUnits();

            GUILayout.EndHorizontal();
        }

        private void DrawGameOver()
        {
            GUILayout.BeginHorizontal();

            // GUI.color tints only the two buttons and is put back afterwards, so controls drawn
            // later keep the caller's colour.
            Color color = GUI.color;
            GUI.color = Color.green;
            if (GUILayout.Button("Win"))
                _debugBattle.StartGameOver(true);

            GUI.color = Color.red;
            if (GUILayout.Button("Lose"))
                _debugBattle.StartGameOver(false);

            GUI.color = color;
            GUILayout.EndHorizontal();
        }
    }
}
