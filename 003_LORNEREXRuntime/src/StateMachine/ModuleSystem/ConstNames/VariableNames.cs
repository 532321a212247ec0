/*
 * Names readable variables as "Module.Member" strings, grouped into nested classes. The part
 * before the dot is a ModuleNames value, but the nested class name does not always match it.
 * Member identifiers can also differ from the text after the dot. Code that builds or compares
 * these names sees the string values, not the C# identifiers.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames
{
    public static class VariableNames
    {
        private const string Separator = ".";
        
        public static class SelfDiagnostics
        {
            /// <summary>
            /// Integrity and IntegrityPercentage come as a pair here, in BaseCom and in
            /// TargetAnalyser, each under its own module prefix.
            /// </summary>
            public const string Integrity = "SelfDiagnostics.Integrity";
            
            public const string IntegrityPercentage = "SelfDiagnostics.IntegrityPercentage";
        }

        public static class Navigation
        {
            public const string LastMoveDistance = "Navigation.LastMoveDistance";

            public const string Speed = "Navigation.Speed";
        }

        /// <summary>
        /// Attack has no module of its own; its three values use the "Weapon." prefix, while
        /// MassWeapon below uses its own prefix for the same member names.
        /// </summary>
        public static class Attack
        {
            public const string TargetInRange = "Weapon.TargetInRange";

            public const string RivalsInRange = "Weapon.RivalsInRange";

            public const string AlliesInRange = "Weapon.AlliesInRange";
        }

        public static class Timer
        {
            public const string Value = "Timer.Value";
        }

        public static class Counter
        {
            public const string Value = "Counter.Value";
        }

        public static class MassWeapon
        {
            public const string TargetInRange = "MassWeapon.TargetInRange";
            public const string RivalsInRange = "MassWeapon.RivalsInRange";
            public const string AlliesInRange = "MassWeapon.AlliesInRange";
            public const string RivalsInDamageZone = "MassWeapon.RivalsInDamageZone";
            public const string AlliesInDamageZone = "MassWeapon.AlliesInDamageZone";
        }
        
        public static class BaseCom
        {
            public const string Integrity = "BaseCom.Integrity";
            
            public const string IntegrityPercentage = "BaseCom.IntegrityPercentage";
            
            public const string DistanceToBase = "BaseCom.DistanceToBase";
        }

        public static class Charger
        {
            /// <summary>
            /// The identifier AllyCount differs from the value's member part, "AlliesInZone"; only
            /// the string value is visible to code that compares variable names.
            /// </summary>
            public const string AllyCount = "Charger.AlliesInZone";
            public const string TargetInZone = "Charger.TargetInZone";
        }

        public static class Overdrive
        {
            /// <summary>
            /// Available and AvailableAfter appear together for Overdrive, Repair and Smoke, each
            /// prefixed with its own module name.
            /// </summary>
            public const string Available = "Overdrive.Available";
            public const string AvailableAfter = "Overdrive.AvailableAfter";
        }
        
        public static class Detonation
        {
            public const string EnemyCountInZone = "Detonation.AlliesInZone";
            public const string AllyCountInZone = "Detonation.RivalsInZone";
        }
        
        public static class Repair
        {
            public const string Available = "Repair.Available";
            public const string AvailableAfter = "Repair.AvailableAfter";
        }
        
        public static class Smoke
        {
            public const string Available = "Smoke.Available";
            public const string AvailableAfter = "Smoke.AvailableAfter";
            public const string RivalsInZone = "Smoke.RivalsInZone";
            public const string AlliesInZone = "Smoke.AlliesInZone";
        }
        
        public static class Scaner
        {
            public const string AlliesInRange = "Scaner.AlliesInRange";
            public const string RivalsInRange = "Scaner.RivalsInRange";
        }

        public static class TargetAnalyser
        {
            public const string Integrity = "TargetAnalyser.Integrity";
            public const string IntegrityPercentage = "TargetAnalyser.IntegrityPercentage";
            
            public const string Speed = "TargetAnalyser.Speed";

            public const string Damage = "TargetAnalyser.Damage";

            public const string DistanceTo = "TargetAnalyser.DistanceTo";

            public const string RivalType = "TargetAnalyser.RivalType";

            public const string RivalRole = "TargetAnalyser.RivalRole";
        }

        public static class LED
        {
            public const string Brightness = "LED.Brightness";
            
            public const string IsOn = "LED.IsOn";
        }

        /// <summary>
        /// EnemyHp is the only value without a "Module." prefix, so splitting it on the dot yields
        /// a single part.
        /// </summary>
        public const string EnemyHp = "EnemyHp";
    }
}
