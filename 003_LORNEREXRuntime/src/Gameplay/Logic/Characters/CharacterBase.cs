/*
 * Ties a character's health, death, movement and weapon components together. Once the character is
 * injected and awake, every change of current HP runs a death check, and a death removes the
 * character from the registry taken from the character factory. Subclasses extend it through the
 * virtual Awake, OnDestroy, OnDamageTaken and OnDead hooks.
 */
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player;
using LORNEREX.Runtime.Gameplay.Saves;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public class CharacterBase : MonoBehaviour
    {
        [SerializeField] private CharacterHealth _health;
        [SerializeField] private CharacterDeath _death;
        [SerializeField] private CharacterMovementBase _movement;
        [SerializeField] private WeaponBase _weaponBase;

        protected ICharacterRegistry Registry;

        public string Id { get; set; }
        protected SavesService SavesService { get; private set; }
        
        public PlayerInfo PlayerInfo { get; private set; }
        
        public CharacterHealth Health => _health;
        public CharacterDeath Death => _death;
        public CharacterMovementBase Movement => _movement;
        public WeaponBase WeaponBase => _weaponBase;

        /// <summary>
        /// Zenject calls this after instantiation. Registry is taken from the factory so that
        /// OnDead unregisters from that factory's registry.
        /// </summary>
        [Inject]
        private void Construct(ICharacterFactory characterFactory, PlayerInfo playerInfo, SavesService savesService)
        {
            Registry = characterFactory.Registry;
            PlayerInfo = playerInfo;
            SavesService = savesService;
        }

        /// <summary>
        /// Overrides must call base; otherwise HP changes never reach the death check and OnDead
        /// never runs here.
        /// </summary>
        protected virtual void Awake()
        {
            _health.OnCurrentHPChanged += OnCurrentHPChanged;
            _health.OnDamageTaken += OnDamageTaken;

            _death.OnDead += OnDead;
        }

        protected virtual void OnDestroy()
        {
            _health.OnCurrentHPChanged -= OnCurrentHPChanged;
            _health.OnDamageTaken -= OnDamageTaken;
            _death.OnDead -= OnDead;
        }

        protected virtual void OnDamageTaken()
        {
        }

        protected virtual void OnDead()
        {
            Registry.UnregisterCharacter(this);
        }

        /// <summary>
        /// Every HP change, heals included, asks CharacterDeath to test for zero HP. CharacterDeath
        /// ignores repeats once the character is dead.
        /// </summary>
        private void OnCurrentHPChanged() => _death.Check(_health);
    }
}
