/*
 * Declares the battle contract: events for win, loss, setup completion, stepping back a wave and
 * general change, plus pause control, level setup, restart, reset and wave stepping. A separate
 * debug interface can force a game over.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using LORNEREX.Runtime.Gameplay.Saves;
using Newtonsoft.Json.Linq;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    /// <summary>
    /// An interface representing a battle.
    /// </summary>
    public interface IBattle
    {
        event Action GameWin;
        event Action GameLose;
        event Action BattleSetupCompleted; // post units placing
        event Action OnSetPreviousWave;
        event Action Changed;

        bool IsPause { get; }

        void PauseBattle();

        void ContinueBattle();

        void SetupBattle(int levelNumber);

        void RestartBattle();

        void ResetBattle();

        void SwitchPauseGame();

        void RemovePlayerUnits();

        bool IsDefence { get; }
        int LevelNumber { get; }
        bool IsTutorialLevel { get; }

        void StartPreviousWave();

        void StartNextWave();
        
        /// <summary>
        /// The amount is unsigned, so a reduction can never be negative.
        /// </summary>
        void AddRewardReduction(uint amount);
    }

    public interface IDebugBattle
    {
        /// <summary>
        /// When a caller omits hasFinishedWave, false is passed.
        /// </summary>
        void StartGameOver(bool isPlayerWin, bool hasFinishedWave = false);
    }
}
