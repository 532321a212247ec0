/*
 * Tracks which waves each bear has passed, as a set of (level, waveIndex) pairs for each BearID,
 * saved under one key through IDataService. Zenject calls Initialize to load the saved data.
 * SavePassed adds a pair and writes the whole dictionary back, while IsPassed reads only from
 * memory.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic;
using CR.DataService;
using Zenject;

namespace LORNEREX.Runtime.Data.Waves
{
    public class PassedWavesContainer : IInitializable
    {
         private const string SaveKey = "PassedWaves";
    
        private readonly IDataService _dataService;
        /// <summary>
        /// Initialize replaces this dictionary with the loaded or default one; any call made before
        /// Initialize works on this empty instance.
        /// </summary>
        private Dictionary<BearID, HashSet<(int level, int waveIndex)>> _passedWaves = new(3);
    
        public PassedWavesContainer(IDataService dataService)
        {
            _dataService = dataService;
        }

        public void Initialize()
        {
            _dataService.TryGet(SaveKey, out _passedWaves, new Dictionary<BearID, HashSet<(int level, int waveIndex)>>());
        }

        public void SavePassed(BearID bear, int level, int waveIndex)
        {
            // TryAdd leaves an existing set untouched. For example, calling SavePassed(bear, 2, 1)
            // twice stores the pair once but writes to the data service twice.
            _passedWaves.TryAdd(bear, new HashSet<(int level, int waveIndex)>(5));
            _passedWaves[bear].Add((level, waveIndex));
        
            _dataService.Set(SaveKey, _passedWaves);
        }

        public bool IsPassed(BearID bear, int level, int waveIndex)
        {
            return _passedWaves.ContainsKey(bear) && _passedWaves[bear].Contains((level, waveIndex));
        }
    }
}
