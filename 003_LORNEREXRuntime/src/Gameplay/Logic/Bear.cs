/*
 * Holds a bear's static data and gender plus three ID-keyed collections: active abilities, passive
 * abilities and tools. Callers add and remove abilities by ID and trigger one active ability at a
 * time. Passives and tools are triggered in batches filtered by activation-phase flags (level,
 * wave and, for tools only, world). Every triggered ability receives this bear as its argument.
 * CleanUp lets each ability release its resources and then empties all three collections.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Data;
using LORNEREX.Runtime.Infrastructure.Services;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class Bear : IHaveCache
    {
        public BearStaticData Data { get; }
        public BearGender Gender { get; private set; }

        /// <summary>
        /// Read-only views of the private dictionaries, so callers can only change the collections
        /// through AddAbility and RemoveAbility.
        /// </summary>
        public IReadOnlyDictionary<ActiveAbilityID, ActiveAbilityBase> ActiveAbilities => _activeAbilities;
        public IReadOnlyDictionary<PassiveAbilityID, PassiveAbilityBase> PassiveAbilities => _passiveAbilities;
        public IReadOnlyDictionary<ToolID, ToolAbilityBase> Tools => _tools;

        private readonly Dictionary<ActiveAbilityID, ActiveAbilityBase> _activeAbilities =
            new Dictionary<ActiveAbilityID, ActiveAbilityBase>();

        private readonly Dictionary<PassiveAbilityID, PassiveAbilityBase> _passiveAbilities =
            new Dictionary<PassiveAbilityID, PassiveAbilityBase>();

        private readonly Dictionary<ToolID, ToolAbilityBase> _tools =
            new Dictionary<ToolID, ToolAbilityBase>();

        public Bear(BearStaticData data, BearGender gender)
        {
            Data = data;
            Gender = gender;
        }

        /// <summary>
        /// Type is tested as a flag set, so a passive flagged both Level and Wave fires from this
        /// method and from UseWavePassives.
        /// </summary>
        public void UseLevelPassives()
        {
            foreach (var ability in _passiveAbilities.Values)
            {
                if (ability.Type.HasFlagFast(ActivationType.Level))
                    ability.Activate(this);
            }
        }

        public void UseWavePassives()
        {
            foreach (var ability in _passiveAbilities.Values)
            {
                if (ability.Type.HasFlagFast(ActivationType.Wave))
                    ability.Activate(this);
            }
        }

        /// <summary>
        /// Tools are filtered the same way as passives, but they also have a World phase. A tool
        /// carrying several flags fires once per matching Use call.
        /// </summary>
        public void UseWorldTools()
        {
            foreach (var tool in _tools.Values)
            {
                if (tool.Type.HasFlagFast(ActivationType.World))
                    tool.Activate(this);
            }
        }

        public void UseLevelTools()
        {
            foreach (var tool in _tools.Values)
            {
                if (tool.Type.HasFlagFast(ActivationType.Level))
                    tool.Activate(this);
            }
        }

        public void UseWaveTools()
        {
            foreach (var tool in _tools.Values)
            {
                if (tool.Type.HasFlagFast(ActivationType.Wave))
                    tool.Activate(this);
            }
        }

        public void AddAbility(ActiveAbilityBase ability)
        {
            // Dictionary.Add throws ArgumentException when the ID is already present, so a
            // replacement must be removed first.
            _activeAbilities.Add(ability.ID, ability);
        }

        public void AddAbility(PassiveAbilityBase ability)
        {
            _passiveAbilities.Add(ability.ID, ability);
        }

        public void AddAbility(ToolAbilityBase ability)
        {
            _tools.Add(ability.ID, ability);
        }

        public void RemoveAbility(ActiveAbilityID id)
        {
            // A missing ID is ignored. Removal does not call CleanUp on the ability.
            _activeAbilities.Remove(id);
        }

        public void RemoveAbility(PassiveAbilityID id)
        {
            _passiveAbilities.Remove(id);
        }

        public void RemoveAbility(ToolID id)
        {
            _tools.Remove(id);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unregistered ID; the ?. only skips a
        /// stored null.
        /// </summary>
        public void UseAbility(ActiveAbilityID id) =>
            _activeAbilities[id]?.Activate(this);

        /// <summary>
        /// Only active abilities are reset; passives and tools are left as they are.
        /// </summary>
        public void ResetAbilities()
        {
            foreach (var (_, ability) in _activeAbilities)
            {
                ability.Reset();
            }
        }

        /// <summary>
        /// Each dictionary is cleared after its loop finishes, because changing a dictionary while
        /// enumerating it throws. The order is actives, then passives, then tools.
        /// </summary>
        public void CleanUp()
        {
            foreach (var (_, ability) in _activeAbilities)
                ability.CleanUp();
            _activeAbilities.Clear();

            foreach (var (_, ability) in _passiveAbilities)
                ability.CleanUp();
            _passiveAbilities.Clear();

            foreach (var (_, ability) in _tools)
                ability.CleanUp();
            _tools.Clear();
        }
    }
}
