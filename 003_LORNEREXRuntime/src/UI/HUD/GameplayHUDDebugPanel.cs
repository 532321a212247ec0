/*
 * Provides a debug panel for the battle: buttons kill all enemies or player units, step between
 * waves, complete the current wave, and add or remove fixed honey amounts. Start wires every
 * button straight to spawner and saves-service methods. It also subscribes to wave and
 * battle-state changes, which keep the wave buttons' interactable states current. At the end of
 * Start the panel's visibility is toggled and the whole holder is deactivated, so the panel starts
 * hidden.
 */
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Saves;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    public class GameplayHUDDebugPanel : MonoBehaviour
    {
        [SerializeField] private GameObject _holder;
        [SerializeField] private GameObject _panel;
        [SerializeField] private Button _panelShowButton;

        [SerializeField] private Button _killAllEnemiesButton;
        [SerializeField] private Button _killAllPlayerUnitsButton;

        [SerializeField] private Button _previousWaveButton;
        [SerializeField] private Button _nextWaveButton;
        [SerializeField] private Button _completeWaveButton;

        /// <summary>
        /// Parallel lists: entry i of each button list uses amount i, so both button lists need at
        /// least as many entries as this one.
        /// </summary>
        [SerializeField] private List<uint> _honeyButtonsValues;
        [SerializeField] private List<Button> _plusHoneyButtons;
        [SerializeField] private List<Button> _minusHoneyButtons;
        
        private EnemySpawner _enemySpawner;
        private PlayerUnitSpawner _playerUnitSpawner;
        private BattleState _battleState;
        private SavesService _savesService;
        private IWaveController _waveController;

        [Inject]
        private void Construct(EnemySpawner enemySpawner, IWaveController waveController, PlayerUnitSpawner playerUnitSpawner, BattleState battleState, SavesService savesService)
        {
            _enemySpawner = enemySpawner;
            _waveController = waveController;
            _playerUnitSpawner = playerUnitSpawner;
            _battleState = battleState;
            _savesService = savesService;
        }

        /// <summary>
        /// Wires the buttons, syncs their states once, then hides the holder; the listeners stay
        /// attached while it is inactive.
        /// </summary>
        private void Start()
        {
            _panelShowButton.onClick.AddListener(OnPanelShowButtonPressed);
            _killAllEnemiesButton.onClick.AddListener(_enemySpawner.KillAllEnemies);
            _killAllPlayerUnitsButton.onClick.AddListener(_playerUnitSpawner.KillAllPlayerUnits);

            _previousWaveButton.onClick.AddListener(_enemySpawner.SetPreviousWave);
            _nextWaveButton.onClick.AddListener(_enemySpawner.SetNextWave);
            _completeWaveButton.onClick.AddListener(_enemySpawner.CompleteWave);

            for (int i = 0; i < _honeyButtonsValues.Count; i++)
            {
                // Copies the loop variable so each lambda keeps its own index. Capturing i
                // directly would give every button the final value, which is out of range.
                var index = i;
                
                // Plus buttons call Honey.Sell and minus buttons call Honey.Buy, each with the
                // configured amount for that slot.
                _plusHoneyButtons[i].onClick.AddListener(() => AddHoney(_honeyButtonsValues[index]));
                _minusHoneyButtons[i].onClick.AddListener(() => SpendHoney(_honeyButtonsValues[index]));
            }
            
            _enemySpawner.WaveUpdated += UpdateWaveButtons;
            _battleState.StateChanged += UpdateWaveCompleteButton;

            UpdateWaveButtons();
            UpdateWaveCompleteButton();
            // Toggles the inner panel once, so it ends up in the opposite of its scene-saved
            // active state.
            OnPanelShowButtonPressed();

            _holder.SetActive(false);
        }

        private void OnPanelShowButtonPressed()
        {
            _panel.SetActive(!_panel.activeSelf);
        }

        private void UpdateWaveButtons()
        {
            // Previous is blocked on the first wave and next on the last, as reported by the wave
            // controller.
            _previousWaveButton.interactable = !_waveController.IsFirst;
            _nextWaveButton.interactable = !_waveController.IsLast;
        }

        private void UpdateWaveCompleteButton()
        {
            // Wave completion is allowed only during the defence phase, and it is re-evaluated on
            // every battle state change.
            _completeWaveButton.interactable = _battleState.IsDefence;
        }

        private void AddHoney(uint amount) => _savesService.GameInfo.Honey.Sell(amount);

        private void SpendHoney(uint amount)
        {
            _savesService.GameInfo.Honey.Buy(amount);
        }
    }
}
