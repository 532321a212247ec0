/*
 * Relays an enemy's health changes, death and arrival at the base to the global event bus, each
 * event carrying the Enemy component. Handlers are attached to the serialized components in Awake
 * and detached in OnDestroy. The bus comes from the injected Construct, which has to run before
 * any of these events fire.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.GlobalEvents;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public class EnemyUnitEventRaiser : MonoBehaviour
    {
        [SerializeField] private CharacterHealth _health;
        [SerializeField] private CharacterDeath _death;
        [SerializeField] private Enemy _character;
        [SerializeField] private EnemyMovement _movement;

        private IGlobalEventBus _eventBus;

        [Inject]
        private void Construct(IGlobalEventBus eventBus)
        {
            _eventBus = eventBus;
        }

        private void Awake()
        {
            _health.OnCurrentHPChanged += OnHpChanged;
            _death.OnDead += OnDead;
            _movement.OnFinishBase += OnFinishBase;
        }

        private void OnDestroy()
        {
            _health.OnCurrentHPChanged -= OnHpChanged;
            _death.OnDead -= OnDead;
            _movement.OnFinishBase -= OnFinishBase;
        }

        private void OnHpChanged()
        {
            _eventBus.RaiseEvent<IEnemyUnitChangeHp>(subscriber => subscriber.OnEnemyUnitChangeHp(_character));
        }

        private void OnDead()
        {
            // An enemy whose movement already reached the base entrance dies without raising
            // IEnemyUnitDeath.
            if (!_movement.HasReachedBaseEntrance)
                _eventBus.RaiseEvent<IEnemyUnitDeath>(subscriber => subscriber.OnEnemyUnitDeath(_character));
        }

        private void OnFinishBase()
        {
            _eventBus.RaiseEvent<IEnemyUnitInBase>(subscriber => subscriber.OnEnemyUnitInBase(_character));
        }
    }
}
