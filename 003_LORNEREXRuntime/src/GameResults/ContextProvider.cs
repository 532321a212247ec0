/*
 * Each lookup scans one of ContextsConfig's lists for the first entry matching its keys and passes
 * that entry's id to Found, which turns a missing or empty id into a warning and null.
 */
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.GameResults
{
    /// <summary>
    /// Looks context ids up in ContextsConfig. An id that is not configured is logged and returned
    /// as null, so the activity is still stored, without a context.
    /// </summary>
    public sealed class ContextProvider : IContextProvider
    {
        private readonly ContextsConfig _config;

        public ContextProvider(ContextsConfig config)
        {
            _config = config;
        }

        public string GetContextId(BearID bear)
        {
            // Ids keyed by bear alone come from WaveContexts. Entries are matched in list order,
            // so when there are duplicates the first one wins.
            return Found(_config.WaveContexts.FirstOrDefault(x => x.Bear == bear)?.ContextId, $"bear {bear}");
        }

        public string GetContextId(int level, BearID bear)
        {
            return Found(_config.BearContexts.FirstOrDefault(x => x.Level == level && x.Bear == bear)?.ContextId,
                $"level {level}, bear {bear}");
        }

        public string GetContextId(int level, PlayerUnitType unit)
        {
            return Found(_config.UnitContexts.FirstOrDefault(x => x.Level == level && x.Unit == unit)?.ContextId,
                $"level {level}, unit {unit}");
        }

        public string GetContextId(string commonName)
        {
            return Found(_config.CommonContexts.FirstOrDefault(x => x.Name == commonName)?.ContextId, commonName);
        }

        /// <summary>
        /// what only names the keys in the warning, for example "level 3, bear Programmer". An
        /// entry that is present but has an empty id is treated as missing.
        /// </summary>
        private static string Found(string contextId, string what)
        {
            if (string.IsNullOrEmpty(contextId))
            {
                LogService.Log<ContextProvider>($"No context id configured for {what}.", LogLevel.Warn);
                return null;
            }

            return contextId;
        }
    }
}
