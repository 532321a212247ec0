/*
 * Holds a player's saved progress for Newtonsoft.Json serialization: a short list of game states
 * ordered newest first, plus level unlocks, bear selection and per-bear info. AddGameInfo stores a
 * copy of the incoming state. It replaces an entry whose wave counters match, or else inserts the
 * copy at the front, then trims the list to GameInfoMaxCount. GameInfo and GameInfoCount are
 * JsonIgnore'd views, so only the list and GameInfoNumber are written.
 */
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Meta;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player
{
    [Serializable]
    public class PlayerInfo
    {
        /// <summary>
        /// Cap on stored game states; after each AddGameInfo at most two remain.
        /// </summary>
        private const int GameInfoMaxCount = 2;

        public readonly List<GameInfo> GameInfos;
        /// <summary>
        /// Index read by GameInfo; none of the add or remove methods here change it, so it can
        /// point past the end after a removal.
        /// </summary>
        public int GameInfoNumber;

        public BearID Bear;

        /// <summary>
        /// Requires GameInfoNumber to be a valid index; with an empty list even 0 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [JsonIgnore] public GameInfo GameInfo => GameInfos[GameInfoNumber];
        [JsonIgnore] public int GameInfoCount => GameInfos.Count;

        public int LastLevelNumber;
        public List<bool> UnlockedLevels;
        public HashSet<int> TalentAchievementSent;
        public BearID CurrentBear;
        public Dictionary<BearID, BearInfo> BearsInfo = new()
        {
            { BearID.Constructor, new BearInfo() },
            { BearID.Programmer, new BearInfo() },
            { BearID.Beekeeper, new BearInfo() }
        };

        public PlayerInfo()
        {
            GameInfos = new List<GameInfo>();
            Bear = BearID.Beekeeper;
            LastLevelNumber = -1;
            UnlockedLevels = new List<bool>();
            TalentAchievementSent = new HashSet<int>();
            CurrentBear = BearID.Beekeeper;
        }

        public void AddGameInfo(GameInfo gameInfo)
        {
            // The list stores a fresh GameInfo filled through Copy, not the caller's instance.
            GameInfo newGameInfo = new();
            newGameInfo.Copy(gameInfo);
            bool alreadyContains = false;
            for (int i = 0; i < GameInfoCount; i++)
            {
                // Two states count as the same save when both wave counters are equal; the match
                // is overwritten in place and keeps its position.
                if (newGameInfo.LastWaveNumber == GameInfos[i].LastWaveNumber &&
                    newGameInfo.LastInfiniteWaveNumber == GameInfos[i].LastInfiniteWaveNumber)
                {
                    GameInfos[i] = newGameInfo;
                    alreadyContains = true;
                    break;
                }
            }

            if (!alreadyContains)
            {
                // New states go to index 0, so with [A, B] adding C gives [C, A, B], and the trim
                // below drops B.
                GameInfos.Insert(0, newGameInfo);
            }

            if (GameInfoCount > GameInfoMaxCount)
            {
                RemoveOldestGameInfo();
            }
        }

        public void RemoveOldestGameInfo()
        {
            // Both removal methods leave at least one entry in place.
            if (GameInfoCount > 1)
                GameInfos.RemoveAt(GameInfoCount - 1);
        }

        public void RemoveNewestGameInfo()
        {
            if (GameInfoCount > 1)
                GameInfos.RemoveAt(0);
        }

        public override string ToString()
        {
            string result = "";
            for (int i = 0; i < GameInfoCount; i++)
            {
                result += $"\nGameInfo #{i}: \n{GameInfos[i]}";
            }

            result += $"\nGameInfoNumber: {GameInfoNumber}";
            return result;
        }
    }
}
