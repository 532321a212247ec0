/*
 * LevelGrid is a Width × Height cell map laid out on the XZ plane from the object's position. Each
 * cell holds a GridCellState. Awake marks cells walkable or not by physics-probing the "Obstacle"
 * layer. UpdateGrid then layers a wave's enemy spawn zones, enemy portals and player spawn rows on
 * top and raises OnUpdateGrid(false); Show and Hide raise the same event with true or false. The
 * remaining methods convert between grid and world positions, answer spawn and availability
 * questions against Grid, and probe the unit layer for occupants.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Battlefield.Grid;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using BRAMENEX.LogService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class LevelGrid : MonoBehaviour
    {
        /// <summary>
        /// Probe boxes are shrunk to 80% of a cell, so colliders that only touch a neighbouring
        /// cell's edge are not counted. With cellSize 2 the half-extent is 2 × 0.5 × 0.8 = 0.8, a
        /// 1.6-unit cube at the cell centre.
        /// </summary>
        private const float OverlapBoxSizeMultiplier = .8f;

        [SerializeField] private int _width;
        [SerializeField] private int _height;
        [SerializeField] private float _cellSize;
        [SerializeField] private Transform _baseLineParent;
        [SerializeField] private LayerMask _unitMask;
        [SerializeField] private bool _allowSpawnAll;

        private LayerMask _obstacleMask;

        public bool AllowSpawnAll => _allowSpawnAll;
        public int Width => _width;
        public int Height => _height;
        public float CellSize => _cellSize;
        public GridCellState[,] Grid { get; private set; }

        public event Action<bool> OnUpdateGrid;

        private void Awake()
        {
            // Grid is indexed [x, z]: its second index is the world Z axis, even where callers
            // name it y.
            Grid = new GridCellState[Width, Height];
            _obstacleMask = LayerMask.GetMask("Obstacle");
            SetObstacles();
        }

        private void SetObstacles()
        {
            for (int x = 0; x < Width; x++)
            {
                for (int z = 0; z < Height; z++)
                    Grid[x, z] = IsPosWalkable(x, z) ? GridCellState.Walkable : GridCellState.NonWalkable;
            }
        }

        /// <summary>
        /// The passes run in a fixed order and later passes overwrite earlier ones. First obstacles
        /// are reset, then spawn zones are marked on walkable cells only, then portals on any
        /// non-blocked cell, and last player spawn rows on any non-blocked cell. A zone cell in a
        /// player row therefore ends as PlayerSpawn.
        /// </summary>
        public void UpdateGrid(WaveInfo waveInfo)
        {
            SetObstacles();

            foreach (var spawnZone in waveInfo.EnemySpawnZones)
            {
                // Zone cells outside the grid are skipped by IsValidGridPos rather than clipped
                // beforehand.
                for (int x = spawnZone.Position.x; x < spawnZone.Position.x + spawnZone.Width; x++)
                {
                    for (int y = spawnZone.Position.y; y < spawnZone.Position.y + spawnZone.Height; y++)
                    {
                        if (IsValidGridPos(x, y) && Grid[x, y] == GridCellState.Walkable)
                        {
                            Grid[x, y] = GridCellState.EnemySpawn;
                        }
                    }
                }
            }

            foreach (var subWaveInfo in waveInfo.SubWaveList)
            {
                foreach (var unitInfo in subWaveInfo.CharactersList)
                {
                    if (IsValidGridPos(unitInfo.PositionX, unitInfo.PositionY) &&
                        Grid[unitInfo.PositionX, unitInfo.PositionY] != GridCellState.NonWalkable)
                    {
                        Grid[unitInfo.PositionX, unitInfo.PositionY] = GridCellState.EnemyPortal;
                    }
                }
            }

            // Player rows run from Height - 1 - LockedPlayerSpawnLines down to 0. For example,
            // Height 10 and 3 locked lines make rows 6 to 0 PlayerSpawn and leave rows 7 to 9 to
            // enemies. If the start row is below 0, no player rows are set and an error is logged.
            if (Height - 1 - waveInfo.LockedPlayerSpawnLines >= 0)
            {
                for (int y = Height - 1 - waveInfo.LockedPlayerSpawnLines; y >= 0; y--)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        if (Grid[x, y] != GridCellState.NonWalkable)
                            Grid[x, y] = GridCellState.PlayerSpawn;
                    }
                }
            }
            else
            {
                LogService.Log<LevelGrid>(
                    $"LevelGrid UpdateGrid Error: LockedPlayerSpawnLines too big: {waveInfo.LockedPlayerSpawnLines}",
                    LogLevel.Error);
            }

            // Raising false asks listeners to hide. Listeners refresh tile visibility from the new
            // Grid on the next Show.
            OnUpdateGrid?.Invoke(false);
        }

        public void Hide() => OnUpdateGrid?.Invoke(false);
        public void Show() => OnUpdateGrid?.Invoke(true);

        public bool IsValidGridPos(int x, int y) => x >= 0 && x < _width && y >= 0 && y < _height;
        public bool IsValidGridPos(Vector2Int pos) => IsValidGridPos(pos.x, pos.y);

        public Vector3 GetWorldPos(Vector2Int gridPos) => GetWorldPos(gridPos.x, gridPos.y);

        /// <summary>
        /// Returns the cell centre at the grid's own height. With cellSize 2, x = 3 gives origin.x
        /// + 3.5 × 2 = origin.x + 7.
        /// </summary>
        public Vector3 GetWorldPos(int x, int z) => new Vector3(
            transform.position.x + (x + .5f) * _cellSize,
            transform.position.y,
            transform.position.z + (z + .5f) * _cellSize);

        /// <summary>
        /// Flooring without clamping means points left of or below the origin give negative
        /// indices. Callers must check IsValidGridPos before indexing Grid.
        /// </summary>
        public Vector2Int GetGridPos(Vector3 worldPos)
        {
            var localPos = worldPos - transform.position;
            return new Vector2Int(
                Mathf.FloorToInt(localPos.x / _cellSize),
                Mathf.FloorToInt(localPos.z / _cellSize));
        }

        /// <summary>
        /// Cells outside the grid count as not walkable. A cell is walkable only when no
        /// obstacle-layer collider overlaps its probe box.
        /// </summary>
        private bool IsPosWalkable(int x, int z)
        {
            if (!IsValidGridPos(x, z)) return false;

            var pos = GetWorldPos(x, z);
            float size = _cellSize * .5f * OverlapBoxSizeMultiplier;
            return Physics.OverlapBox(pos, new Vector3(size, size, size), Quaternion.identity,
                       _obstacleMask).Length == 0;
        }

        /// <summary>
        /// This and the non-overloaded checks below index Grid directly, so the position must be
        /// valid.
        /// </summary>
        public bool IsPosAvailable(Vector2Int pos) =>
            Grid[pos.x, pos.y] != GridCellState.NonWalkable;

        public bool IsPlayerSpawnAvailable(int x, int y) =>
            _allowSpawnAll || Grid[x, y] == GridCellState.PlayerSpawn;

        /// <summary>
        /// When AllowSpawnAll is set, every position returns true without touching Grid, including
        /// out-of-range ones.
        /// </summary>
        public bool IsPlayerSpawnAvailable(Vector2Int pos) =>
            _allowSpawnAll || IsPlayerSpawnAvailable(pos.x, pos.y);

        /// <summary>
        /// This integer overload does not consult AllowSpawnAll; only the Vector2Int overload does.
        /// </summary>
        public bool IsEnemySpawnAvailable(int x, int y) =>
            Grid[x, y] == GridCellState.EnemySpawn || Grid[x, y] == GridCellState.EnemyPortal;

        public bool IsEnemySpawnAvailable(Vector2Int pos) =>
            _allowSpawnAll || IsEnemySpawnAvailable(pos.x, pos.y);

        public bool HasUnitAt(Vector2Int pos)
        {
            float size = _cellSize * .5f * OverlapBoxSizeMultiplier;
            return Physics.OverlapBox(GetWorldPos(pos.x, pos.y), new Vector3(size, size, size),
                Quaternion.identity, _unitMask).Length != 0;
        }

        public GameObject GetObject(Vector2Int pos)
        {
            float size = _cellSize * .5f * OverlapBoxSizeMultiplier;
            var colliders = Physics.OverlapBox(GetWorldPos(pos.x, pos.y), new Vector3(size, size, size),
                Quaternion.identity, _unitMask);
            // Returns the root GameObject of the first overlapping unit-layer collider, or null
            // when the cell is empty.
            return colliders.Length != 0 ? colliders[0].transform.root.gameObject : null;
        }

        public TCharacter GetUnit<TCharacter>(Vector2Int pos) where TCharacter : CharacterBase
        {
            float size = _cellSize * .5f * OverlapBoxSizeMultiplier;
            var colliders = Physics.OverlapBox(GetWorldPos(pos.x, pos.y), new Vector3(size, size, size),
                Quaternion.identity, _unitMask);

            // Only colliders with an attached Rigidbody are considered. The first whose Rigidbody
            // GameObject carries a TCharacter wins, otherwise null.
            foreach (var col in colliders)
            {
                if (col.attachedRigidbody != null &&
                    col.attachedRigidbody.gameObject.TryGetComponent(out TCharacter character))
                {
                    return character;
                }
            }

            return default;
        }

        /// <summary>
        /// Clamps the X coordinate between the centres of cells (6, 0) and (8, 0) and snaps Y and Z
        /// to row 0. A point beyond cell 8 maps to cell 8's centre X.
        /// </summary>
        public Vector3 GetNearestBaseEntrance(Vector3 pos)
        {
            var left = GetWorldPos(new Vector2Int(6, 0));
            var right = GetWorldPos(new Vector2Int(8, 0));
            return new Vector3(Math.Clamp(pos.x, left.x, right.x), left.y, left.z);
        }

        /// <summary>
        /// A position counts as crossed once its Z is at or below the base-line transform's Z.
        /// </summary>
        public bool IsCrossBaseLine(Vector3 pos) => pos.z <= _baseLineParent.position.z;

        /// <summary>
        /// Returns opposite corners of the grid rectangle on the XZ plane, both at the grid's Y.
        /// </summary>
        public (Vector3 min, Vector3 max) GetMinMaxPoints()
        {
            var minPoint = transform.position;
            var maxPoint = minPoint + new Vector3(_width * _cellSize, 0, _height * _cellSize);
            return (minPoint, maxPoint);
        }
    }
}
