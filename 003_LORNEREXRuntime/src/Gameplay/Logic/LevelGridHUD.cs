/*
 * LevelGridHUD spawns one tile per grid cell and shows or hides them, with a configurable alpha,
 * when LevelGrid raises OnUpdateGrid. It also moves a single highlight object whose material
 * reflects the cell's occupant or state. Subclasses choose which cells count as placeable through
 * IsPlaceableGrid. The HUD hides itself when the battle state changes or the previous wave is
 * restored. Separate helpers show arbitrary tiles or a diamond-shaped range.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Battlefield.Grid;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.Services;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class LevelGridHUD : MonoBehaviour
    {
        [SerializeField] protected LevelGrid _levelGrid;
        [SerializeField] private GameObject _tilePref;

        [SerializeField]
        private Material _gridWalkableMaterial;

        [SerializeField] private GameObject _gridHighlightObject;
        [SerializeField] private Material _gridHasUnitHighlightMaterial;
        [SerializeField] private Material _gridPlayerSpawnHighlightMaterial;
        [SerializeField] private Material _gridEnemySpawnHighlightMaterial;
        [SerializeField] private float _placementGridAlpha = .7f;
        [SerializeField] private float _selectionGridAlpha = .35f;

        /// <summary>
        /// Filled in Start; ShowHighlight needs that to have run.
        /// </summary>
        private Dictionary<GridCellState, Material> _highlightMaterialsDict = new();

        private MeshRenderer[,] _tiles;
        private MeshRenderer _highlightMeshRenderer;
        protected BattleState _battleState;
        private IBattle _battle;

        /// <summary>
        /// _gridAlpha is the target alpha, while the _old fields record what UpdateGrid last
        /// applied. They start different, 0.7 against 1, so the first UpdateGrid call in Start
        /// always runs the tile loop.
        /// </summary>
        private float _gridAlpha;
        private float _oldGridAlpha = 1;
        private bool _oldGridStatus = false;

        public int Width => _levelGrid.Width;
        public int Height => _levelGrid.Height;
        public bool CanShow { get; set; } = true;

        [Inject]
        private void Construct(BattleState battleState, IBattle battle)
        {
            _battleState = battleState;
            _battle = battle;
        }

        protected virtual void Start()
        {
            _tiles = new MeshRenderer[Width, Height];
            _gridAlpha = _placementGridAlpha;

            for (int x = 0; x < Width; x++)
            {
                for (int z = 0; z < Height; z++)
                {
                    // Each tile prefab must have a child named "Visual" with a MeshRenderer, which
                    // is what _tiles stores.
                    var tile = Instantiate(_tilePref, _levelGrid.GetWorldPos(x, z), Quaternion.identity);
                    tile.transform.parent = transform;
                    _tiles[x, z] = tile.transform.Find("Visual").GetComponent<MeshRenderer>();
                    _tiles[x, z].material = _gridWalkableMaterial;
                }
            }

            // Walkable maps to the has-unit material; NonWalkable has no entry, so the highlight
            // falls back to that same material.
            _highlightMaterialsDict = new()
            {
                { GridCellState.Walkable, _gridHasUnitHighlightMaterial },
                { GridCellState.EnemySpawn, _gridEnemySpawnHighlightMaterial },
                { GridCellState.EnemyPortal, _gridEnemySpawnHighlightMaterial },
                { GridCellState.PlayerSpawn, _gridPlayerSpawnHighlightMaterial }
            };
            // Any battle state change or return to a previous wave hides the grid and highlight.
            _battleState.StateChanged += HideAllHUD;
            _battle.OnSetPreviousWave += HideAllHUD;

            UpdateGrid(false);

            _highlightMeshRenderer = _gridHighlightObject.transform.Find("Visual").GetComponent<MeshRenderer>();
            HideHighlight();
        }

        /// <summary>
        /// Subscription is tied to enable and disable, so a disabled HUD ignores grid show and hide
        /// events.
        /// </summary>
        private void OnEnable()
        {
            _levelGrid.OnUpdateGrid += UpdateGrid;
        }

        private void OnDisable()
        {
            _levelGrid.OnUpdateGrid -= UpdateGrid;
            UpdateGrid(false);
        }

        /// <summary>
        /// The alpha setters only change the target. Tiles pick up the new alpha on the next
        /// UpdateGrid call.
        /// </summary>
        public void SetPlacementAlpha() => _gridAlpha = _placementGridAlpha;
        public void SetSelectionAlpha() => _gridAlpha = _selectionGridAlpha;

        /// <summary>
        /// Material choice follows a priority order: an explicit override first, then an occupied
        /// cell, then AllowSpawnAll as player spawn, then the cell's state, and finally the
        /// has-unit material. An override must be a state with a dictionary entry, or the indexer
        /// throws.
        /// </summary>
        public void ShowHighlight(int x, int y,
            GridCellState overrideCellState = GridCellState.None)
        {
            _gridHighlightObject.SetActive(true);
            _gridHighlightObject.transform.position = _levelGrid.GetWorldPos(x, y);

            _highlightMeshRenderer.material =
                overrideCellState != GridCellState.None ? _highlightMaterialsDict[overrideCellState] :
                _levelGrid.HasUnitAt(new Vector2Int(x, y)) ? _gridHasUnitHighlightMaterial :
                _levelGrid.AllowSpawnAll ? _gridPlayerSpawnHighlightMaterial :
                _highlightMaterialsDict.TryGetValue(_levelGrid.Grid[x, y], out var cellMaterial) ? cellMaterial :
                _gridHasUnitHighlightMaterial;
        }

        public void ShowHighlight(Vector2Int pos, GridCellState overrideCellState = GridCellState.None) =>
            ShowHighlight(pos.x, pos.y, overrideCellState);

        public void HideHighlight() => _gridHighlightObject.SetActive(false);

        public virtual void HideAllHUD()
        {
            _levelGrid.Hide();
            HideHighlight();
        }

        /// <summary>
        /// Tiles are only rewritten when the shown flag or alpha differs from the last applied
        /// values. A grid change while already hidden is applied on the next Show. CanShow false
        /// forces the hidden path.
        /// </summary>
        private void UpdateGrid(bool isShown)
        {
            isShown = isShown && CanShow;

            if (isShown != _oldGridStatus || _gridAlpha != _oldGridAlpha)
            {
                for (int x = 0; x < Width; x++)
                {
                    for (int z = 0; z < Height; z++)
                    {
                        // A tile is visible only when shown and either spawning everywhere is
                        // allowed or the subclass accepts the cell.
                        _tiles[x, z].enabled = (_levelGrid.AllowSpawnAll || IsPlaceableGrid(x, z)) && isShown;

                        // Reading Renderer.material gives each tile its own material instance, so
                        // the alpha change is per tile.
                        var c = _tiles[x, z].material.color;
                        _tiles[x, z].material.color = new Color(c.r, c.g, c.b, _gridAlpha);
                    }
                }

                _oldGridStatus = isShown;
                _oldGridAlpha = _gridAlpha;
            }
        }

        /// <summary>
        /// The base class treats every cell as placeable.
        /// </summary>
        protected virtual bool IsPlaceableGrid(int x, int y) => true;

        public void HideAllGridPositions()
        {
            for (int x = 0; x < Width; x++)
            {
                for (int z = 0; z < Height; z++)
                    _tiles[x, z].enabled = false;
            }
        }

        /// <summary>
        /// Selects cells whose Manhattan distance from the centre is at most range, a diamond:
        /// range 1 gives 5 cells, range 2 gives 13, minus any outside the grid. It only enables
        /// these tiles and leaves others as they are; HideAllGridPositions clears them.
        /// </summary>
        public void ShowGridPositionsRange(Vector2Int gridPosition, int range)
        {
            List<Vector2Int> gridPositionList = new List<Vector2Int>();

            for (int x = -range; x <= range; x++)
            for (int z = -range; z <= range; z++)
            {
                var testGridPosition = gridPosition + new Vector2Int(x, z);
                var testDistance = testGridPosition - gridPosition;

                if (Mathf.Abs(testDistance.x) + Mathf.Abs(testDistance.y) <= range)
                {
                    if (_levelGrid.IsValidGridPos(testGridPosition))
                        gridPositionList.Add(testGridPosition);
                }
            }

            ShowGridPositions(gridPositionList);
        }

        public void ShowGridPositions(List<Vector2Int> gridPositionList)
        {
            foreach (Vector2Int gridPosition in gridPositionList)
            {
                var tile = _tiles[gridPosition.x, gridPosition.y];
                tile.enabled = true;
                // Assigning the shared walkable material replaces the tile's alpha-tinted
                // instance.
                tile.material = _gridWalkableMaterial;
            }
        }

        public MeshRenderer GetTile(int x, int z) => _tiles[x, z];
    }
}
