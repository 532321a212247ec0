/*
 * Asset, created from the Dev/Waves menu, that describes one level. It holds scene names, a HUD
 * object override, starting honey (1000 by default), an ambient sound, the level's wave list, and
 * flags for auto-reset and showing enemy spawn points.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Sounds;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.WaveSystem
{
    [CreateAssetMenu(fileName = "LevelSettings_NUMBER", menuName = "Dev/Waves/LevelSettings")]
    public class LevelSettings : ScriptableObject
    {
        [field: SerializeField] public string VisualsSceneName { get; private set; }
        [field: SerializeField] public GameObject GameplayHUDOverride { get; private set; }
        [field: SerializeField] public uint HoneyOnStart { get; private set; } = 1000;
        [field: SerializeField] public string MainSceneName { get; private set; } = AssetName.Scene.StartLevel;
        [field: SerializeField] public SoundsID AmbientSceneSound { get; private set; } = SoundsID.AfternoonLevel;
        /// <summary>
        /// NonReorderable makes Unity's inspector draw a plain list without drag reordering, which
        /// keeps wave order stable in the editor.
        /// </summary>
        [SerializeField] [NonReorderable] public List<WaveInfo> WaveList;

        [field: SerializeField] public bool AutoReset { get; private set; }
        [field: SerializeField] public bool ShowEnemySpawnpoints { get; private set; } = true;
    }
}
