/*
 * Runtime state of one tool, kept by ToolsProvider both in a flat list and grouped by tradition.
 * The server fields give identity and text, and the provider later fills in unlock state, level
 * and scores.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using UnityEngine;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models
{
    [Serializable]
    public sealed class ToolModel
    {
        public int Id;
        public BearID TraditionId;
        public string Name;
        public string Description;

        public Sprite Icon;
        public int Scores;
        public int NextScores;
        public bool IsUnlocked;
        /// <summary>
        /// Starts at 1 so that a tool with no server progress still counts as level 1.
        /// </summary>
        public int Level = 1;

        /// <summary>
        /// Copies only identity and text; Icon stays null, IsUnlocked false, the scores 0 and Level
        /// 1 until the provider sets them. The int-to-BearID cast does not check that the value is
        /// a defined enum member.
        /// </summary>
        public static ToolModel FromServerModel(ServerToolModel serverModel) =>
            new ToolModel
            {
                Id = serverModel.Id,
                TraditionId = (BearID)serverModel.TraditionId,
                Name = serverModel.Name,
                Description = serverModel.Description,
            };
    }
}
