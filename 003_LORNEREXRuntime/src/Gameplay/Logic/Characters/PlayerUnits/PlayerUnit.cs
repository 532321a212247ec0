/*
 * Player-controlled character that exposes its config, robot, ability, outline colours and LED,
 * plus typed views of the base class's movement and weapon. Dead and RemoveFromGame run the same
 * death path. OnDeadAction subscribers are told first, then the base death logic runs, and the
 * GameObject is destroyed through a zero-delay Invoke.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using LORNEREX.Runtime.StateMachine.Logger;
using LORNEREX.Runtime.StateMachine.ModuleSystem.LED;
using LORNEREX.Runtime.StateMachine.Unit;
using BRAMENEX.LogService;
using UnityEngine;
using UnityEngine.Serialization;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public class PlayerUnit : CharacterBase
    {
        public PlayerUnitConfig Config;

        [field: SerializeField]
        public Robot Robot { get; private set; }

        [field: SerializeField]
        public BaseUnitAbility Ability { get; private set; }

        public PlayerUnitType Type => Config.PlayerUnitType;
        /// <summary>
        /// These casts throw if the base Movement or WeaponBase is not of the expected type.
        /// </summary>
        public PlayerMovement PlayerMovement => (PlayerMovement)Movement;
        public BasePlayerUnitAttack PlayerUnitAttack => (BasePlayerUnitAttack)WeaponBase;

        [field: SerializeField]
        [field: ColorUsage(true, true)]
        public Color OutlineSelectColor { get; private set; } = Color.white;

        [field: SerializeField]
        public VisibleArea VisibleArea { get; private set; }

        [field: SerializeField]
        public Renderer Renderer { get; private set; }

        [field: SerializeField]
        public Led Led { get; private set; }

        public Color OutlineColor { get; private set; } = Color.black;

        public UnitLogger UnitLogger;

        public event Action OnDeadAction;

        protected override void Awake()
        {
            // The logger is added before base.Awake, so it already exists for anything the base
            // class does during Awake.
            UnitLogger = gameObject.AddComponent<UnitLogger>();
            // Reading Renderer.material gives this renderer its own material instance; the outline
            // colour found there is kept in OutlineColor.
            OutlineColor = Renderer.material.GetColor("_OutlineColor");
            base.Awake();
        }

        public void Dead() => OnDead();

        public void RemoveFromGame()
        {
            LogService.Log<PlayerUnit>($"Removing {gameObject.name} from game...", LogLevel.GameplayInfo);
            OnDead();
        }

        protected override void OnDead()
        {
            OnDeadAction?.Invoke();
            base.OnDead();
            // Destroy is scheduled through a zero-delay Invoke rather than called here, so the
            // unit is still readable right after Dead or RemoveFromGame.
            Invoke(nameof(DestroyObject), 0f);
        }

        private void DestroyObject()
        {
            Destroy(gameObject);
        }

        private void TestLogger(string message)
        {
            UnitLogger.Log(message);
        }
    }
}
