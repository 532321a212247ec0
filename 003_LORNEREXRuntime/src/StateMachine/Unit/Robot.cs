/*
 * Runs a player unit's hierarchical state machine together with a set of named modules. SetHsm
 * converts HsmData into a root State and records the entry state. LaunchStateMachine starts the
 * modules, enters that state and enables the component, so Update ticks the modules each unpaused
 * frame. StopStateMachine disables the component, exits the state, stops the modules and raises
 * OnStopStateMachine. InitializeModules must run before launch, update, stop or destroy, because
 * _modules is dereferenced without a check. Variable lookups search the modules that implement
 * IVariableStorage.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.HSM;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.EventBus;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.StateMachine.Unit
{
    using Debug = UnityEngine.Debug;

    public class Robot : MonoBehaviour, IRobotVariables
    {
        [Inject] private readonly PauseService _pauseService;
        /// <summary>
        /// Keyed by module name; AddCommand routes commands through this lookup.
        /// </summary>
        private Dictionary<string, Module> _modules;
        private List<IVariableStorage> _variableModules;
        private State _state;
        private string _entryStateId;
        private ICharacterRegistry _register;
        private IHsmDataToStateConvertor _hsmDataToStateConvertor;

        public bool HsmIsDefault { get; private set; }
        public string SavePath { get; private set; }
        public HsmData Hsm { get; private set; }
        public IReadOnlyDictionary<string, Module> Modules => _modules;
        public event Action OnStopStateMachine;
        public event Action<string> OnHsmChanged;
        [field: SerializeField] public PlayerUnit Owner { get; private set; }
        public CharacterBase TargetUnit { get => _targetUnit; set => _targetUnit = value; }
        public PlayerBase PlayerBase { get; private set; }
        [field: SerializeField] public Enemy TempEnemyUnit { get; set; }
        [field: SerializeField] public PlayerUnit TempPlayerUnit { get; set; }
        public bool IsLaunched { get; private set; }
        public IReadOnlyList<PlayerUnit> PlayerUnits => _register.AllPlayerUnit;
        public IReadOnlyList<Enemy> EnemyUnits => _register.AllEnemies;
        public LocalEventBus EventBus { get; } = new LocalEventBus();

        /// <summary>
        /// Serialized backing field for TargetUnit, so the target can also be set in the inspector.
        /// </summary>
        [SerializeField] private CharacterBase _targetUnit;

        public Vector3 CurrentPosition
        {
            get
            {
                if (gameObject == null)
                {
                    Debug.Log("ERROR " + gameObject.name + " IS NULL");
                }

                return transform.position;
            }
        }

        [Inject]
        private void Construct(PlayerBase playerBase, IHsmDataToStateConvertor hsmDataToStateConvertor, ICharacterFactory factory)
        {
            PlayerBase = playerBase;
            _hsmDataToStateConvertor = hsmDataToStateConvertor;
            _register = factory.Registry;
        }

        public void SetHsm(HsmData hsm, bool isDefault, string path)
        {
            HsmIsDefault = isDefault;
            Hsm = hsm;
            SavePath = path;
            // The state tree is built against this Robot, and the entry node id comes from the
            // same HsmData.
            State state = _hsmDataToStateConvertor.Convert(hsm, this);
            string entryState = hsm.EnterNode;
            InitializeStateMachine(state, entryState);

            // Raised only after the new state is installed, passing the graph's name.
            OnHsmChanged?.Invoke(Hsm.Name);
        }

        public void InitializeStateMachine(State hsm, string entryStateId)
        {
            _entryStateId = entryStateId;
            _state = hsm;

            // Clears the owner's log before attaching it to the new state, so entries from a
            // previous graph are not mixed in.
            Owner.UnitLogger.CleanUp();
            _state.AddLogger(Owner.UnitLogger);
        }

        public void LaunchStateMachine()
        {
            // Modules start before the entry sub-state is entered, so states see running modules
            // on entry.
            foreach (var module in _modules.Values)
            {
                module.Start();
            }

            _state.SetEnterSubState(_entryStateId);

            // Enabling the component is what lets Unity call Update.
            enabled = true;
            IsLaunched = true;
        }

        public void StopStateMachine()
        {
            enabled = false;
            IsLaunched = false;
            // The null-conditional allows stopping before any graph has been set.
            _state?.Exit(this);

            foreach (var module in _modules.Values)
            {
                module.Stop();
            }

            OnStopStateMachine?.Invoke();
        }

        public void InitializeModules(Dictionary<string, Module> modules)
        {
            _modules = modules;
            _variableModules = new List<IVariableStorage>();
            foreach (var module in _modules.Values)
            {
                if (module is IVariableStorage storage)
                {
                    _variableModules.Add(storage);
                }
            }
        }

        public void AddCommand(string moduleName, string command, string parameters)
        {
            // An unknown module name is ignored without error.
            if (!_modules.TryGetValue(moduleName, out Module module))
                return;

            module.AddCommand(command, parameters);
        }

        private void Update()
        {
            // While paused, modules receive no ticks and the key check is skipped.
            if (_pauseService.IsPaused)
            {
                return;
            }
            foreach (var module in _modules.Values)
            {
                module.OnUpdate(Time.deltaTime);
            }

            // Pressing E posts a named event with an empty payload on this robot's local event
            // bus.
            if (Input.GetKeyDown(KeyCode.E))
            {
                EventBus.InvokeEvent("НАЖАТИЕ", "");
            }
        }

        public bool TryGetLocalVariable(string variableName, out float variable)
        {
            // Storages are searched in module order and the first hit wins; with no variable
            // modules the value stays NaN, otherwise a miss leaves whatever the last storage
            // wrote.
            variable = float.NaN;
            foreach (var storage in _variableModules)
            {
                if (storage.TryGetValue(variableName, out variable))
                {
                    return true;
                }
            }

            return false;
        }

        private void OnDestroy()
        {
            // Stopping here also raises OnStopStateMachine when the object is destroyed.
            StopStateMachine();
        }
    }
}
