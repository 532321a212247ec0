/*
 * Lists module identifiers as string constants whose values equal their field names. The part
 * before the dot in each VariableNames constant, such as "Weapon" or "Scaner", is one of these
 * values.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames
{
    public static class ModuleNames
    {
        public const string General = "General";
        public const string Navigation = "Navigation";
        public const string Timer = "Timer";
        public const string Counter = "Counter";
        public const string BaseCom = "BaseCom";
        public const string Weapon = "Weapon";
        public const string MassWeapon = "MassWeapon";
        public const string SelfDiagnostics = "SelfDiagnostics";
        public const string Charger = "Charger";
        public const string Overdrive = "Overdrive";
        public const string Detonation = "Detonation";
        public const string Repair = "Repair";
        public const string Smoke = "Smoke";
        public const string Scaner = "Scaner";
        public const string TargetAnalyser = "TargetAnalyser";
        public const string LED = "LED";
        /// <summary>
        /// Debug is a module name here, while the debug commands sit at the top level of
        /// CommandNames rather than in a nested class.
        /// </summary>
        public const string Debug = "Debug";
    }
}
