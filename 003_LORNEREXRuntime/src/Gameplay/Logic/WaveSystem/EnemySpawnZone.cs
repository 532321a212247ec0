/*
 * Serializable integer rectangle for enemy spawning: a position plus a width and height.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.WaveSystem
{
    [Serializable]
    public class EnemySpawnZone
    {
        [SerializeField] public Vector2Int Position;
        [SerializeField] public int Width;
        [SerializeField] public int Height;
    }
}
