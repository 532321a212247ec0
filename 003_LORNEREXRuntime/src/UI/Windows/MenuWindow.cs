/*
 * In-battle menu window with continue and exit buttons. Opening pauses the battle unless it is
 * already paused, and hiding resumes it only if this window did the pausing. Exit resumes the
 * battle, loads the saves and enters the scene-loading state for the main menu.
 */
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using UnityEngine;
using UnityEngine.UI;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Sounds;
using Zenject;
using GameStateMachine = BRAMENEX.GameStateMachineService.IGameStateMachine;

namespace LORNEREX.Runtime.UI.Windows
{
    public sealed class MenuWindow : Window
    {
        [SerializeField] private Button _continueButton;
        [SerializeField] private Button _exitButton;
        
        private GameStateMachine _gameStateMachine;
        private IBattle _battle;
        private SavesService _savesService;
    
        /// <summary>
        /// True when the battle was already paused at open, in which case Hide leaves it paused.
        /// Example: opening during a pause sets this flag, and Hide then skips ContinueBattle and
        /// resets it to false.
        /// </summary>
        private bool _battleWasPause;

        [Inject]
        private void Construct(GameStateMachine gameStateMachine, IBattle battle, SavesService savesService)
        {
            _gameStateMachine = gameStateMachine;
            _battle = battle;
            _savesService = savesService;
        }
    
        public override void Subscribe()
        {
            _continueButton.onClick.AddListener(OnContinueButtonClick);
            _exitButton.onClick.AddListener(OnExitButtonClick);
        }

        public override void Unsubscribe()
        {
            _continueButton.onClick.RemoveListener(OnContinueButtonClick);
            _exitButton.onClick.RemoveListener(OnExitButtonClick);
        }

        public override void Open()
        {
            base.Open();

            // Without this check, a window opened over an existing pause would resume the battle
            // when it closes.
            if (!_battle.IsPause)
                _battle.PauseBattle();
            else
                _battleWasPause = true;
        }

        public override void Hide()
        {
            base.Hide();

            if (!_battleWasPause) _battle.ContinueBattle();
            
            // Reset so the next open decides afresh.
            _battleWasPause = false;
        }
        
        private void OnContinueButtonClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            Close();
        }

        private void OnExitButtonClick()
        {
            SoundService.PlayShotSound(SoundsID.UIButtonClick);
            _battle.ContinueBattle();
            _savesService.Load();
            _gameStateMachine.Enter<LoadSceneState, string, int>(AssetName.Scene.MainMenu, 0);
        }
    }
}
