/*
 * Fills a scroll list with one GameExperienceElementView per player statistic and shows the online
 * or offline headers according to isOnline. Construct must run before Display, because the row
 * filter and the texts depend on the translator.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.TranslatorService;
using UnityEngine;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows
{
    public class GameExperienceScrollView : MonoBehaviour
    {
        [SerializeField] private Transform _spawnParent;
        [SerializeField] private GameExperienceElementView _elementViewPrefab;
        [SerializeField] private StatsValueDisplaySettings _settings;

        [SerializeField] private GameObject _onlineHeaders;
        [SerializeField] private GameObject _offlineHeaders;

        ITranslator _translator;

        public void Construct(ITranslator translator)
        {
            _translator = translator;
        }

        public void Display(Dictionary<Statistics.PlayerStats, float> statistics, bool isOnline)
        {
            _onlineHeaders.gameObject.SetActive(isOnline);
            _offlineHeaders.gameObject.SetActive(!isOnline);
            
            foreach (var stat in statistics)
            {
                // Only stats that have a unit key in the settings and a non-empty translated name
                // get a row. Values use the #.## format, so 12.5 shows as 12.5 and 0 shows as an
                // empty string before the translated unit. Rows accumulate across calls.
                if (_settings.PlayerStats.ContainsKey(stat.Key) && 
                    string.IsNullOrEmpty(_translator.GetPlayerStatistic(stat.Key)) == false)
                {
                    Instantiate(_elementViewPrefab, _spawnParent)
                        .Display(_translator.GetPlayerStatistic(stat.Key), 
                                 $"{stat.Value:#.##} {_translator.Get(_settings.PlayerStats[stat.Key])}");
                }
            }
        }
    }
}
