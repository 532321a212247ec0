/*
 * Holds the string constants that identify module commands, grouped into nested static classes per
 * module, with a few module-independent commands at the top level. Because these are const, each
 * value is compiled into the code that uses it, so a changed string only takes effect there after
 * that code is rebuilt. Several values repeat across nested classes, for instance "Activate" and
 * "Stop". A value by itself therefore does not tell which group it came from.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames
{
    public static class CommandNames
    {
        /// <summary>
        /// Move, Rotate and FootComplete hold Cyrillic text rather than their English identifiers,
        /// so anything matching commands must use these exact strings.
        /// </summary>
        public const string Move = "пройти";
        public const string Rotate = "повернуть_на";
        public const string FootComplete = "статус";

        public const string DebugMessage = "DebugMessage";
        public const string DebugPrintVariables = "DebugPrintVariables";
        /// <summary>
        /// SetSelectedToTarget also carries a Cyrillic value, while the two debug commands above
        /// use their English names verbatim.
        /// </summary>
        public const string SetSelectedToTarget = "задать_цель";

        public static class Charger
        {
            public const string Activate = "Activate";
            public const string Stop = "Stop";
        }
        
        public static class Counter
        {
            public const string Add = "Add";
            public const string Subtract = "Subtract";
            public const string Reset = "Reset";
            public const string Decrease = "Decrease";
            public const string Increase = "Increase";
            public const string Set = "Set";
        }

        public static class Detonation
        {
            public const string Activate = "Activate";
        }

        public static class LED
        {
            public const string TurnOn = "TurnOn";
            public const string TurnOff = "TurnOff";
            public const string SetBrightness = "SetBrightness";
        }

        public static class Navigation
        {
            public const string SetCoordinateUp = "SetCoordinateUp";
            public const string SetCoordinateDown = "SetCoordinateDown";
            public const string SetCoordinateRight = "SetCoordinateRight";
            public const string SetCoordinateLeft = "SetCoordinateLeft";
            /// <summary>
            /// The value is plural, "MoveToCoordinates", so it differs from the constant's name;
            /// ResetCoordinate below likewise holds "ResetCoordinates".
            /// </summary>
            public const string MoveToCoordinate = "MoveToCoordinates";
            public const string ResetCoordinate = "ResetCoordinates";
            public const string MoveToTarget = "MoveToTarget";
            public const string MoveFromTarget = "MoveFromTarget";
            public const string MoveToBase = "MoveToBase";
            /// <summary>
            /// Complete is a different Cyrillic string from the top-level FootComplete, so the two
            /// never compare equal.
            /// </summary>
            public const string Complete = "НогиСтатус";
            public const string Stop = "Stop";
        }

        public static class Overdrive
        {
            public const string Start = "Start";
            public const string Stop = "Stop";
        }

        public static class Repair
        {
            public const string Self = "Self";
            public const string Ally = "Ally";
            public const string Stop = "Stop";
        }

        public static class Scaner
        {
            public const string FindRivalByDistance = "FindRivalByDistance";
            public const string FindRivalByIntegrity = "FindRivalByIntegrity";
            public const string FindRivalBySpeed = "FindRivalBySpeed";
            public const string FindRivalByDps = "FindRivalByDps";
            public const string FindRivalByDamageToBase = "FindRivalByDamageToBase";
            public const string FindAllyByDistance = "FindAllyByDistance";
            public const string FindAllyByIntegrity = "FindAllyByIntegrity";
            public const string FindAllyBySpeed = "FindAllyBySpeed";
            public const string FindAllyByDps = "FindAllyByDps";
            /// <summary>
            /// The same "Stop" value also appears in Charger, Navigation, Overdrive, Repair, Smoke,
            /// Timer, Weapon and WeaponArea.
            /// </summary>
            public const string Stop = "Stop";
        }

        public static class Smoke
        {
            public const string StartOnTarget = "StartOnTarget";
            public const string Start = "Start";
            public const string Stop = "Stop";
        }

        public static class TargetAnalyser
        {
            public const string Reset = "Reset";
        }

        public static class Timer
        {
            public const string Start = "Start";
            public const string Stop = "Stop";
            public const string Reset = "Reset";
        }

        public static class Weapon
        {
            public const string Activate = "Activate";
            public const string Stop = "Stop";
        }
        
        public static class WeaponArea
        {
            public const string Activate = "Activate";
            public const string Stop = "Stop";
        }
    }
}
