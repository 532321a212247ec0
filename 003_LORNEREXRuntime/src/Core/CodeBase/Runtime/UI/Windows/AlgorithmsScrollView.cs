/*
 * Fills a scroll list with one AlgorithmElementView per behaviour entry, showing the online or
 * offline header set according to isOnline. Construct must run first, so each spawned element can
 * receive the translator along with the serialized display settings. New elements are appended
 * without removing earlier ones.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.TranslatorService;
using UnityEngine;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows
{
    public class AlgorithmsScrollView : MonoBehaviour
    {
        [SerializeField] private Transform _spawnParent;
        [SerializeField] private AlgorithmElementView _elementViewPrefab;
        [SerializeField] private StatsValueDisplaySettings _settings;

        [SerializeField] private GameObject _onlineHeaders;
        [SerializeField] private GameObject _offlineHeaders;

        ITranslator _translator;

        public void Construct(ITranslator translator)
        {
            _translator = translator;
        }

        public void Display(Dictionary<string, UnitStatisticByBehaviour> statisticData, bool isOnline)
        {
            _onlineHeaders.gameObject.SetActive(isOnline);
            _offlineHeaders.gameObject.SetActive(!isOnline);
            
            foreach (var data in statisticData)
            {
                var view = Instantiate(_elementViewPrefab, _spawnParent);
                // This has to come before the element's Display, which reads both injected values.
                view.Construct(_translator, _settings);
                view.Display(data.Value.BehaviourName, data.Value.Stats);
            }
        }
    }
}
