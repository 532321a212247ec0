/*
 * Keeps named integer counters of two kinds. Persistent counters are loaded in Initialize and
 * saved through IDataService after every Increment. Session counters live only in memory.
 * Initialize must run before GetValue or Increment, because _storage is null until then.
 */
using System.Collections.Generic;
using CR.DataService;
using Zenject;

namespace LORNEREX.Runtime.Statistics
{
    public sealed class Statistics : IInitializable, IStatistics
    {
        private const string DataKey = "Statistics";

        private readonly IDataService _dataService;
        private readonly Dictionary<string, int> _sessionStorage = new Dictionary<string, int>();
        private Dictionary<string, int> _storage;

        public Statistics(IDataService dataService)
        {
            _dataService = dataService;
        }

        public void Initialize()
        {
            // An empty dictionary is passed as the fallback for when no statistics have been saved
            // yet.
            _dataService.TryGet(DataKey, out _storage, new Dictionary<string, int>());
        }

        public int GetValue(string key)
        {
            if (_storage.TryGetValue(key, out int value))
            {
                return value;
            }

            // A key that was never incremented reads as 0.
            return 0;
        }

        public int Increment(string key)
        {
            // TryAdd leaves an existing count unchanged and starts a new key at 0, so the first
            // Increment returns 1.
            _storage.TryAdd(key, 0);
            _storage[key] += 1;
            // The whole dictionary is saved on every increment.
            _dataService.Save(DataKey, _storage);
            return _storage[key];
        }
        
        public int GetSessionValue(string key)
        {
            if (_sessionStorage.TryGetValue(key, out int value))
            {
                return value;
            }

            return 0;
        }
        public int IncrementSession(string key)
        {
            _sessionStorage.TryAdd(key, 0);
            _sessionStorage[key] += 1;
            return _sessionStorage[key];
        }

        public void ResetSession(string key)
        {
            if (!_sessionStorage.ContainsKey(key))
            {
                return;
            }

            // Unknown keys are left absent; GetSessionValue returns 0 for them either way.
            _sessionStorage[key] = 0;
        }
    }
}
