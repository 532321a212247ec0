/*
 * Keeps one ability per id in three maps, one each for active abilities, passives and tools, and
 * exposes them read-only. The ability factory fills these maps through the Register overloads, and
 * its InitAbilities walks All to initialise every ability held here.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// The abilities the ability factory has handed out, keyed by id.
    /// </summary>
    public class AbilityRegistry : IRegistry
    {
        private readonly Dictionary<ActiveAbilityID, ActiveAbilityBase> _activeAbilities =
            new Dictionary<ActiveAbilityID, ActiveAbilityBase>();

        private readonly Dictionary<PassiveAbilityID, PassiveAbilityBase> _passiveAbilities =
            new Dictionary<PassiveAbilityID, PassiveAbilityBase>();

        private readonly Dictionary<ToolID, ToolAbilityBase> _tools = new Dictionary<ToolID, ToolAbilityBase>();

        public IReadOnlyDictionary<ActiveAbilityID, ActiveAbilityBase> ActiveAbilities => _activeAbilities;
        public IReadOnlyDictionary<PassiveAbilityID, PassiveAbilityBase> PassiveAbilities => _passiveAbilities;
        public IReadOnlyDictionary<ToolID, ToolAbilityBase> Tools => _tools;

        /// <summary>
        /// Yields lazily: actives first, then passives, then tools. Registering an ability while
        /// All is being enumerated would make the Dictionary enumerator throw.
        /// </summary>
        public IEnumerable<AbilityBase> All
        {
            get
            {
                foreach (ActiveAbilityBase ability in _activeAbilities.Values)
                    yield return ability;
                foreach (PassiveAbilityBase ability in _passiveAbilities.Values)
                    yield return ability;
                foreach (ToolAbilityBase ability in _tools.Values)
                    yield return ability;
            }
        }

        /// <summary>
        /// Registering an id again replaces the stored ability without throwing, so handing out the
        /// same ability twice keeps a single entry.
        /// </summary>
        public void Register(ActiveAbilityBase ability) => _activeAbilities[ability.ID] = ability;

        public void Register(PassiveAbilityBase ability) => _passiveAbilities[ability.ID] = ability;

        public void Register(ToolAbilityBase ability) => _tools[ability.ID] = ability;
    }
}
