/*
 * Upgrades a player unit by replacing it with its config's next-level unit. IsUpgradable requires
 * a next level and enough honey for the upgrade price, which may be overridden on tutorial levels.
 * TryUpgradeWithSelect pays, removes the old unit, spawns the successor at the same position and
 * rotation, carries over a non-default behaviour state machine, selects the new unit, spawns the
 * upgrade effect and logs.
 */
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using BRAMENEX.LogService;
using JetBrains.Annotations;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    [UsedImplicitly]
    public class UnitUpgradeController : IUnitUpgradeController
    {
        private readonly ICharacterFactory _characterFactory;
        private readonly IBattle _battle;
        private readonly SavesService _savesService;
        private readonly IUnitSelectionController _unitSelection;
        private readonly IEffectsService _effectsService;

        private Logic.TowerDefence.Honey Honey => _savesService.GameInfo.Honey;

        private UnitUpgradeController(SavesService savesService, ICharacterFactory characterFactory, IBattle battle,
            IUnitSelectionController unitSelection, IEffectsService effectsService)
        {
            _effectsService = effectsService;
            _unitSelection = unitSelection;
            _characterFactory = characterFactory;
            _battle = battle;
            _savesService = savesService;
        }

        /// <summary>
        /// A unit with no NextLevelUnit is at max level. IsMaxLevel is the negation and, unlike
        /// IsUpgradable, does no null check.
        /// </summary>
        private static bool HasNextLevel(PlayerUnit unit) => unit.Config.NextLevelUnit != null;

        private bool CanAffordUpgrade(PlayerUnit unit)
        {
            var upgradePrice = GetUpgradePrice(unit);
            return Honey.CanBuy(upgradePrice);
        }

        public bool IsUpgradable(PlayerUnit unit)
        {
            if (unit is null)
                return false;

            return HasNextLevel(unit) && CanAffordUpgrade(unit);
        }

        public uint GetUpgradePrice(PlayerUnit unit)
        {
            // Same fallback as selling: the tutorial override when present, otherwise
            // UpgradePrice.
            if (_battle.IsTutorialLevel)
                return unit.Config.TutorOverrideUpgradePrice?.GetValueOrDefault(unit.Config.UpgradePrice) ?? unit.Config.UpgradePrice;
            return unit.Config.UpgradePrice;
        }

        public bool IsMaxLevel(PlayerUnit unit) => !HasNextLevel(unit);

        public bool TryUpgradeWithSelect(PlayerUnit unit)
        {
            if (!IsUpgradable(unit))
                return false;

            var config = unit.Config;
            var upgradePrice = GetUpgradePrice(unit);
            var nextLevelUnit = config.NextLevelUnit;

            // Honey is spent before the old unit is removed. PlayerUnit.OnDead defers Destroy
            // through Invoke, so the old transform is still read below for the spawn pose.
            Honey.Buy(upgradePrice);
            unit.RemoveFromGame();
            var cachedTransform = unit.transform;
            var spawnedUnit = _characterFactory.CreatePlayerUnit<PlayerUnit>(nextLevelUnit,
                cachedTransform.position, cachedTransform.rotation);

            // A state machine is copied only when it isn't the default one, together with its
            // default flag and save path; otherwise the new unit keeps its own.
            if (!unit.Robot.HsmIsDefault)
                spawnedUnit.Robot.SetHsm(unit.Robot.Hsm, unit.Robot.HsmIsDefault, unit.Robot.SavePath);

            _unitSelection.SetSelectedUnit(spawnedUnit);
            _effectsService.SpawnVfX(EffectType.UnitUpgrade, spawnedUnit.transform);

            // The log reads the new unit's config to report the level reached.
            LogService.Log<UnitUpgradeController>($"Unit {unit.Type} upgraded to level {spawnedUnit.Config.Level}",
                LogLevel.GameplayInfo);
            return true;
        }
    }
}
