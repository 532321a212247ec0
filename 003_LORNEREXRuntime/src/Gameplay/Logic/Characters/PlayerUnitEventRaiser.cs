/*
 * Relays a player unit's health changes, death and ability lock to the global event bus, each
 * event carrying the PlayerUnit component. Handlers are attached in Awake and detached in
 * OnDestroy, and the bus comes from the injected Construct.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.GlobalEvents;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public class PlayerUnitEventRaiser : MonoBehaviour
    {
        [SerializeField] private CharacterHealth _health;
        [SerializeField] private CharacterDeath _death;
        [SerializeField] private PlayerUnit _character;
        [SerializeField] private BaseUnitAbility _ability;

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
             // The ability's Locked event is what reaches subscribers as IPlayerActivateAbility.
             _ability.Locked += OnAbilityActivated;
        }

        private void OnDestroy()
        {
            _health.OnCurrentHPChanged -= OnHpChanged;
            _death.OnDead -= OnDead;
            _ability.Locked -= OnAbilityActivated;
        }

        private void OnHpChanged()
        {
            _eventBus.RaiseEvent<IPlayerUnitChangeHp>(subscriber =>
                subscriber.OnPlayerUnitChangeHp(_character));
        }

        /// <summary>
        /// Unlike the enemy relay, death is raised with no condition on where the unit is.
        /// </summary>
        private void OnDead()
        {
            _eventBus.RaiseEvent<IPlayerUnitDeath>(subscriber => subscriber.OnPlayerUnitDeath(_character));
        }

        private void OnAbilityActivated()
        {
            _eventBus.RaiseEvent<IPlayerActivateAbility>(subscriber => subscriber.OnAbilityActivated(_character));
        }
    }
}
