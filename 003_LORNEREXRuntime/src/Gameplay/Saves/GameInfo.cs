/*
 * Per-run state that is saved to disk: honey, last wave numbers, base health, placed units and
 * finished waves. Honey lives in a Honey object that is not serialized. SaveHoneyAmount copies its
 * amount into a private serialized field before writing, and LoadHoneyAmount copies it back after
 * reading. Copy moves another instance's values into this one without replacing the Honey object
 * itself.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence;
using Newtonsoft.Json;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Saves
{
    [Serializable]
    public class GameInfo
    {
        [JsonIgnore]
        public readonly Honey Honey = new(100); // Base honey amount
        public int LastWaveNumber;
        public int LastInfiniteWaveNumber;
        public int PlayerBaseHealth;

        /// <summary>
        /// The serialized form of Honey.Amount. It is only current after SaveHoneyAmount.
        /// </summary>
        [JsonProperty]
        private uint _honeyAmount;

        public List<PlayerUnitInfo> PlayerUnitsInfo = new();
        public List<CompletedWaveInfo> CompletedWaves = new();

        public void Copy(GameInfo gameInfo)
        {
            // Goes through SetAmount so that the existing Honey instance, and any references to
            // it, stay valid.
            Honey.SetAmount(gameInfo.Honey.Amount);
            LastWaveNumber = gameInfo.LastWaveNumber;
            LastInfiniteWaveNumber = gameInfo.LastInfiniteWaveNumber;
            PlayerBaseHealth = gameInfo.PlayerBaseHealth;
            PlayerUnitsInfo.Clear();
            // Both lists become new list objects, but their elements are the same PlayerUnitInfo
            // and CompletedWaveInfo objects as in the source.
            PlayerUnitsInfo = new List<PlayerUnitInfo>(gameInfo.PlayerUnitsInfo);
            CompletedWaves = new List<CompletedWaveInfo>(gameInfo.CompletedWaves);
        }

        public void SaveHoneyAmount() => _honeyAmount = Honey.Amount;

        public void LoadHoneyAmount() => Honey.SetAmount(_honeyAmount);

        public override string ToString()
        {
            return $"GameInfo:\n" +
                   $"\tHoney: {Honey.Amount}\n" +
                   $"\tLastWaveNumber: {LastWaveNumber}\n" +
                   $"\tLastInfiniteWaveNumber: {LastInfiniteWaveNumber}\n" +
                   $"\tPlayerBaseHealth: {PlayerBaseHealth}" +
                   $"\tPlayerUnitsInfo Count: {PlayerUnitsInfo.Count}";
        }
    }
}
