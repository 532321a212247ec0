/*
 * Asset, created from the Dev/Levels menu, holding an ordered list of LevelSettings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.WaveSystem
{
    [CreateAssetMenu(fileName = "LevelsInfo", menuName = "Dev/Levels/LevelsInfo")]
    public class LevelsInfo : ScriptableObject
    {
        [SerializeField] [NonReorderable] public List<LevelSettings> WaveGroupList;
    }
}
