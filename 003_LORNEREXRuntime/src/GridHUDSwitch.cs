/*
 * Controls which of two level-grid HUDs may show, the player one or the enemy one, and reports the
 * choice through OnSwitch. Construct takes the injected services and subscribes to their events.
 * Battle state changes and player unit selection pick the player grid, and the start of enemy
 * placement picks the enemy grid. SetState and Switch both go through ApplyState, so the two
 * CanShow flags are always opposite. OnSwitch fires on every call, even when the value did not
 * change.
 */
using System;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.UI.HUD;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime
{
    public class GridHUDSwitch : MonoBehaviour
    {
        private PlayerLevelGridHUD _playerLevelGridHUD;
        private EnemyLevelGridHUD _enemyLevelGridHUD;
        private BattleState _battleState;

        public event Action<bool> OnSwitch;
        /// <summary>
        /// True lets the player grid show and blocks the enemy grid; false does the reverse.
        /// </summary>
        public bool IsPlayerUnitMagazine { get; private set; }

        [Inject]
        public void Construct(PlayerLevelGridHUD playerLevelGridHUD, EnemyLevelGridHUD enemyLevelGridHUD, IUnitSelectionController unitSelectionController, EnemyUnitPlacement enemyUnitPlacement,
                              BattleState battleState)
        {
            _playerLevelGridHUD = playerLevelGridHUD;
            _enemyLevelGridHUD = enemyLevelGridHUD;
            _battleState = battleState;
            _battleState.StateChanged += OnBattleStateChanged;

            unitSelectionController.UnitSelected += OnPlayerUnitSelected;
            enemyUnitPlacement.OnStartPlacement += OnEnemyUnitSelected;
        }

        private void OnBattleStateChanged()
        {
            SetState(true);
        }

        private void OnEnemyUnitSelected()
        {
            SetState(false);
        }

        private void OnPlayerUnitSelected(Vector3 vector, PlayerUnit unit)
        {
            SetState(true);
        }

        public void SetState(bool isPlayerUnitMagazine)
        {
            IsPlayerUnitMagazine = isPlayerUnitMagazine;
            ApplyState();
        }

        public void Switch()
        {
            IsPlayerUnitMagazine = !IsPlayerUnitMagazine;
            ApplyState();
        }

        private void ApplyState()
        {
            _playerLevelGridHUD.CanShow = IsPlayerUnitMagazine;
            _enemyLevelGridHUD.CanShow = !IsPlayerUnitMagazine;
            OnSwitch?.Invoke(IsPlayerUnitMagazine);
        }
    }
}
