/*
 * Defines an ordered set of named log levels backed by integers. Comparison, equality and hashing
 * all use the integer alone. Each instance registers itself in LevelsTotal on construction, so the
 * list holds every level in declaration order. Some names share a value, such as TEST, log5:DEBUG
 * and EMERGENCY at 120000; these compare equal and pass the same thresholds. Null compares below
 * every level.
 */
using System.Collections.Generic;

namespace BRAMENEX.LogService
{
    public sealed class LogLevel : System.IComparable<LogLevel>, System.IComparable, System.IEquatable<LogLevel>
    {
        /// <summary>
        /// Must stay declared above the level fields. Static fields initialize in textual order,
        /// and each constructor call adds to this list, which would still be null if it were
        /// declared later.
        /// </summary>
        public static readonly List<LogLevel> LevelsTotal = new List<LogLevel>();

        /// <summary>
        /// Source and Exception take int.MaxValue, so they rank at or above every other level.
        /// </summary>
        public static readonly LogLevel Source = new LogLevel(int.MaxValue, "Source");
        public static readonly LogLevel Exception = new LogLevel(int.MaxValue, "Exception");

        /// <summary>
        /// OFF is the highest ordinary value and ALL the lowest, which gives the two ends for
        /// threshold checks.
        /// </summary>
        public static readonly LogLevel Off = new LogLevel(130000, "OFF");
        public static readonly LogLevel Test = new LogLevel(120000, "TEST");
        public static readonly LogLevel Log5Debug = new LogLevel(120000, "log5:DEBUG");
        public static readonly LogLevel Emergency = new LogLevel(120000, "EMERGENCY");
        public static readonly LogLevel Fatal = new LogLevel(110000, "FATAL");
        public static readonly LogLevel Alert = new LogLevel(100000, "ALERT");
        public static readonly LogLevel Critical = new LogLevel(90000, "CRITICAL");
        public static readonly LogLevel Severe = new LogLevel(80000, "SEVERE");
        public static readonly LogLevel Error = new LogLevel(70000, "ERROR");
        public static readonly LogLevel Warn = new LogLevel(60000, "WARN");
        public static readonly LogLevel TestFail = new LogLevel(60000, "TEST FAIL");
        public static readonly LogLevel UserAction = new LogLevel(50000, "USER ACTION");
        public static readonly LogLevel GameplayInfo = new LogLevel(40000, "GAMEPLAY");
        public static readonly LogLevel Event = new LogLevel(40000, "EVENT");
        public static readonly LogLevel Initialization = new LogLevel(30000, "INITIALIZATION");
        public static readonly LogLevel Subscribe = new LogLevel(30000, "EVENT SUBSCRIBE");
        public static readonly LogLevel Debug = new LogLevel(20000, "DEBUG");
        public static readonly LogLevel Finer = new LogLevel(10000, "FINER");
        public static readonly LogLevel Finest = new LogLevel(10000, "FINEST");
        public static readonly LogLevel All = new LogLevel(int.MinValue, "ALL");
        
        public static IEnumerable<LogLevel> LevelMap => LevelsTotal;

        /// <summary>
        /// Set to Comparer&lt;int&gt;.Default on the first comparison of two non-null levels.
        /// </summary>
        private static System.Collections.Generic.IComparer<int> _comparer;
        private readonly int _level;
        private readonly string _name;

        private LogLevel(int level, string name)
        {
            _level = level;
            _name = string.Intern(name);
            LevelsTotal.Add(this);
        }

        /// <summary>
        /// Any argument that is not a LogLevel becomes null, which ranks below this instance, so
        /// the result is 1.
        /// </summary>
        public int CompareTo(object @object) => Compare(this, @object as LogLevel);

        public int CompareTo(LogLevel other) => Compare(this, other);

        /// <summary>
        /// True for distinct instances with the same value; for example, Finer.Equals(Finest) is
        /// true.
        /// </summary>
        public bool Equals(LogLevel other) => Compare(this, other) == 0;

        public override bool Equals(object @object) => Equals(@object as LogLevel);

        /// <summary>
        /// Hashing by value keeps levels that are equal by value in the same hash bucket.
        /// </summary>
        public override int GetHashCode() => _level;

        private static int Compare(LogLevel left, LogLevel right)
        {
            // Identical references, including two nulls, are equal. Otherwise a null side sorts
            // lower.
            if (ReferenceEquals(left, right))
                return 0;
            if (ReferenceEquals(left, null) && ReferenceEquals(right, null))
                return 0;
            if (ReferenceEquals(left, null))
                return -1;
            if (ReferenceEquals(right, null))
                return 1;

            var comparer = _comparer ?? (_comparer = System.Collections.Generic.Comparer<int>.Default);
            return comparer.Compare(left._level, right._level);
        }

        /// <summary>
        /// Every operator goes through Compare, so null operands are accepted without throwing.
        /// Example: Warn &gt;= TestFail and Warn &lt;= TestFail are both true.
        /// </summary>
        public static bool operator >(LogLevel left, LogLevel right) => Compare(left, right) > 0;

        public static bool operator <(LogLevel left, LogLevel right) => Compare(left, right) < 0;

        public static bool operator >=(LogLevel left, LogLevel right) => Compare(left, right) >= 0;

        public static bool operator <=(LogLevel left, LogLevel right) => Compare(left, right) <= 0;

        public static bool operator ==(LogLevel left, LogLevel right) => Compare(left, right) == 0;

        public static bool operator !=(LogLevel left, LogLevel right) => Compare(left, right) != 0;

        /// <summary>
        /// Render gives the bare name, while ToString wraps it in brackets, which is the form the
        /// appender prints.
        /// </summary>
        public string Render() => _name;

        public override string ToString() => "[" + _name + "]";
    }
}
