/*
 * Tool ability that widens every player unit's detection radius and brings in a copter for
 * defence. Activate subscribes to unit add and remove events and to battle state changes, then
 * treats each unit already registered as newly added. The copter prefab is spawned on a state
 * change into defence while no copter exists, not in Activate itself. CleanUp removes the three
 * subscriptions. The list of changed units guards against boosting one unit twice.
 */
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public sealed class CopterAbility : ToolAbilityBase
    {
        private readonly ICharacterFactory _characterFactory;

        private const float IdleWaitTime = 0.5f;

        public override ToolID ID => ToolID.Copter;
        public override ActivationType Type => ActivationType.Level;

        private CopterMono _copterMono;
        /// <summary>
        /// Fixed world position where the copter is spawned.
        /// </summary>
        private readonly Vector3 _startCopterPos = new Vector3(13.26f, 0f, -13.4f);
        private readonly BattleState _battleState;
        private readonly List<PlayerUnit> _changedPlayerUnits = new List<PlayerUnit>();

        public CopterAbility(ICharacterFactory characterFactory, BattleState battleState)
        {
            _battleState = battleState;
            _characterFactory = characterFactory;
        }

        public override void Activate(Bear bear)
        {
            _characterFactory.Registry.OnPlayerUnitRemoved += OnRemovePlayerUnit;
            _characterFactory.Registry.OnPlayerUnitAdded += OnAddPlayerUnit;
            _battleState.StateChanged += OnBattleStateChange;

            foreach (PlayerUnit unit in _characterFactory.Registry.AllPlayerUnit)
            {
                // Units registered before Activate get the same boost as units added later.
                OnAddPlayerUnit(unit);
            }
        }

        public override void CleanUp()
        {
            base.CleanUp();

            if (_characterFactory != null)
            {
                _characterFactory.Registry.OnPlayerUnitRemoved -= OnRemovePlayerUnit;
                _characterFactory.Registry.OnPlayerUnitAdded -= OnAddPlayerUnit;
            }

            if (_battleState != null)
            {
                _battleState.StateChanged -= OnBattleStateChange;
            }
        }

        private void CreateCopterMono()
        {
            GameObject prefab = AssetProvider.LoadResource(AssetName.Copter.Default, AssetDirectory.Copter.Root);
            _copterMono = AssetProvider.Instantiate(prefab, _startCopterPos).GetComponent<CopterMono>();
            // AI is created in CopterMono's injected Construct, so that must have run by the time
            // Instantiate returns for these two lines to work.
            _copterMono.AI.IdleWaitTime = IdleWaitTime;
            _copterMono.AI.StartBehavior();
        }

        private void OnBattleStateChange()
        {
            // Creating only while _copterMono is null keeps later defence phases from spawning a
            // second copter.
            if (_battleState.IsDefence && _copterMono == null)
            {
                CreateCopterMono();
            }
        }

        private void OnAddPlayerUnit(PlayerUnit unit)
        {
            if (_changedPlayerUnits.Contains(unit))
                return;
            
            // Multiplies the current radius: 5 with PercentChange 20 becomes 6.
            unit.VisibleArea.SetDetectRadius(unit.VisibleArea.DetectRadius * CalculateIncrease(PercentChange));
            _changedPlayerUnits.Add(unit);
        }


        private void OnRemovePlayerUnit(PlayerUnit unit)
        {
            if (!_changedPlayerUnits.Contains(unit))
                return;
            
            // Once dropped from the list, the same unit added again would be boosted a second time
            // on top of its current radius.
            _changedPlayerUnits.Remove(unit);
        }
    }
}
