/*
 * Turns pointer presses on the battlefield into unit selection. Each frame, Tick looks for a fresh
 * mouse-down or touch-began that is not over UI and lands on the battlefield. Hitting a unit
 * selects it and raises UnitSelected with its screen position; hitting empty ground clears the
 * selection and raises UnitUnselected. The selected unit is marked by swapping its material's
 * outline colour. The selection is also cleared on every battle state change, and the grid HUD
 * listens to both events.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.Services;
using BRAMENEX.WindowsService;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace LORNEREX.Runtime.UI.HUD
{
    public class UnitSelectionController : ITickable, IUnitSelectionController, IHaveCache
    {
        private readonly Camera _camera;
        private readonly IBattlefieldPosition _battlefieldPosition;
        private readonly IWindowsService _windowService;
        private readonly BattleState _battleState;
        public PlayerUnitType CurrentUnitType => SelectedUnit ? SelectedUnit.Type : PlayerUnitType.None;
        public PlayerUnit SelectedUnit { get; private set; }

        public event Action<Vector3, PlayerUnit> UnitSelected;
        public event Action<PlayerUnit> UnitUnselected;

        /// <summary>
        /// The cast to object skips Unity's overloaded null check, so a destroyed unit that is
        /// still referenced counts as selected here, unlike in CurrentUnitType.
        /// </summary>
        public bool IsUnitSelected => (object)SelectedUnit != null;
        
        /// <summary>
        /// Reused across calls and cleared before each raycast.
        /// </summary>
        private readonly List<RaycastResult> _raycastResults = new List<RaycastResult>();
        /// <summary>
        /// Shader property id, looked up once and shared by all instances.
        /// </summary>
        private static readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");

        public UnitSelectionController(
            IBattlefieldPosition battlefieldPosition, 
            IWindowsService windowService,
            PlayerLevelGridHUD levelGridHUD,
            BattleState battleState,
            ICacheService cacheService)
        {
            _battleState = battleState;
            _windowService = windowService;
            _battlefieldPosition = battlefieldPosition;
            
            UnitSelected += levelGridHUD.OnUnitSelected;
            UnitUnselected  += levelGridHUD.OnUnitUnselected;

            battleState.StateChanged += ResetSelectedUnit;
            // Registered with the cache service; CleanUp removes the StateChanged subscription.
            cacheService.Register(this);
            
            // Camera.main is read once here, so a camera swapped in later is not picked up.
            _camera = Camera.main;
        }

        public void CleanUp()
        {
            if (_battleState != null)
            {
                _battleState.StateChanged -= ResetSelectedUnit;
            }
        }

        public void Tick()
        {
            if (_windowService.IsCurrent<WindowBehaviourEditor>())
                return;

            if (IsTouched() == false || IsPointerOverUIObject())
                return;

            var screenPos = Input.mousePosition;
            
            // Presses that miss the battlefield are ignored and leave the selection unchanged.
            if (_battlefieldPosition.TryGetPositionOnField(screenPos, out _) == false)
                return;
            
            if (_battlefieldPosition.TryGetUnit(screenPos, out var unit))
            {
                var pos = unit.transform.position;
                // Screen-space position of the unit, which is what UnitSelected listeners receive.
                var worldPos = _camera.WorldToScreenPoint(pos);
                
                SetSelectedUnit(unit);
                UnitSelected?.Invoke(worldPos, unit);
            }
            else
            {
                // UnitUnselected receives the previous unit, which is null if nothing was
                // selected.
                PlayerUnit prevUnit = SelectedUnit;
                ResetSelectedUnit();
                
                UnitUnselected?.Invoke(prevUnit);
            }
        }

        public void UnselectUnit()
        {
            if (SelectedUnit == null)
                return;
            
            PlayerUnit prevUnit = SelectedUnit;
            
            SetSelectedUnit(null);
            UnitUnselected?.Invoke(prevUnit);
        }
        
        /// <summary>
        /// Restores the old unit's normal outline colour before switching, then applies the select
        /// colour to the new one. Passing null clears the selection.
        /// </summary>
        public void SetSelectedUnit(PlayerUnit newUnit)
        {
            RemoveOutlineFromSelectedUnit();
            SelectedUnit = newUnit;
            AddOutlineForSelectedUnit();
        }

        private void ResetSelectedUnit()
        {
            SetSelectedUnit(null);
        }

        private void RemoveOutlineFromSelectedUnit()
        {
            if (SelectedUnit != null)
            {
                // Renderer.material returns this renderer's own material instance, so only this
                // unit's outline changes.
                SelectedUnit.Renderer.material.SetColor(OutlineColor, SelectedUnit.OutlineColor);
            }
        }

        private void AddOutlineForSelectedUnit()
        {
            if (SelectedUnit != null)
            {
                SelectedUnit.Renderer.material.SetColor(OutlineColor, SelectedUnit.OutlineSelectColor);
            }
        }

        private static bool IsTouched()
        {
            // Only the press frame counts: mouse button down, or the first touch in its Began
            // phase.
            if (Input.GetMouseButtonDown(0))
                return true;

            if (Input.touches.Length > 0)
                return Input.GetTouch(0).phase == TouchPhase.Began;

            return false;
        }
        
        private bool IsPointerOverUIObject()
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current) {position = Input.mousePosition};
            
            _raycastResults.Clear();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, _raycastResults);
            
            // Any hit from the EventSystem raycasters counts as the pointer being over UI.
            return _raycastResults.Count > 0;
        }
    }
}
