/*
 * Collects statistics for the current wave and keeps a per-wave history that is persisted through
 * the data service. When a wave starts, a fresh WaveStatisticData is filled with playthrough ids,
 * level and wave indices, honey, a try counter and enemy counts. While the wave runs, the Add
 * overloads accumulate unit and player stats, and the first stat for a unit snapshots its info and
 * tracks its health. When the wave stops, the record is stored at its wave index in the history
 * and the whole list is saved. Health subscriptions are undone at each wave boundary and on
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using CR.DataService;
using NanoidDotNet;
using Zenject;

namespace LORNEREX.Runtime.Statistics
{
    public sealed class WaveStatistics : IInitializable, IDisposable, IWaveStatistics
    {
        public const string HistoryDataKey = "WaveStatisticsHistory";
        public const string LevelPlaythroughDataKey = "LevelPlaythroughGUID";

        /// <summary>
        /// Indexed by full wave index, so history[i] holds the record for wave i.
        /// </summary>
        private List<WaveStatisticData> _history = new List<WaveStatisticData>();
        private string _levelPlaythroughGUID;
        /// <summary>
        /// Each entry unsubscribes one health handler added in TryAddUnitInfo.
        /// </summary>
        private readonly List<Action> _healthHandlerRemovers = new List<Action>();

        private readonly LevelGrid _levelGrid;
        private readonly BattleState _battleState;
        private readonly SavesService _savesService;
        private readonly IUnitArtefactsCacheController _unitArtefactsCacheController;
        private readonly IDataService _dataService;
        private readonly IWaveController _waveController;

        public IReadOnlyList<WaveStatisticData> History => _history;
        public WaveStatisticData Data { private set; get; } = WaveStatisticData.NewEmpty();

        public WaveStatistics(LevelGrid levelGrid, BattleState battleState, SavesService savesService,
            IUnitArtefactsCacheController unitArtefactsCacheController, IDataService dataService,
            IWaveController waveController)
        {
            _levelGrid = levelGrid;
            _battleState = battleState;
            _savesService = savesService;
            _unitArtefactsCacheController = unitArtefactsCacheController;
            _dataService = dataService;
            _waveController = waveController;
        }

        public void Initialize()
        {
            // A missing key yields an empty list, and a new game then discards any loaded history.
            _dataService.TryGet(HistoryDataKey, out _history, new List<WaveStatisticData>());

            if (_savesService.IsNewGame)
                _history.Clear();

            // A new game always gets a new 10-character id from digits and lowercase letters; a
            // continued game reuses the saved id or generates one if none exists.
            if (_savesService.IsNewGame)
                _levelPlaythroughGUID = NanoidDotNet.Nanoid.Generate("0123456789abcdefghijklmnopqrstuvwxyz", 10);
            else
                _dataService.TryGet(LevelPlaythroughDataKey, out _levelPlaythroughGUID,
                    NanoidDotNet.Nanoid.Generate("0123456789abcdefghijklmnopqrstuvwxyz", 10));

            // Saved every time, so a newly generated id persists for later sessions.
            _dataService.Save(LevelPlaythroughDataKey, _levelPlaythroughGUID);

            _battleState.OnWaveStarted += OnWaveStarted;
            _battleState.OnWaveStopped += OnWaveStopped;
        }

        public void Dispose()
        {
            _battleState.OnWaveStarted -= OnWaveStarted;
            _battleState.OnWaveStopped -= OnWaveStopped;
            RemoveHealthHandlers();
        }

        private void RemoveHealthHandlers()
        {
            foreach (var remove in _healthHandlerRemovers)
                remove();
            _healthHandlerRemovers.Clear();
        }

        private void OnWaveStarted()
        {
            RemoveHealthHandlers();
            int tries = 0;
            // Only the latest entry is checked; for example, if it is wave 3 with Tries 2 and wave
            // 3 starts again, the new record gets Tries 3, otherwise Tries is 1.
            if (_history.Count > 0)
            {
                if (_history[^1].WaveIndex == _waveController.FullWaveIndex)
                    tries = _history[^1].Tries;
            }

            Data = WaveStatisticData.NewEmpty();
            Data.LevelPlaythroughGUID = _levelPlaythroughGUID;
            Data.WavePlaythroughGUID = Nanoid.Generate("0123456789abcdefghijklmnopqrstuvwxyz", 10);
            Data.LevelIndex = _waveController.Level;
            Data.WaveIndex = _waveController.FullWaveIndex;
            Data.HoneyLeft = _savesService.GameInfo.Honey.Amount;
            Data.Tries = tries + 1;

            // Counts each character across all sub-waves; a character listed twice in one sub-wave
            // and once in another ends with a count of 3.
            var enemies = _waveController.WaveGroup.WaveList.SelectMany(info => info.SubWaveList);
            foreach (var subWaveInfo in enemies)
            {
                subWaveInfo.CharactersList.ForEach(x =>
                {
                    if (!Data.EnemiesCount.TryAdd(x.Character, 1))
                        Data.EnemiesCount[x.Character]++;
                });
            }
        }

        private void OnWaveStopped()
        {
            RemoveHealthHandlers();
            Data.BaseHealthLeft = _savesService.GameInfo.PlayerBaseHealth;
            int index = _waveController.FullWaveIndex;
            // Three cases: overwrite an existing slot, append at the end, or pad the gap. For
            // example, with 2 entries and index 4, empty records fill slots 2 and 3 and Data goes
            // into slot 4.
            if (index < _history.Count)
            {
                _history[index] = Data;
            }
            else if (index == _history.Count)
            {
                _history.Add(Data);
            }
            else
            {
                while (_history.Count < index)
                    _history.Add(WaveStatisticData.NewEmpty());

                _history.Add(Data);
            }

            // The full list is rewritten on each wave stop.
            _dataService.Save(HistoryDataKey, _history);
        }

        public void Add(PlayerUnit unit, UnitStats statKey, float value)
        {
            TryAddUnitInfo(unit);

            // For unit id "a1" and stat Damage the key is "a1.Damage"; the debug panel splits it
            // on '.' to recover both parts.
            string statisticsKey = $"{unit.Id}.{statKey}";

            // Creates the entry at zero first, so the += below always finds the key.
            Data.UnitStats.TryAdd(statisticsKey, 0);
            Data.UnitStats[statisticsKey] += value;
        }

        public void Add(PlayerStats stat, float value)
        {
            Data.PlayerStats.TryAdd(stat, 0);
            Data.PlayerStats[stat] += value;
        }

        private void TryAddUnitInfo(PlayerUnit unit)
        {
            var id = unit.Id;
            // Only the first stat reported for a unit in a wave records its info, behaviour
            // snapshot and health handler.
            if (Data.UnitInfos.ContainsKey(id))
                return;

            // The unit's current behaviour is stored through the cache controller, and the
            // returned file name is kept in the info.
            var fileName = _unitArtefactsCacheController.SaveUnitBehaviour(unit.Type, unit.Robot);

            var info = new StatisticsUnitInfo()
            {
                Name = id,
                Type = unit.Type,
                IsDefaultHsm = unit.Robot.HsmIsDefault,
                BehaviourName = unit.Robot.Hsm.Name,
                BehaviourPath = fileName,
                GridPosition = _levelGrid.GetGridPos(unit.transform.position),
                UpgradeLevel = unit.Config.Level
            };

            // The handler keeps writing into this info until the wave stops or a new record
            // starts.
            void OnHpChanged() => info.CurrentHealth = unit.Health.Current;
            unit.Health.OnCurrentHPChanged += OnHpChanged;
            // Stores the matching unsubscribe so RemoveHealthHandlers can detach it later.
            _healthHandlerRemovers.Add(() => unit.Health.OnCurrentHPChanged -= OnHpChanged);

            Data.UnitInfos.Add(id, info);
        }
    }
}
