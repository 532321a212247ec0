/*
 * Shows and edits placement settings for enemies: the selected enemy unit's translated name and
 * max HP, and the first subwave's spawn delay and infinity flag. Construct wires the panel to the
 * placement's selection event, to battle setup and to the grid HUD switch, and each of these
 * redraws the UI. Edits write straight into the wave controller's first subwave and then redraw
 * the wave controls from that data, so the controls show the stored values.
 */
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime
{
    public class PolygonEnemySettingsPanel : MonoBehaviour
    {
        [Header("Unit")]
        [SerializeField] private GameObject _unitSettingsPanel;
        [SerializeField] private TMP_Text _unitNameText;
        [SerializeField] private TMP_Text _unitHPText;
        
        [Header("Wave")]
        [SerializeField] private GameObject _delayControlPanel;
        [SerializeField] private Slider _spawnDelaySlider;
        [SerializeField] private TMP_Text _spawnDelayText;
        [SerializeField] private TumblerToggle _subwaveInfinityToggle;

        private EnemyUnitPlacement _enemyUnitPlacement;
        private IWaveController _waveController;
        private ITranslator _translator;

        [Inject]
        public void Construct(EnemyUnitPlacement enemyUnitPlacement, IBattle battle, ITranslator translator, 
            IWaveController waveController, GridHUDSwitch gridHUDSwitch)
        {
            _enemyUnitPlacement = enemyUnitPlacement;
            _enemyUnitPlacement.OnEnemyUnitSelected += SetUnitPanel;

            _waveController = waveController;
            _translator = translator;
            
            battle.BattleSetupCompleted += AdjustUI;
            
            gridHUDSwitch.OnSwitch += Switch;
            // Applies the switch's current state at once, so the panel starts hidden or shown to
            // match without waiting for the next switch event.
            Switch(gridHUDSwitch.IsPlayerUnitMagazine);
        }

        /// <summary>
        /// The panel is active only while the switch state is false, and the unit panel is checked
        /// again because its visibility depends on activeSelf.
        /// </summary>
        private void Switch(bool state)
        {
            gameObject.SetActive(!state);
            AdjustUI();
        }

        private void AdjustUI()
        {
            SetWavePanel();
            SetUnitPanel();
        }

        private void SetWavePanel()
        {
            // Only the first subwave is read or edited here, so the list must hold at least one
            // entry.
            bool isInfinite = _waveController.WaveInfo.SubWaveList[0].IsInfinite;
            _subwaveInfinityToggle.SetIsOnWithoutNotify(isInfinite);

            int value = (int)_waveController.WaveInfo.SubWaveList[0].TimeToNextSubWave;
            // The delay controls are shown only for an infinite subwave.
            _delayControlPanel.gameObject.SetActive(isInfinite);
            _spawnDelaySlider.SetValueWithoutNotify(value);
            _spawnDelayText.text = $"{value}/{_spawnDelaySlider.maxValue}";
        }

        private void SetUnitPanel()
        {
            // The unit panel is hidden when nothing is selected or when the whole panel is
            // inactive.
            bool showPanel = _enemyUnitPlacement.LastSelectedUnit != null && gameObject.activeSelf;
            
            _unitSettingsPanel.SetActive(showPanel);

            if (showPanel)
            {
                EnemyConfigPair currentPreviewConfigPair = _enemyUnitPlacement.GetCurrentPreviewConfig();
                _unitNameText.text = _translator.GetEnemyName(currentPreviewConfigPair.Name);
                _unitHPText.text = ((int)currentPreviewConfigPair.Config.MaxHP).ToString();
            }
        }

        public void SetSubwaveSpawnDelay(float spawnDelay)
        {
            // The cast truncates toward zero, so 3.7 is stored and shown as 3.
            int valueToInt = (int)spawnDelay;
            _waveController.WaveInfo.SubWaveList[0].TimeToNextSubWave = valueToInt;
            SetWavePanel();
        }

        public void ToggleSubwaveInfinity(bool state)
        {
            _waveController.WaveInfo.SubWaveList[0].IsInfinite = state;
            SetWavePanel();
        }

        public void DeleteEnemy()
        {
            _enemyUnitPlacement.DeletePreview(_enemyUnitPlacement.LastSelectedUnit);
            SetUnitPanel();
        }
    }
}
