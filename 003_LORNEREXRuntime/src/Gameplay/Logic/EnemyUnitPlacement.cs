/*
 * Lets the player place enemy units on the level grid while the battle is not in defence, and
 * records them in the current wave. StartPlacement instantiates a preview model, and each Tick
 * moves it under the pointer. On release it snaps to a valid cell, a WaveCharacter is added to
 * sub-wave 0 of WaveInfo, and the spawner is asked to prepare the level. Placed previews are
 * tracked in _placedPreviews. Pressing on one removes its wave entry and starts a new drag of the
 * same config. ShowSavedPreviews rebuilds all previews from WaveInfo after battle setup, after a
 * return to the previous wave and when the wave is updated, and entering defence destroys every
 * preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Battlefield.Grid;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.UI.HUD;
using BRAMENEX.WindowsService;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class EnemyUnitPlacement : ITickable, IInitializable
    {
        public event Action OnStartPlacement;
        public event Action OnEnemyUnitSelected;
        /// <summary>
        /// The preview most recently placed or picked up. It is set to null on a battle state
        /// change, on a press that misses every placed unit, and when that preview is removed.
        /// </summary>
        public GameObject LastSelectedUnit { get; private set; }

        private readonly IBattlefieldPosition _battlefieldPosition;
        private readonly IWindowsService _windowService;
        private readonly LevelGrid _levelGrid;
        private readonly EnemyLevelGridHUD _enemyLevelGridHUD;
        private readonly EnemySpawner _enemySpawner;
        private readonly IWaveController _waveController;
        private readonly BattleState _battleState;
        private readonly IBattle _battle;
        /// <summary>
        /// Reused by IsPointerOverUIObject and cleared before each raycast.
        /// </summary>
        private readonly List<RaycastResult> _raycastResults = new();
        /// <summary>
        /// Maps each placed preview instance to its config and to the exact WaveCharacter object
        /// stored in WaveInfo. DeletePreview removes that object from the wave by reference.
        /// </summary>
        private readonly Dictionary<GameObject, (EnemyConfigPair, WaveCharacter)> _placedPreviews = new();

        /// <summary>
        /// The config of the preview currently being placed, or of the last one placed.
        /// SpawnEnemyAtPosition reads its Name for the wave entry.
        /// </summary>
        private EnemyConfigPair _enemyConfigPair;
        /// <summary>
        /// Non-null only while a preview follows the pointer. Tick uses this to choose between
        /// moving a preview and checking for a pickup.
        /// </summary>
        private GameObject _enemyPreview;
        /// <summary>
        /// True when the current placement began by picking up an already placed unit. On an
        /// invalid release, the unit then goes back to _lastSavedCorrectPosition instead of being
        /// destroyed.
        /// </summary>
        private bool _dragging;
        private Vector2Int _lastSavedCorrectPosition;


        public EnemyUnitPlacement(
            IBattlefieldPosition battlefieldPosition,
            LevelGrid levelGrid,
            BattleState battleState,
            IBattle battle,
            IWindowsService windowService,
            EnemyLevelGridHUD enemyLevelGridHUD,
            EnemySpawner enemySpawner,
            IWaveController waveController)
        {
            _battlefieldPosition = battlefieldPosition;
            _levelGrid = levelGrid;
            _windowService = windowService;
            _enemyLevelGridHUD = enemyLevelGridHUD;
            _enemySpawner = enemySpawner;
            _waveController = waveController;
            _battleState = battleState;
            _battle = battle;
        }

        /// <summary>
        /// Every trigger that can change the saved wave layout rebuilds the previews through
        /// ShowSavedPreviews, and battle state changes clear the selection.
        /// </summary>
        public void Initialize()
        {
            _battleState.StateChanged += OnBattleStateChanged;
            _battle.BattleSetupCompleted += ShowSavedPreviews;
            _battle.OnSetPreviousWave += ShowSavedPreviews;
            _enemySpawner.WaveUpdated += ShowSavedPreviews;
        }

        /// <summary>
        /// Reuses the normal placement path for every saved character. StartPlacement with
        /// fakeSelection raises no OnStartPlacement, the preview is put straight on its cell and
        /// registered, and StopPreview clears _enemyPreview. The reference has to be cleared before
        /// the next StartPlacement, or that call would destroy the preview just placed. The
        /// existing WaveCharacter is registered, so nothing is added to WaveInfo again.
        /// </summary>
        private void ShowSavedPreviews()
        {
            // Clears existing previews first, so rebuilding does not leave duplicates on the
            // field.
            RemoveAllPreviews();
            
            foreach (var subWaveInfo in _waveController.WaveInfo.SubWaveList)
            {
                foreach (var enemy in subWaveInfo.CharactersList)
                {
                    var enemyPair = _enemySpawner.EnemyData.EnemyPrefabPairs.Find(pair => pair.Name == enemy.Character);
                    StartPlacement(enemyPair, true);
                    _enemyPreview.transform.position = _levelGrid.GetWorldPos(enemy.PositionX, enemy.PositionY);
                    PreparePreviewInstance(enemy);
                    _enemySpawner.PrepareLevel();
                    StopPreview();
                    _enemyLevelGridHUD.HideHighlight();
                }
            }
        }

        /// <summary>
        /// Leaving or entering any state drops the current selection and notifies listeners. In
        /// defence, the preview objects are destroyed but WaveInfo is left intact, so
        /// ShowSavedPreviews can rebuild them later.
        /// </summary>
        private void OnBattleStateChanged()
        {
            LastSelectedUnit = null;
            OnEnemyUnitSelected?.Invoke();

            if (_battleState.IsDefence)
            {
                RemoveAllPreviews();
            }
        }

        public void RemoveAllPreviews()
        {
            // Iterates over a copy of the keys because RemovePreview removes entries from the
            // dictionary, and modifying it during enumeration would throw.
            var keysToRemove = _placedPreviews.Keys.ToList();
            foreach (var unit in keysToRemove)
            {
                RemovePreview(unit);
            }
        }

        /// <summary>
        /// A preview that is still following the pointer is destroyed before a new one is created.
        /// Config.Character is cast with 'as', so it is expected to be an Enemy. The model is
        /// instantiated at the origin and then moved by Tick or by the caller.
        /// </summary>
        public void StartPlacement(EnemyConfigPair enemyConfig, bool fakeSelection = false)
        {
            if (!fakeSelection)
            {
                OnStartPlacement?.Invoke();
            }
            
            _enemyConfigPair = enemyConfig;

            if (_enemyPreview != null)
            {
                DestroySelected();
            }

            var character = _enemyConfigPair.Config.Character as Enemy;
            var instance = UnityEngine.Object.Instantiate(character.Model, Vector3.zero, Quaternion.identity);
            ShowPreview(instance);

        }

        /// <summary>
        /// Does nothing while the behaviour editor window is current. Otherwise it either drives
        /// the active preview, or, on a new mouse-button-0 press or first-touch Began, checks for a
        /// pickup unless the pointer is over UI.
        /// </summary>
        public void Tick()
        {
            if (_windowService.IsCurrent<WindowBehaviourEditor>())
            {
                return;
            }

            if (_enemyPreview != null)
            {
                HandlePreviewPlacement();
            }
            else if (Input.GetMouseButtonDown(0) || (Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                if (IsPointerOverUIObject())
                {
                    return;
                }

                CheckPreviewDrag();
            }
        }

        /// <summary>
        /// Finds the grid cell under the pointer and, if that cell holds a preview this class
        /// placed, starts dragging it. The original cell is kept as the fallback position. Any
        /// other press, including one off the field, clears the selection and the highlight.
        /// </summary>
        private void CheckPreviewDrag()
        {
            if (_battlefieldPosition.TryGetPositionOnField(Input.mousePosition, out var worldPos))
            {
                var gridPos = _levelGrid.GetGridPos(worldPos);
                var obj = _levelGrid.GetObject(gridPos);
                if (obj != null && _placedPreviews.ContainsKey(obj))
                {
                    LastSelectedUnit = obj;
                    _lastSavedCorrectPosition = gridPos;
                    _dragging = true;
                    // RestartPreviewPlacement deletes the unit's wave entry and object and creates
                    // a fresh preview of the same config. The unit is written back to the wave
                    // only when FinalizeUnitPlacement runs on release.
                    RestartPreviewPlacement(obj);
                    return;
                }
            }

            LastSelectedUnit = null;
            OnEnemyUnitSelected?.Invoke();
            _enemyLevelGridHUD.HideHighlight();
        }

        /// <summary>
        /// While the pointer is over the field, the preview follows the exact world position and is
        /// not snapped. Only the highlight shows the grid cell. Off the field, the preview is
        /// deactivated, and FinalizeUnitPlacement uses that to reject the drop.
        /// </summary>
        private void HandlePreviewPlacement()
        {
            if (_battlefieldPosition.TryGetPositionOnField(Input.mousePosition, out var worldPos))
            {
                _enemyPreview.SetActive(true);
                _enemyPreview.transform.position = worldPos;
                _levelGrid.Show();
                _enemyLevelGridHUD.ShowHighlight(
                    _levelGrid.GetGridPos(worldPos), GridCellState.None);
            }
            else
            {
                _enemyPreview.SetActive(false);
                _enemyLevelGridHUD.HideHighlight();
            }

            // '&&' binds tighter than '||', so this reads as "first touch ended, or mouse button 0
            // released".
            if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Ended || Input.GetMouseButtonUp(0))
            {
                FinalizeUnitPlacement();
            }
        }

        /// <summary>
        /// Removes the preview from tracking and from the scene but leaves WaveInfo untouched.
        /// DeletePreview also removes the wave entry.
        /// </summary>
        public void RemovePreview(GameObject preview)
        {
            if (_placedPreviews.ContainsKey(preview))
            {
                _placedPreviews.Remove(preview);
            }

            if (LastSelectedUnit == preview)
            {
                LastSelectedUnit = null;
            }

            UnityEngine.Object.Destroy(preview);
            _enemyLevelGridHUD.HideHighlight();
        }


        /// <summary>
        /// Only releases the reference and hides the grid, so a placed preview stays in the scene
        /// as a placed unit.
        /// </summary>
        public void StopPreview()
        {
            _levelGrid.Hide();
            _enemyPreview = null;
        }

        private void DestroySelected()
        {
            UnityEngine.Object.Destroy(_enemyPreview);
            StopPreview();
            _enemyLevelGridHUD.HideHighlight();
            LastSelectedUnit = null;
        }

        /// <summary>
        /// Three outcomes. A visible preview over a free cell that allows enemy spawning is placed
        /// there. A dragged unit dropped anywhere else goes back to its original cell; for example,
        /// a unit picked up from (2,3) and released off the field returns to (2,3). A new unit
        /// dropped on an invalid spot is destroyed.
        /// </summary>
        private void FinalizeUnitPlacement()
        {
            var currentPosition = _levelGrid.GetGridPos(_enemyPreview.transform.position);
            // activeSelf is false when the pointer was off the field on the last frame. In that
            // case the preview's position is stale and must not be used.
            if (_enemyPreview.activeSelf && _levelGrid.IsEnemySpawnAvailable(currentPosition) &&
                !_levelGrid.HasUnitAt(currentPosition))
            {
                SpawnEnemyAtPosition(currentPosition);
            }
            else if (_dragging)
            {
                // The preview may have been deactivated off the field, so it is shown again before
                // it returns to its cell.
                _enemyPreview.SetActive(true);
                SpawnEnemyAtPosition(_lastSavedCorrectPosition);
            }
            else
            {
                DestroySelected();
            }

            _dragging = false;
            OnEnemyUnitSelected?.Invoke();
        }

        /// <summary>
        /// Snaps the preview to the cell's world position and records it as a WaveCharacter in
        /// sub-wave 0. It then registers the preview, selects it, lets the spawner prepare the
        /// level and releases the preview reference.
        /// </summary>
        private void SpawnEnemyAtPosition(Vector2Int gridPosition)
        {
            _enemyPreview.transform.position = _levelGrid.GetWorldPos(gridPosition);
            _enemyLevelGridHUD.ShowHighlight(gridPosition, GridCellState.None);
            var waveCharacter = new WaveCharacter
            {
                Character = _enemyConfigPair.Name,
                PositionX = gridPosition.x,
                PositionY = gridPosition.y
            };

            var info = _waveController.WaveInfo;

            // Placement keeps WaveInfo at exactly one sub-wave. If there are 0 or 2 or more
            // sub-waves, the whole list is replaced by one empty sub-wave, and characters held in
            // the old list are no longer in WaveInfo.
            if (info.SubWaveList.Count != 1)
            {
                info.SubWaveList = new List<SubWaveInfo>()
                {
                    new()
                    {
                        CharactersList = new List<WaveCharacter>()
                    }
                };
            }

            info.SubWaveList[0].CharactersList.Add(waveCharacter);
            PreparePreviewInstance(waveCharacter);
            LastSelectedUnit = _enemyPreview;

            _enemySpawner.PrepareLevel();
            StopPreview();
        }

        /// <summary>
        /// Registers the current preview with its config and wave entry, and turns its colliders
        /// back on. GetComponentsInChildren includes the root, so every collider ShowPreview turned
        /// off is enabled again and later pickups can find the unit.
        /// </summary>
        private void PreparePreviewInstance(WaveCharacter waveCharacter)
        {
            _placedPreviews[_enemyPreview] = (_enemyConfigPair, waveCharacter);

            var allColliders = _enemyPreview.GetComponentsInChildren<Collider>();

            foreach (var collider in allColliders)
            {
                collider.enabled = true;
            }
        }

        /// <summary>
        /// Expects the preview to be registered. The dictionary indexer throws KeyNotFoundException
        /// for an untracked object.
        /// </summary>
        public void DeletePreview(GameObject preview)
        {
            _waveController.WaveInfo.SubWaveList[0].CharactersList.Remove(_placedPreviews[preview].Item2);
            RemovePreview(preview);
        }

        /// <summary>
        /// Reads the config before DeletePreview removes the dictionary entry, which would make it
        /// unreadable afterwards.
        /// </summary>
        private void RestartPreviewPlacement(GameObject preview)
        {
            var enemyConfig = _placedPreviews[preview].Item1;
            DeletePreview(preview);
            StartPlacement(enemyConfig);
        }

        /// <summary>
        /// Turns the new instance into a pointer-following preview. Its colliders are disabled by
        /// the child loop, which also covers the root. Its Animator is stopped, it is turned 180°
        /// around Y, and the cell under its current position is highlighted.
        /// </summary>
        private void ShowPreview(GameObject enemy)
        {
            _enemyPreview = enemy;

            if (_enemyPreview.TryGetComponent<Collider>(out var coll))
            {
                coll.enabled = true;
            }

            var childColliders = _enemyPreview.GetComponentsInChildren<Collider>();
            foreach (var childCollider in childColliders)
            {
                childCollider.enabled = false;
            }

            var anim = _enemyPreview.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                anim.enabled = false;
            }

            _enemyPreview.transform.rotation = Quaternion.Euler(0, 180, 0);
            _enemyLevelGridHUD.ShowHighlight(
                _levelGrid.GetGridPos(enemy.transform.position), GridCellState.None);
        }

        /// <summary>
        /// Raycasts the current mouse position through every EventSystem raycaster and treats any
        /// hit as the pointer being over UI. EventSystem.current must exist.
        /// </summary>
        private bool IsPointerOverUIObject()
        {
            PointerEventData eventPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventPosition.position = Input.mousePosition;
            _raycastResults.Clear();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventPosition, _raycastResults);
            return _raycastResults.Count > 0;
        }

        /// <summary>
        /// Returns the config of the selected unit, or null when that object is not a tracked
        /// preview.
        /// </summary>
        public EnemyConfigPair GetCurrentPreviewConfig()
        {
            if (_placedPreviews.TryGetValue(LastSelectedUnit, out var tuple))
            {
                return tuple.Item1;
            }

            return null;
        }
    }
}
