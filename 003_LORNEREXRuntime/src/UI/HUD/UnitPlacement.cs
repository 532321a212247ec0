/*
 * Handles drag-and-drop placement of player units on the level grid. A placement starts either
 * from the selection controller's UnitSelected event, which moves an existing unit, or from a
 * config, which spawns a new one. While a unit is held, Tick makes it follow the pointer's
 * battlefield position and updates the grid highlight. Releasing the pointer finalises the drop: a
 * valid cell keeps the unit and hands it to the selection controller, while an invalid one puts a
 * moved unit back or destroys a new one. Placement is refused during defence.
 */
using System;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.WindowsService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    public class UnitPlacement : ITickable, IDisposable
    {
        /// <summary>
        /// Raised only when a unit created from a config lands on a valid cell; moving an existing
        /// unit does not raise it.
        /// </summary>
        public event Action OnNewUnitPlaced;

        /// <summary>
        /// Squared distance, so the threshold is 0.5 world units: a point 0.4 units away gives 0.16
        /// and no move sound, while 0.6 away gives 0.36 and the sound plays.
        /// </summary>
        private const float UnitMoveSqrEpsilon = 0.25f;
        
        private readonly IBattlefieldPosition _battlefieldPosition;
        private readonly ICharacterFactory _characterFactory;
        private readonly IUnitSelectionController _unitSelectionController;
        private readonly Gameplay.Services.BattleState _battleState;
        private readonly IWindowsService _windowService;
        private readonly LevelGrid _levelGrid;
        private readonly PlayerLevelGridHUD _levelGridHUD;
        private readonly ISoundService _soundService;

        /// <summary>
        /// Where an existing unit stood when its drag began; used to put it back if the drop is
        /// rejected. Not set for new units.
        /// </summary>
        private Vector3 _unitOldPos;
        /// <summary>
        /// True when the held unit was spawned here and must be destroyed on a rejected drop; false
        /// when an existing unit is being moved.
        /// </summary>
        private bool _isNewUnit;

        /// <summary>
        /// Unit currently following the pointer; null means no placement is running and Tick does
        /// nothing.
        /// </summary>
        private PlayerUnit _unit;
        private UnitPreview _unitPreview;
        
        public UnitPlacement(
            IBattlefieldPosition battlefieldPosition,
            ICharacterFactory characterFactory,
            IUnitSelectionController unitSelectionController,
            Gameplay.Services.BattleState battleState,
            IWindowsService windowService,
            LevelGrid levelGrid,
            PlayerLevelGridHUD levelGridHUD,
            ISoundService soundService)
        {
            _characterFactory = characterFactory;
            _battlefieldPosition = battlefieldPosition;
            _unitSelectionController = unitSelectionController;
            _battleState = battleState;
            _windowService = windowService;
            _levelGrid = levelGrid;
            _levelGridHUD = levelGridHUD;
            _soundService = soundService;

            // Tapping an existing unit starts moving it; Dispose removes this subscription.
            _unitSelectionController.UnitSelected += StartPlacement;
        }

        public void Dispose()
        {
            _unitSelectionController.UnitSelected -= StartPlacement;
        }

        public void StartPlacement(Vector3 screenPosition, PlayerUnit unit)
        {
            if (_battleState.IsDefence) return;

            // Any unit still held is unregistered and destroyed first, so only one unit is in
            // placement at a time.
            if (_unit != null)
                DestroySelected();

            _isNewUnit = false;
            ShowPreview(unit);
            // Read after ShowPreview, because ShowPreview is what assigns _unit.
            _unitOldPos = _unit.transform.position;
        }
        
        public void StartPlacement(PlayerUnitConfig playerUnitConfig)
        {
            if (_battleState.IsDefence) return;

            if (_unit != null)
                DestroySelected();

            _isNewUnit = true;
            // Spawned at the origin; the next Tick moves it under the pointer.
            var unit = _characterFactory.CreatePlayerUnit<PlayerUnit>(playerUnitConfig, Vector3.zero, Quaternion.identity);
            ShowPreview(unit);
        }

        public void StopPlacement()
        {
            // Ends a drag without a pointer release; does nothing when no unit is held.
            if (_unit != null)
                FinalizeUnitPlacement();
        }
        
        private void ShowPreview(PlayerUnit unit)
        {
            _unit = unit;
            // The agent stays off during the drag while Tick writes the transform directly;
            // SetUnitVisibility turns it back on.
            _unit.PlayerMovement.SetNavMeshAgentState(false);
            _levelGrid.Show();
            _levelGridHUD.ShowHighlight(_levelGrid.GetGridPos(_unit.transform.position), Gameplay.Logic.Battlefield.Grid.GridCellState.None);
            
            // UnitPreview is optional; a unit without it is dragged with no preview shown.
            if (_unit.TryGetComponent(out UnitPreview unitPreview))
            {
                _unitPreview = unitPreview;
                unitPreview.Show();
            }
        }

        /// <summary>
        /// Clears the grid and highlights, then unregisters and destroys the unit. _unit is not
        /// reset here, but Unity's overloaded == treats the destroyed object as null afterwards.
        /// </summary>
        private void DestroySelected()
        {
            _levelGrid.Hide();
            _levelGridHUD.HideHighlight();

            _characterFactory.Registry.UnregisterPlayer(_unit);
            UnityEngine.Object.Destroy(_unit.gameObject);
        }
        
        public void Tick()
        {
            if (_unit == null) return;
            // Dragging pauses while the behaviour editor window is current.
            if (_windowService.IsCurrent<WindowBehaviourEditor>()) return;

            if (_battlefieldPosition.TryGetPositionOnField(Input.mousePosition, out var point))
            {
                var sqrMagnitude = (_unit.transform.position - point).sqrMagnitude;
                // The move sound and the distance-highlight reset happen only on a jump of more
                // than 0.5 units, not on every frame while the pointer is still.
                if (sqrMagnitude > UnitMoveSqrEpsilon)
                {
                    //если юнит был двинут с предыдущей позиции, то играем звук перемещения
                    _soundService.PlayShotSound(SoundsID.PurchaseMove);
                    
                    //Убираем рассчет дистанции, если переставляем юниты
                    _levelGridHUD.HideDistanceHighlight(false);
                }
                _unit.transform.position = point;
                _levelGridHUD.ShowHighlight(_levelGrid.GetGridPos(point), Gameplay.Logic.Battlefield.Grid.GridCellState.None);
                
                _levelGrid.Show();
                _unit.Show();
            }
            else
            {
                // With the pointer off the battlefield, the unit and highlights are hidden. The
                // unit stays held and keeps its last position.
                _levelGridHUD.HideHighlight();
                _levelGridHUD.HideDistanceHighlight(false);
                
                _unit.Hide();
            }

            // Releasing the first touch or the left mouse button ends the drag wherever the unit
            // is. By operator precedence this reads as (touch ended) or (mouse up).
            if (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Ended 
                                         || Input.GetMouseButtonUp(0))
            {
                FinalizeUnitPlacement();
            }
        }

        /// <summary>
        /// Hands the held unit to the selection controller, which outlines it, and re-enables its
        /// NavMesh agent. It then shows the unit, hides the preview and ends placement by clearing
        /// _unit and _unitPreview. Callers must therefore reach the unit through SelectedUnit
        /// afterwards.
        /// </summary>
        private void SetUnitVisibility()
        {
            _unitSelectionController.SetSelectedUnit(_unit);
            _unitSelectionController.SelectedUnit.PlayerMovement.SetNavMeshAgentState(true);

            if (_unit != null)
            {
                _unit.Show();
            }
            
            if (_unitPreview != null)
            {
                _unitPreview.Hide();
            }
            
            _unit = null;
            _unitPreview = null;
        }

        private void FinalizeUnitPlacement()
        {
            var coord = _levelGrid.GetGridPos(_unit.transform.position);
            // A drop is accepted only if the unit is active, the cell is a player spawn cell and
            // no unit is recorded there.
            bool isSpawnAvailable = _unit.IsActive() && _levelGrid.IsPlayerSpawnAvailable(coord) && !_levelGrid.HasUnitAt(coord);
            
            if (isSpawnAvailable)
            {
                SetUnitVisibility();
                
                _unitSelectionController.SelectedUnit.PlayerMovement.SetStartPosition();
                
                // A new unit is deselected at once and the grid is hidden. A moved unit stays
                // selected, with its distance highlight and the grid shown.
                if (_isNewUnit)
                {
                    OnNewUnitPlaced?.Invoke();
                    
                    _unitSelectionController.SetSelectedUnit(null);
                    _levelGridHUD.HideHighlight();
                    _levelGrid.Hide();
                }
                else
                {
                    _levelGridHUD.ShowDistanceHighLight(_unitSelectionController.SelectedUnit);
                    _levelGrid.Show();
                }
            }
            else
            {
                // For a rejected move, the existing unit is reselected and returned to where the
                // drag started, with its start position reset there.
                if (!_isNewUnit) {
                    SetUnitVisibility();

                    var unitCoord = _levelGrid.GetGridPos(_unitOldPos);
                    
                    _unitSelectionController.SelectedUnit.transform.position = _unitOldPos;
                    _unitSelectionController.SelectedUnit.PlayerMovement.SetStartPosition();

                    _levelGridHUD.ShowDistanceHighLight(_unitSelectionController.SelectedUnit);
                    _levelGridHUD.ShowHighlight(unitCoord, Gameplay.Logic.Battlefield.Grid.GridCellState.None);
                    
                    _levelGrid.Show();
                }
                else
                {
                    // A rejected new unit is destroyed outright.
                    DestroySelected();
                }
            }
        }
    }
}
