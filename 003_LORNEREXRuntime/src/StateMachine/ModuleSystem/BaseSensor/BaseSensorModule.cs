/*
 * Exposes a player base to the state machine as the "BaseCom" module. Start hooks the base's
 * damage and enemy-nearby events and republishes them on the local event bus, and Stop unhooks
 * them. TryGetValue answers a few numeric queries about the base. Start and Stop must be paired: a
 * second Start without a Stop attaches each handler twice, so each event is published twice.
 */
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.BaseSensor
{
    public class BaseSensorModule : Module, IVariableStorage
    {
        private readonly PlayerBase _playerBase;
        private readonly LocalEventBus _eventBus;
        private readonly Transform _playerUnitTransform;


        public BaseSensorModule(Transform playerUnitTransform, PlayerBase playerBase, LocalEventBus eventBus) : base("BaseCom", null)
        {
            _playerBase = playerBase;
            _eventBus = eventBus;
            _playerUnitTransform = playerUnitTransform;
        }
        
        public override void Start()
        {
            _playerBase.OnBaseDamaged += OnBaseHealthChanged;
            _playerBase.OnEnemyNearToBase += OnEnemyNearToBase;
        }

        public override void Stop()
        {
            base.Stop();
            _playerBase.OnBaseDamaged -= OnBaseHealthChanged;
            _playerBase.OnEnemyNearToBase -= OnEnemyNearToBase;
        }

        public bool TryGetValue(string key, out float value)
        {
            // An unknown key leaves value as NaN and returns false.
            value = float.NaN;

            switch (key)
            {
                case "BaseCom.Integrity":
                    value = _playerBase.BaseHealth;
                    return true;
                case "BaseCom.IntegrityPercentage":
                    // The float cast makes the division floating-point. Example: health 37 of 120
                    // gives 30.83, which is floored to 30.
                    value = Mathf.Floor((float)_playerBase.BaseHealth / _playerBase.MaxHealth * 100);
                    return true;
                case "BaseCom.DistanceToBase":
                    // Distance is measured in Unity units between the unit and the base, then
                    // converted to game units.
                    value = SizeConvertor.ConvertUnitySizeToGame(Vector3.Distance(_playerUnitTransform.position, _playerBase.transform.position));
                    return true;
            }

            return false;
        }


        private void OnBaseHealthChanged()
        {
            _eventBus.InvokeEvent(EventName.BaseCom.BaseAttacked);
        }

        private void OnEnemyNearToBase()
        {
            _eventBus.InvokeEvent(EventName.BaseCom.RivalNearBase);
        }
    }
}
