/*
 * Owns the player's save data and keeps a working GameInfo in step with the one stored inside
 * PlayerInfo. Load runs at Zenject initialization. It reads or creates PlayerInfo, makes sure
 * there is at least one GameInfo, resizes the level unlock list to the current level count and
 * restores honey. It then copies the stored GameInfo into the working copy. Save adds the working
 * copy back into PlayerInfo and stores honey amounts before writing. Events let other systems
 * respond before and after loads, saves and resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using CR.DataService;
using BRAMENEX.LogService;
using ModestTree;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Saves
{
public class SavesService : IInitializable
    {
        public PlayerInfo PlayerInfo;
        /// <summary>
        /// Readonly, so listeners keep the same instance across loads; UpdateGameInfo refreshes its
        /// contents instead.
        /// </summary>
        public readonly GameInfo GameInfo = new();

        public bool IsNewGame;

        public event Action AfterLoad;
        public event Action BeforeSave;
        public event Action AfterSave;
        public event Action BeforeReset;

        private readonly IDataService _dataService;
        private readonly IStaticDataService _staticDataService;

        public SavesService(IDataService dataService, IStaticDataService staticDataService)
        {
            _dataService = dataService;
            _staticDataService = staticDataService;
        }

        public void Initialize() => Load();

        /// <summary>
        /// Full wipe: unlocked levels and bear are lost as well, and the list is rebuilt with only
        /// the first level unlocked.
        /// </summary>
        public void ResetProgress()
        {
            PlayerInfo = new PlayerInfo();
            PlayerInfo.AddGameInfo(new GameInfo());
            FillMissingLevels(PlayerInfo);
            UpdateGameInfo();
            Save();
        }

        /// <summary>
        /// Starts a new run but copies the old unlock list and bear from the current PlayerInfo
        /// before replacing it.
        /// </summary>
        public void Reset()
        {
            BeforeReset?.Invoke();

            PlayerInfo info = new PlayerInfo();

            GameInfo gameInfo = new GameInfo();
            info.AddGameInfo(gameInfo);
            info.UnlockedLevels = Enumerable.ToList(PlayerInfo.UnlockedLevels);
            info.Bear = PlayerInfo.Bear;
            FillMissingLevels(info);

            PlayerInfo = info;
            UpdateGameInfo();

            Save();
        }

        /// <summary>
        /// Changes memory only; the value reaches disk on the next Save.
        /// </summary>
        public void ResetLastLevelNumber()
        {
            PlayerInfo.LastLevelNumber = -1;
        }

        public void UpdateGameInfo() => GameInfo.Copy(PlayerInfo.GameInfo);

        public void Load()
        {
            // A missing save yields a fresh PlayerInfo, and isSaveExists drives the first write
            // further down.
            bool isSaveExists = _dataService.TryGet(SaveKeys.PlayerSaveNameKey, out PlayerInfo, new PlayerInfo());

            if (PlayerInfo.GameInfoCount == 0)
            {
                PlayerInfo.AddGameInfo(new GameInfo());
            }

            FillMissingLevels(PlayerInfo);

            foreach (GameInfo gameInfo in PlayerInfo.GameInfos)
            {
                gameInfo.LoadHoneyAmount();
            }

            UpdateGameInfo();

            AfterLoad?.Invoke();
            if (!isSaveExists)
            {
                Save();
            }
        }

        /// <summary>
        /// Makes UnlockedLevels match the current number of levels. An empty list becomes all
        /// locked except the first: 5 levels give [true,false,false,false,false]. A list of a
        /// different size is rebuilt with the old flags kept and false as padding. Its first and
        /// last entries are then forced to true: [true,true,false] with 5 levels gives
        /// [true,true,false,false,true]. A longer list is cut to the level count.
        /// </summary>
        private void FillMissingLevels(PlayerInfo info)
        {
            if (info.UnlockedLevels.IsEmpty())
            {
                int levelsCount = _staticDataService.LevelsInfo.Count;
                info.UnlockedLevels = new(levelsCount);
                for (int i = 0; i < levelsCount; i++)
                {
                    info.UnlockedLevels.Add(false);
                }
                info.UnlockedLevels[0] = true;

                return;
            }

            int currentLevelCount = _staticDataService.LevelsInfo.Count;
            if (currentLevelCount != info.UnlockedLevels.Count)
            {
                int levelsCount = currentLevelCount;
                List<bool> biggerCollection = new List<bool>(levelsCount);
                for (int i = 0; i < levelsCount; i++)
                {
                    biggerCollection
                        .Add(i < info.UnlockedLevels.Count ? info.UnlockedLevels[i] : false);
                }
                biggerCollection[0] = true;
                biggerCollection[^1] = true;

                info.UnlockedLevels = biggerCollection;
            }
        }

        public void Save(bool executeBeforeSave = true)
        {
            // Pass false to skip BeforeSave handlers, for example when calling from one of them.
            if (executeBeforeSave)
            {
                BeforeSave?.Invoke();
            }
            // Pushes the working copy into PlayerInfo before honey amounts are stored and
            // everything is serialized.
            PlayerInfo.AddGameInfo(GameInfo);
            foreach (GameInfo gameInfo in PlayerInfo.GameInfos)
            {
                gameInfo.SaveHoneyAmount();
            }
            _dataService.Save(SaveKeys.PlayerSaveNameKey, PlayerInfo);

            LogService.Log<SavesService>("Player progress saved!", LogLevel.Debug);

            AfterSave?.Invoke();
        }
    }
}
