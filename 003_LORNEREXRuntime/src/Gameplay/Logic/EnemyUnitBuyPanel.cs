/*
 * A HUD panel of buttons for choosing an enemy unit to place on the level. The first level toggle
 * that is on selects which four entries of EnemyData.EnemyPrefabPairs fill the four buttons.
 * Choosing a button outside the defence state shows the level grid and hands the config to
 * EnemyUnitPlacement.StartPlacement. While the battle is in defence the buttons are hidden, and
 * any selection is ignored.
 */
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.UI.Elements;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Services;
using BRAMENEX.IconsService;
using BRAMENEX.LogService;
using BRAMENEX.WindowsService;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class EnemyUnitBuyPanel : UIElementBase
    {
        [SerializeField]
        private EnemyData _enemyData;

        /// <summary>
        /// SetEnemiesLevel writes to indices 0–3, so this array needs at least four buttons.
        /// </summary>
        [SerializeField]
        private BuyEnemyUnitButton[] _enemyUnitButtons;

        /// <summary>
        /// The index of the first toggle that is on is used as the enemy level.
        /// </summary>
        [SerializeField]
        private Toggle[] _levelToggles;

        private BattleState _battleState;
        private LevelGrid _levelGrid;
        private IIconsProvider _iconsProvider;
        private EnemyUnitPlacement _enemyUnitPlacement;
        private int _enemyLevel;
        

        [Inject]
        public void Construct(
            BattleState battleState, 
            LevelGrid levelGrid,
            EnemyUnitPlacement enemyUnitPlacement,
            IIconsProvider iconsProvider)
        {
            _levelGrid = levelGrid;
            _iconsProvider = iconsProvider;
            _battleState = battleState;
            _enemyUnitPlacement = enemyUnitPlacement;
        }

        /// <summary>
        /// Chooses the level from the toggles before the base Show, so the buttons already hold
        /// their icons and configs when the panel appears.
        /// </summary>
        protected override void Init()
        {
            AdjustEnemyLevel();
            Show();
        }

        /// <summary>
        /// The same buttons and the state event are released in UnsubscribeUpdates.
        /// </summary>
        protected override void SubscribeUpdates()
        {
            foreach (var button in _enemyUnitButtons)
            {
                button.UnitSelected += OnSelected;
            }

            _battleState.StateChanged += OnBattleStateChanged;
        }

        protected override void UnsubscribeUpdates()
        {
            foreach (var button in _enemyUnitButtons)
            {
                button.UnitSelected -= OnSelected;
            }

            _battleState.StateChanged -= OnBattleStateChanged;
        }

        /// <summary>
        /// Reads four consecutive entries starting at enemyLevel * 4 + 1. For example, level 0 uses
        /// indices 1–4 and level 2 uses indices 9–12. Entry 0 is never used by this mapping, and
        /// the list needs at least enemyLevel * 4 + 5 entries.
        /// </summary>
        private void SetEnemiesLevel(int enemyLevel)
        {
            for (int i = 0; i < 4; i++)
            {
                var enemyConfigPair = _enemyData.EnemyPrefabPairs[enemyLevel * 4 + 1 + i];
                // The lookup key is the enemy name as a string. The TryGet result is ignored, and
                // whatever sprite it writes is passed on.
                _iconsProvider.TryGet(enemyConfigPair.Name.ToString(), out var sprite);
                _enemyUnitButtons[i].Set(sprite, enemyConfigPair);
            }
        }

        /// <summary>
        /// Buttons are active only outside defence, and this runs again on every battle state
        /// change.
        /// </summary>
        private void OnBattleStateChanged()
        {
            foreach (var button in _enemyUnitButtons)
            {
                button.SetActive(!_battleState.IsDefence);
            }
        }


        /// <summary>
        /// Checks the defence state again, because a button event can still arrive while the battle
        /// is in defence. The grid is shown before placement starts, so the preview appears over a
        /// visible grid.
        /// </summary>
        private void OnSelected(EnemyConfigPair unitConfig)
        {
            if (_battleState.IsDefence)
            {
                return;
            }

            _levelGrid.Show();
            _enemyUnitPlacement.StartPlacement(unitConfig);
        }

        /// <summary>
        /// Only the first toggle that is on counts. If no toggle is on, the buttons keep their
        /// previous contents.
        /// </summary>
        public void AdjustEnemyLevel()
        {
            for (int i = 0; i < _levelToggles.Length; i++)
            {
                if (_levelToggles[i].isOn)
                {
                    SetEnemiesLevel(i);
                    break;
                }
            }
        }
    }
}
