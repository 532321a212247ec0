// Stand-in for Unity (small namespaces): UnityEngine.Assertions, UnityEngine.UIElements (Serialization and Device are in Core). Not the real engine.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    /// <summary>Checks that throw AssertionException when they fail.</summary>
    public static class Assert
    {
        /// <summary>
        /// Each failed check in this stub throws, while Unity by default logs the failure with
        /// Debug.LogAssertion and carries on unless Assert.raiseExceptions is set.
        /// </summary>
        public static void IsTrue(bool condition, string message = null) { if (!condition) throw new AssertionException("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) throw new AssertionException("Value was True", message); }
        public static void IsNull(object value, string message = null) { if (!IsNullLike(value)) throw new AssertionException("Value was not Null", message); }
        public static void IsNotNull(object value, string message = null) { if (IsNullLike(value)) throw new AssertionException("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null)
        { if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(expected, actual)) throw new AssertionException($"Values are not equal. Expected: {expected} == {actual}", message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null)
        { if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(expected, actual)) throw new AssertionException($"Values are equal. Expected: {expected} != {actual}", message); }
        static bool IsNullLike(object value) => value == null || value is UnityEngine.Object o && o == null;
    }
}

namespace UnityEngine.UIElements
{
    /// <summary>Present so `using UnityEngine.UIElements;` compiles; the game uses nothing from UI Toolkit.</summary>
    public enum PickingMode { Position = 0, Ignore = 1 }
}
