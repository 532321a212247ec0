/*
 * Central list of event ids as string constants. Module events sit in nested classes, each built
 * from the module name, Separator and the event name, so a value reads like "Timer.Elapsed". The
 * compiler folds these constant concatenations, so the values still work in switch cases and
 * attributes. The top-level ids carry no module prefix. BaseSensorModule publishes the BaseCom
 * ids, and VariablesModule publishes ChangeVariable.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames
{
    public abstract class EventName
    {
        /// <summary>
        /// Private, yet the nested classes can still read it, because nested types see their
        /// enclosing type's private members. Changing it changes every prefixed id.
        /// </summary>
        private const string Separator = ".";
        
        /// <summary>
        /// These ids have no prefix. They cannot collide with prefixed ids, because none of them
        /// contains the separator.
        /// </summary>
        public const string Entry = "Entry";
        public const string Exit = "Exit";
        public const string ChangeVariable = "ChangeVariable";
        public const string PressE = "НАЖАТИЕ";
        public const string EnemyChangeHp = "EnemyChangeHp";
        
        /// <summary>
        /// This prefix matches the name BaseSensorModule passes to its base constructor and the
        /// start of its variable keys, such as BaseCom.Integrity.
        /// </summary>
        public static class BaseCom
        {
            public const string BaseAttacked = "BaseCom" + Separator + "BaseAttacked";
            public const string RivalNearBase = "BaseCom" + Separator + "RivalNearBase";
        }

        public static class Timer
        {
            public const string Elapsed = "Timer" + Separator + "Elapsed";
            public const string Tick = "Timer" + Separator + "Tick";
            public const string Tick1S = "Timer" + Separator + "Tick1S";
        }

        /// <summary>
        /// Weapon and MassWeapon reuse the same event names, so only the prefix tells them apart.
        /// For example, Weapon.AttackPerformed and MassWeapon.AttackPerformed are different ids.
        /// </summary>
        public static class Weapon
        {
            public const string AttackPerformed = "Weapon" + Separator + "AttackPerformed";
            public const string TargetEnteredRange = "Weapon" + Separator + "TargetEnteredRange";
            public const string TargetLeftRange = "Weapon" + Separator + "TargetLeftRange";
        }

        public static class MassWeapon
        {
            public const string AttackPerformed = "MassWeapon" + Separator + "AttackPerformed";
            public const string TargetEnteredRange = "MassWeapon" + Separator + "TargetEnteredRange";
            public const string TargetLeftRange = "MassWeapon" + Separator + "TargetLeftRange";
        }

        public static class Scaner
        {
            public const string TargetAcquired = "Scaner" + Separator + "TargetAcquired";
            public const string TargetNotFound = "Scaner" + Separator + "TargetNotFound";
        }

        public static class TargetAnalyser
        {
            public const string Lost = "TargetAnalyser" + Separator + "Lost";
            public const string Damaged = "TargetAnalyser" + Separator + "Damaged";
            public const string Destroyed = "TargetAnalyser" + Separator + "Destroyed";
            public const string AbilityActivated = "TargetAnalyser" + Separator + "AbilityActivated";
        }

        public static class Navigation
        {
            public const string MoveCompleted = "Navigation" + Separator + "MoveCompleted";
            public const string ObstacleCollision = "Navigation" + Separator + "ObstacleCollision";
        }

        /// <summary>
        /// Charger and Detonation share TargetEnteredZone and TargetLeftZone, again kept apart only
        /// by the prefix.
        /// </summary>
        public static class Charger
        {
            public const string TargetEnteredZone = "Charger" + Separator + "TargetEnteredZone";
            public const string TargetLeftZone = "Charger" + Separator + "TargetLeftZone";
        }

        /// <summary>
        /// Repair, Smoke and Overdrive each define Finished and Reloaded under their own prefix.
        /// </summary>
        public static class Repair
        {
            public const string Finished = "Repair" + Separator + "Finished";
            public const string Reloaded = "Repair" + Separator + "Reloaded";
        }

        public static class Smoke
        {
            public const string Reloaded = "Smoke" + Separator + "Reloaded";
            public const string Finished = "Smoke" + Separator + "Finished";
            public const string TargetEnteredRange = "Smoke" + Separator + "TargetEnteredRange";
            public const string TargetLeftRange = "Smoke" + Separator + "TargetLeftRange";
        }

        public static class Overdrive
        {
            public const string Finished = "Overdrive" + Separator + "Finished";
            public const string Reloaded = "Overdrive" + Separator + "Reloaded";
        }

        public static class Detonation
        {
            public const string TargetEnteredZone = "Detonation" + Separator + "TargetEnteredZone";
            public const string TargetLeftZone = "Detonation" + Separator + "TargetLeftZone";
        }

        public static class SelfDiagnostics
        {
            public const string DamageReceived = "SelfDiagnostics" + Separator + "DamageReceived";
        }
    }
}
