/*
 * Shows one algorithm entry as a head text plus one child row per unit statistic, and switches
 * between closed, selected and empty panels. Construct must run before Display, because Display
 * reads both the translator and the display settings. Display spawns AlgorithmParameterView rows
 * and ends in the closed state. After that, the select and release buttons swap between the closed
 * and selected panels.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.TranslatorService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows
{
    public class AlgorithmElementView : MonoBehaviour
    {
        [SerializeField] private GameObject _closedView;
        [SerializeField] private GameObject _selectedView;
        [SerializeField] private GameObject _emptyView;

        [SerializeField] private Button _selectButton;
        [SerializeField] private Button _releaseButton;

        [SerializeField] private TMP_Text _closedHeadText;
        [SerializeField] private TMP_Text _selectedHeadText;

        [SerializeField] private Transform _parametersSpawnParent;
        [SerializeField] private AlgorithmParameterView _parameterPrefab;

        private ITranslator _translator;
        private StatsValueDisplaySettings _settings;

        /// <summary>
        /// AlgorithmsScrollView calls this right after instantiating the element; both fields stay
        /// null until then.
        /// </summary>
        public void Construct(ITranslator translator, StatsValueDisplaySettings settings)
        {
            _settings = settings;
            _translator = translator;
        }

        private void Awake()
        {
            _selectButton.onClick.AddListener(ShowSelectedView);
            _releaseButton.onClick.AddListener(ShowReleaseView);
        }

        private void OnDestroy()
        {
            _selectButton.onClick.RemoveListener(ShowSelectedView);
            _releaseButton.onClick.RemoveListener(ShowReleaseView);
        }

        public void Display(string headText, Dictionary<Statistics.UnitStats, float> parameters)
        {
            _selectedHeadText.text = headText;
            _closedHeadText.text = headText;
            int index = 0;
            
            // A stat gets a row only if the settings map it to a unit key and its name translates
            // to a non-empty string. With Translator, a missing key returns the key itself in the
            // editor but an empty string in builds, so some rows can appear in the editor only.
            // Rows are appended and never cleared, so repeated Display calls stack up.
            foreach (var parameter in parameters)
            {
                if (_settings.UnitStats.ContainsKey(parameter.Key) && 
                    string.IsNullOrEmpty(_translator.GetUnitStatistic(parameter.Key)) == false)
                {
                    var view = Instantiate(_parameterPrefab, _parametersSpawnParent);
                    
                    // The value uses the custom format #.##: 3.456 becomes 3.46, 2 becomes 2, and
                    // 0 becomes an empty string. The translated unit follows it.
                    view.Display(_translator.GetUnitStatistic(parameter.Key), 
                                 $"{parameter.Value:#.##} {_translator.Get(_settings.UnitStats[parameter.Key])}", 
                                 index >= parameters.Count - 1);
                    index++;
                }
            }

            ShowReleaseView();
        }

        public void ShowEmptyView() => 
            ChangeView(false, true);

        public void ShowReleaseView() => 
            ChangeView(false, false);

        private void ShowSelectedView() => 
            ChangeView(true, false);

        /// <summary>
        /// Empty wins over selected: when isEmpty is true, only the empty panel is active.
        /// Otherwise exactly one of the closed and selected panels is active.
        /// </summary>
        private void ChangeView(bool isSelected, bool isEmpty)
        {
            _closedView.SetActive(!isSelected && !isEmpty);
            _selectedView.SetActive(isSelected && !isEmpty);
            _emptyView.SetActive(isEmpty);
        }
    }
}
