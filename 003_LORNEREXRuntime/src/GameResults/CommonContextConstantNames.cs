using System.Collections.Generic;

namespace LORNEREX.Runtime.GameResults
{
    /// <summary>
    /// Names of the app-wide activity contexts; CommonContext entries in ContextsConfig map each
    /// name to its backend context id.
    /// </summary>
    public static class CommonContextConstantNames
    {
        public const string OpeningEditor = "OpeningEditor";
        public const string ClosingEditor = "ClosingEditor";
        public const string SaveProgram = "SaveProgram";
        public const string LaunchGame = "LaunchGame";
        public const string ClosingGame = "ClosingGame";
        public const string StartPlacement = "StartPlacement";
        public const string FinishPlacement = "FinishPlacement";

        /// <summary>
        /// Every name above, for the inspector dropdown of CommonContext.
        /// </summary>
        public static List<string> GetAllNameOptions()
        {
            return new List<string>
            {
                OpeningEditor,
                ClosingEditor,
                SaveProgram,
                LaunchGame,
                ClosingGame,
                StartPlacement,
                FinishPlacement
            };
        }
    }
}
