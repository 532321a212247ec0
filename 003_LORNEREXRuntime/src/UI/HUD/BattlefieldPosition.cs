/*
 * Turns a screen point into a battlefield location by casting a ray from the main camera against
 * one collider and mapping the hit onto the LevelGrid. TryGetPositionOnField snaps the hit to the
 * world position of its grid cell, and TryGetUnit looks up the PlayerUnit in that cell.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.UI.HUD
{
    public class BattlefieldPosition : IBattlefieldPosition
    {
        private readonly LevelGrid _levelGrid;
        private readonly Collider _battlefieldCollider;
        private readonly Camera _camera;

        public BattlefieldPosition(LevelGrid levelGrid, Collider battlefieldCollider)
        {
            _levelGrid = levelGrid;
            _battlefieldCollider = battlefieldCollider;
            // Camera.main is read once at construction, so a camera made main later is not used.
            _camera = Camera.main;
        }

        public bool TryGetPositionOnField(Vector3 mousePosition, out Vector3 resultPosition)
        {
            resultPosition = Vector3.zero;

            Ray cameraRay = _camera.ScreenPointToRay(mousePosition);
            
            // Collider.Raycast tests only this collider, so other scene geometry neither blocks
            // the ray nor counts as a hit.
            if(_battlefieldCollider.Raycast(cameraRay, out RaycastHit raycastHit, Mathf.Infinity) is false)
            {
                return false;
            }

            // On a miss or an invalid cell the method returns false and resultPosition stays
            // Vector3.zero.
            Vector2Int gridPosition = _levelGrid.GetGridPos(raycastHit.point);
            
            if (_levelGrid.IsValidGridPos(gridPosition) is false)
            {
                return false;
            }

            // Returns the cell's world position rather than the raw hit point, so results always
            // sit on the grid.
            resultPosition = _levelGrid.GetWorldPos(gridPosition);
            
            return true;
        }
        
        public bool TryGetUnit(Vector3 mousePosition, out PlayerUnit playerUnit)
        {
            playerUnit = null;

            Ray cameraRay = _camera.ScreenPointToRay(mousePosition);
            
            if(_battlefieldCollider.Raycast(cameraRay, out RaycastHit raycastHit, Mathf.Infinity) is false)
            {
                return false;
            }
            
            Vector2Int gridPosition = _levelGrid.GetGridPos(raycastHit.point);

            // Success means GetUnit returned a non-null PlayerUnit for the hit cell.
            playerUnit = _levelGrid.GetUnit<PlayerUnit>(gridPosition);

            return playerUnit != null;
        }
    }
}
