/*
 * End-of-battle window with a win container and a defeat container, each holding exit and
 * restart-wave buttons. Opening pauses the battle and hiding resumes it. A restart calls
 * RestartBattle and closes the window. Exit after a win saves first, and exit after a defeat
 * resets the saves and the last level number. Both exits then close the window and call
 * FinalizeResults.
 */
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Sounds;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.Windows
{
    public sealed class GameResultWindow : Window
    {
        [Header("")]
        [SerializeField] private Canvas _containerGameWin;

        [SerializeField] private Canvas _containerGameOver;
        [Header("")]
        [SerializeField] private Button _buttonExit;
        [SerializeField] private Button _buttonExit2;
        
        [SerializeField] private Button _buttonPreviousWave;
        [SerializeField] private Button _buttonPreviousWave2;

        [Inject] private readonly IBattle _battle;
        [Inject] private readonly SavesService _savesService;
        [Inject] private readonly ILevelExpController _levelExpController;

        public override void Subscribe()
        {
            // The first exit button takes the defeat path and the second takes the win path, while
            // both restart buttons share one handler.
            _buttonExit.onClick.AddListener(OnClickExitDefeatButton);
            _buttonExit2.onClick.AddListener(OnClickExitWinButton);

            _buttonPreviousWave.onClick.AddListener(OnClickPreviousWaveButton);
            _buttonPreviousWave2.onClick.AddListener(OnClickPreviousWaveButton);
        }

        public override void Unsubscribe()
        {
            _buttonExit.onClick.RemoveListener(OnClickExitDefeatButton);
            _buttonExit2.onClick.RemoveListener(OnClickExitWinButton);
            _buttonPreviousWave.onClick.RemoveListener(OnClickPreviousWaveButton);
            _buttonPreviousWave2.onClick.RemoveListener(OnClickPreviousWaveButton);
        }

        public override void Open()
        {
            base.Open();
            
            // The battle is paused on every open, and Hide below undoes it.
            _battle.PauseBattle();
        }

        public override void Hide()
        {
            base.Hide();

            if (_containerGameOver != null) _containerGameOver.enabled = false;
            if (_containerGameWin != null) _containerGameWin.enabled = false;
            
            // Hiding disables both containers and resumes the battle, and the null-conditional
            // skips the resume when nothing was injected.
            _battle?.ContinueBattle();
        }
        
        public void ShowGameWin()
        {
            // Only one container is left enabled.
            _containerGameOver.enabled = false;
            _containerGameWin.enabled = true;
        }
        
        public void ShowGameLose()
        {
            _containerGameWin.enabled = false;
            _containerGameOver.enabled = true;
        }
        
        private void OnClickPreviousWaveButton()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            _battle.RestartBattle();
            Close();
        }
        
        private void OnClickExitWinButton()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            // Saving happens before results are finalized, so the win is stored first.
            _savesService.Save(executeBeforeSave: true);
            ShowResults(isWin: true).Forget();
        }

        private void OnClickExitDefeatButton()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            ShowResults(isWin: false).Forget();
        }

        private async UniTask ShowResults(bool isWin)
        {
            // A defeat wipes the save and the last level number before the window closes.
            if (!isWin)
            {
                _savesService.Reset();
                _savesService.ResetLastLevelNumber();
            }
            
            Close();
            
            // Results are finalized last, after any reset and after the window has closed.
            _levelExpController.FinalizeResults();
        }
    }
}
