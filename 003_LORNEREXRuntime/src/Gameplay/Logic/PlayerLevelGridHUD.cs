/*
 * PlayerLevelGridHUD adds unit-selection handling to the grid HUD and shows only player spawn
 * cells as placeable. During defence, selecting a unit starts a coroutine that refreshes a
 * distance highlight every frame until the unit dies, is gone, or defence ends. Outside defence,
 * selection highlights the unit's cell and shows the grid. Showing the distance highlight switches
 * the grid to selection alpha, and hiding it restores placement alpha.
 */
using System.Collections;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Battlefield.Grid;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class PlayerLevelGridHUD : LevelGridHUD
    {
        [SerializeField] private UnitDistanceHighlight _distanceHighlight;
        private Coroutine _showDistanceHighlightCoroutine;

        public void OnUnitSelected(Vector3 pos, PlayerUnit unit)
        {
            // The previous coroutine is stopped first so that only one unit's highlight loop runs
            // at a time.
            if (_battleState.IsDefence)
            {
                this.SafeStopCoroutine(_showDistanceHighlightCoroutine);
                if (unit != null)
                {
                    _showDistanceHighlightCoroutine = StartCoroutine(ShowUnitDistanceHighlightInBattle(unit));
                    return;
                }
                HideDistanceHighlight();
                return;
            }

            // Outside defence the unit is dereferenced directly, so it must not be null here.
            ShowHighlight(_levelGrid.GetGridPos(unit.transform.position));
            _levelGrid.Show();
        }

        public void OnUnitUnselected(PlayerUnit unit)
        {
            if (_battleState.IsDefence)
            {
                this.SafeStopCoroutine(_showDistanceHighlightCoroutine);
                HideDistanceHighlight();
                return;
            }

            HideHighlight();
            _levelGrid.Hide();
        }

        protected override bool IsPlaceableGrid(int x, int y) =>
            _levelGrid.Grid[x, y] == GridCellState.PlayerSpawn;

        public override void HideAllHUD()
        {
            base.HideAllHUD();
            // Forced hide is used here because the whole HUD is being cleared.
            HideDistanceHighlight(true);
        }

        public void ShowDistanceHighLight(PlayerUnit playerUnit)
        {
            _distanceHighlight.ShowHighlight(playerUnit);
            SetSelectionAlpha();
        }

        public void HideDistanceHighlight(bool forced = false)
        {
            if (forced)
                _distanceHighlight.HideHighlightForced();
            else
                _distanceHighlight.HideHighlight();
            SetPlacementAlpha();
        }

        private IEnumerator ShowUnitDistanceHighlightInBattle(PlayerUnit unit)
        {
            // The loop re-evaluates all three exit conditions each frame and hides the highlight
            // once any of them fails.
            while (unit != null && unit.Health.Current > 0 && _battleState.IsDefence)
            {
                ShowDistanceHighLight(unit);
                yield return null;
            }

            HideDistanceHighlight();
        }
    }
}
