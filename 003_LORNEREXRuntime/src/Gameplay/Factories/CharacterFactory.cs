using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.Factory;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Factories
{
    /// <summary>
    /// Builds enemies and player units from their configs through the scene container and keeps
    /// them in the character registry. Debug builds use the registry that also logs dead units.
    /// </summary>
    public class CharacterFactory :
#if DEBUG
        FactoryBase<ICharacterRegistry, DebugCharacterRegistry>,
#else
        FactoryBase<ICharacterRegistry, CharacterRegistry>,
#endif
        ICharacterFactory
    {
        private readonly DiContainer _container;
        private readonly ModuleFactory _moduleFactory;
        private readonly IGlobalEventBus _globalEventBus;
        private readonly IDefaultBehavioursDatabase _behavioursDatabase;

        public CharacterFactory(DiContainer container, ModuleFactory moduleFactory, IGlobalEventBus globalEventBus,
            IDefaultBehavioursDatabase behavioursDatabase, ICacheService cacheService)
        {
            _container = container;
            _moduleFactory = moduleFactory;
            _globalEventBus = globalEventBus;
            _behavioursDatabase = behavioursDatabase;

            // The registry is emptied when the level's game loop exits.
            cacheService.Register(Registry);
        }

        public TCharacter CreateEnemy<TCharacter>(EnemyConfigData config, uint rewardReduction, Vector3 position,
            Quaternion rotation) where TCharacter : Enemy
        {
            TCharacter enemy = _container.InstantiatePrefabForComponent<TCharacter>(config.Character, position, rotation, null);

            enemy.Health.Init(config.MaxHP, config.Defence);
            enemy.EnemyMovement.Init(config.Speed);
            if (enemy.WeaponBase != null)
                enemy.WeaponBase.Init(config.Damage, config.FireRate);
            if (enemy.Attack != null)
                enemy.Attack.Init(config.Damage, config.AttackTime);
            enemy.AI.Init(config.Type, rewardReduction, config.DamageToBase);

            Registry.RegisterEnemy(enemy);
            return enemy;
        }

        /// <summary>
        /// The unit gets its robot's modules and the behaviour chosen as default for its type
        /// (a saved scheme, or the built-in graph marked as default).
        /// </summary>
        public TCharacter CreatePlayerUnit<TCharacter>(PlayerUnitConfig config, Vector3 position, Quaternion rotation)
            where TCharacter : PlayerUnit
        {
            TCharacter unit = _container.InstantiatePrefabForComponent<TCharacter>(config.Character, position, rotation, null);

            unit.Config = config;
            // The unit's id keys its wave statistics (no dots: the statistics split keys on them).
            unit.Id = NanoidDotNet.Nanoid.Generate("0123456789abcdefghijklmnopqrstuvwxyz", 10);
            unit.Health.Init(config.MaxHP, config.Defence);
            unit.PlayerMovement.Init(config.Speed, config.RotationSpeed);
            unit.WeaponBase.Init(config.Damage, config.FireRate);

            unit.Robot.InitializeModules(_moduleFactory.Create(config.RobotData, unit, _globalEventBus));
            (HsmData hsm, string path) = _behavioursDatabase.Get(config.PlayerUnitType);
            unit.Robot.SetHsm(hsm, path == _behavioursDatabase.DefaultPath, path);

            Registry.RegisterPlayerUnit(unit);
            return unit;
        }
    }
}
