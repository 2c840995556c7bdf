// Stand-in for Unity's UnityEngine.Assertions.Assert (core module): checks that throw AssertionException (or log) when UNITY_ASSERTIONS is defined at the call site, as in Unity.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine.Assertions
{
    [DebuggerStepThrough]
    public static class Assert
    {
        public static bool raiseExceptions = true;

        static void Fail(string message, string userMessage)
        {
            string text = userMessage == null ? message : userMessage + "\n" + message;
            if (raiseExceptions) throw new AssertionException(text, userMessage);
            Debug.LogAssertion(text);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition) => IsTrue(condition, null);
        [Conditional("UNITY_ASSERTIONS")] public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
        [Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition) => IsFalse(condition, null);
        [Conditional("UNITY_ASSERTIONS")] public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }

        [Conditional("UNITY_ASSERTIONS")] public static void AreApproximatelyEqual(float expected, float actual) => AreApproximatelyEqual(expected, actual, null, 0.00001f);
        [Conditional("UNITY_ASSERTIONS")] public static void AreApproximatelyEqual(float expected, float actual, string message) => AreApproximatelyEqual(expected, actual, message, 0.00001f);
        [Conditional("UNITY_ASSERTIONS")] public static void AreApproximatelyEqual(float expected, float actual, float tolerance) => AreApproximatelyEqual(expected, actual, null, tolerance);
        [Conditional("UNITY_ASSERTIONS")]
        public static void AreApproximatelyEqual(float expected, float actual, string message, float tolerance)
        {
            if (Math.Abs(actual - expected) > tolerance) Fail($"Values are not close enough.\nExpected: {expected}\nActual: {actual}", message);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void AreNotApproximatelyEqual(float expected, float actual) => AreNotApproximatelyEqual(expected, actual, null, 0.00001f);
        [Conditional("UNITY_ASSERTIONS")]
        public static void AreNotApproximatelyEqual(float expected, float actual, string message, float tolerance)
        {
            if (Math.Abs(actual - expected) <= tolerance) Fail($"Values are close.\nExpected: {expected}\nActual: {actual}", message);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual) => AreEqual(expected, actual, null);
        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual<T>(T expected, T actual, string message) => AreEqual(expected, actual, message, EqualityComparer<T>.Default);
        [Conditional("UNITY_ASSERTIONS")]
        public static void AreEqual<T>(T expected, T actual, string message, IEqualityComparer<T> comparer)
        {
            if (typeof(Object).IsAssignableFrom(typeof(T)))
            {
                if ((Object)(object)expected != (Object)(object)actual) Fail($"Values are not equal.\nExpected: {expected}\nActual: {actual}", message);
                return;
            }
            if (!comparer.Equals(actual, expected)) Fail($"Values are not equal.\nExpected: {expected}\nActual: {actual}", message);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void AreEqual(Object expected, Object actual, string message) { if (actual != expected) Fail($"Values are not equal.\nExpected: {expected}\nActual: {actual}", message); }

        [Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual) => AreNotEqual(expected, actual, null);
        [Conditional("UNITY_ASSERTIONS")] public static void AreNotEqual<T>(T expected, T actual, string message) => AreNotEqual(expected, actual, message, EqualityComparer<T>.Default);
        [Conditional("UNITY_ASSERTIONS")]
        public static void AreNotEqual<T>(T expected, T actual, string message, IEqualityComparer<T> comparer)
        {
            if (comparer.Equals(actual, expected)) Fail($"Values are equal.\nExpected: {expected}\nActual: {actual}", message);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void IsNull<T>(T value) where T : class => IsNull(value, null);
        [Conditional("UNITY_ASSERTIONS")]
        public static void IsNull<T>(T value, string message) where T : class
        {
            bool isNull = value is Object o ? o == null : value == null;
            if (!isNull) Fail($"Value was not Null\nValue: {value}", message);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void IsNull(Object value, string message) { if (value != null) Fail($"Value was not Null\nValue: {value}", message); }

        [Conditional("UNITY_ASSERTIONS")] public static void IsNotNull<T>(T value) where T : class => IsNotNull(value, null);
        [Conditional("UNITY_ASSERTIONS")]
        public static void IsNotNull<T>(T value, string message) where T : class
        {
            bool isNull = value is Object o ? o == null : value == null;
            if (isNull) Fail("Value was Null", message);
        }

        [Conditional("UNITY_ASSERTIONS")] public static void IsNotNull(Object value, string message) { if (value == null) Fail("Value was Null", message); }
    }

    public class AssertionException : Exception
    {
        readonly string m_UserMessage;

        public AssertionException(string message, string userMessage) : base(message) { m_UserMessage = userMessage; }

        public override string Message => m_UserMessage == null ? base.Message : base.Message;
    }
}
