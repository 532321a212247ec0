/*
 * Reports readings about the robot's current target and relays global events about that target as
 * local events. TryGetValue reads health, speed, weapon damage, distance and, for enemies, species
 * and AI type from IRobotVariables.TargetUnit. Between Start and Stop the module listens on the
 * global bus; events about other units are dropped, and the target's death or arrival at the base
 * also clears it.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies; 
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.GlobalEvents;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.TargetAnalyse
{
    public class TargetAnalyseModule : Module, IVariableStorage, IPlayerUnitDeath, IPlayerUnitChangeHp, IEnemyUnitDeath, IEnemyUnitChangeHp, IPlayerActivateAbility, IEnemyUnitInBase
    {
        private readonly IGlobalEventBus _globalEventBus;
        private readonly IRobotVariables _robotVariables;
        private readonly LocalEventBus _eventBus;

        public TargetAnalyseModule(IRobotVariables robotVariables, LocalEventBus eventBus, IGlobalEventBus globalEventBus, ICommand[] commands)
            : base("TargetAnalyser", commands)
        {
            _robotVariables = robotVariables;
            _eventBus = eventBus;
            _globalEventBus = globalEventBus;
        }
        
        public bool TryGetValue(string key, out float value)
        {
            value = float.NaN;
            // The cast yields null when the target is missing or not an Enemy, such as an allied
            // unit, so the type and role keys read 0 for those.
            var enemyUnit = _robotVariables.TargetUnit as Enemy;
            
            switch (key)
            {
                // Every key here returns true with 0 when there is no target, rather than NaN, so
                // a condition cannot tell a missing target from a zero reading.
                case "TargetAnalyser.Integrity":
                    value = _robotVariables.TargetUnit != null ? _robotVariables.TargetUnit.Health.Current : 0;
                    return true;
                
                case "TargetAnalyser.IntegrityPercentage":
                    // Current divided by MaxHP, scaled by 100; unlike SelfDiagnostics it is not
                    // floored.
                    value = _robotVariables.TargetUnit != null ? (_robotVariables.TargetUnit.Health.Current / _robotVariables.TargetUnit.Health.MaxHP * 100) : 0;
                    return true;
                
                case "TargetAnalyser.Speed":
                    value = _robotVariables.TargetUnit != null ? _robotVariables.TargetUnit.Movement.GetVelocity() : 0;
                    return true;
                
                case "TargetAnalyser.Damage":
                    value = _robotVariables.TargetUnit != null ? _robotVariables.TargetUnit.WeaponBase.Damage : 0;
                    return true;
                
                case "TargetAnalyser.DistanceTo":
                    value = _robotVariables.TargetUnit != null ? GetDistanceToTarget() : 0;
                    return true;
                
                case "TargetAnalyser.RivalType":
                    value = enemyUnit != null ? enemyUnit.GetSpecies() : 0;
                    return true;
                
                case "TargetAnalyser.RivalRole":
                    value = enemyUnit != null ? enemyUnit.GetAIType() : 0;
                    return true;
            }

            return false;
        }

        private float GetDistanceToTarget()
        {
            // Unlike the range counts in the sensor and weapon modules, this distance goes through
            // SizeConvertor.ConvertUnitySizeToGame before being reported.
            return SizeConvertor.ConvertUnitySizeToGame(Vector3.Distance(_robotVariables.TargetUnit.transform.position, _robotVariables.CurrentPosition));
        }

        public override void Start()
        {
            _globalEventBus.Subscribe(this);
        }

        public override void Stop()
        {
            base.Stop();
            _globalEventBus.Unsubscribe(this);
        }

        public void OnPlayerUnitDeath(PlayerUnit playerUnit)
        {
            // The target can be a player unit, so its death is reported as Destroyed too; unlike
            // the enemy path, the target reference is left set.
            TryInvokeEvent(playerUnit, "TargetAnalyser.Destroyed");
        }

        public void OnPlayerUnitChangeHp(PlayerUnit playerUnit)
        {
            TryInvokeEvent(playerUnit, "TargetAnalyser.Damaged");
        }

        public void OnEnemyUnitDeath(Enemy unit)
        {
            if (unit == _robotVariables.TargetUnit)
            {
                // The target is cleared before the event is raised, so handlers of Destroyed
                // already see no target.
                _robotVariables.TargetUnit = null;
                _eventBus.InvokeEvent("TargetAnalyser.Destroyed");
            }
        }

        public void OnEnemyUnitChangeHp(Enemy unit)
        {
            TryInvokeEvent(unit, "TargetAnalyser.Damaged");
        }

        public void OnAbilityActivated(PlayerUnit playerUnit)
        {
            TryInvokeEvent(playerUnit, "TargetAnalyser.AbilityActivated");
        }

        public void OnEnemyUnitInBase(Enemy unit)
        {
            if (unit == _robotVariables.TargetUnit)
            {
               // An enemy reaching the base counts as losing the target: it is cleared and Lost is
               // raised instead of Destroyed.
               _robotVariables.TargetUnit = null; 
               _eventBus.InvokeEvent("TargetAnalyser.Lost");
            }
        }

        private void TryInvokeEvent(CharacterBase unit, string eventName)
        {
            if (unit == _robotVariables.TargetUnit)
            {
                _eventBus.InvokeEvent(eventName);
            }
        }
    }
}
