// Stand-in for the Unity engine (UnityEngine.Assertions): Assert. A failed assertion is logged as an assertion, or
// thrown as AssertionException when raiseExceptions is set.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        readonly string m_UserMessage;
        public AssertionException(string message, string userMessage) : base(message) { m_UserMessage = userMessage; }
        public override string Message => m_UserMessage != null ? base.Message + "\n" + m_UserMessage : base.Message;
    }

    public static class Assert
    {
        public static bool raiseExceptions = false;

        static void Fail(string message, string userMessage)
        {
            var e = new AssertionException(message, userMessage);
            if (raiseExceptions) throw e;
            Debug.Assert(false, e.Message); // logged at the Assert level
        }

        public static void IsTrue(bool condition) => IsTrue(condition, null);
        public static void IsTrue(bool condition, string message) { if (!condition) Fail("Assertion failure. Value was False\nExpected: True", message); }
        public static void IsFalse(bool condition) => IsFalse(condition, null);
        public static void IsFalse(bool condition, string message) { if (condition) Fail("Assertion failure. Value was True\nExpected: False", message); }

        public static void AreEqual<T>(T expected, T actual) => AreEqual(expected, actual, null);
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!Same(expected, actual)) Fail("Assertion failure. Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }
        public static void AreNotEqual<T>(T expected, T actual) => AreNotEqual(expected, actual, null);
        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (Same(expected, actual)) Fail("Assertion failure. Values are equal.\nExpected: " + expected + " != " + actual, message);
        }

        public static void IsNull<T>(T value) where T : class => IsNull(value, null);
        public static void IsNull<T>(T value, string message) where T : class { if (!IsNullValue(value)) Fail("Assertion failure. Value was not Null\nExpected: Value was Null", message); }
        public static void IsNotNull<T>(T value) where T : class => IsNotNull(value, null);
        public static void IsNotNull<T>(T value, string message) where T : class { if (IsNullValue(value)) Fail("Assertion failure. Value was Null\nExpected: Value was not Null", message); }

        // A destroyed UnityEngine.Object counts as null, as its == does.
        static bool IsNullValue(object value) => value is Object o ? Object.IsNull(o) : value == null;
        static bool Same<T>(T a, T b)
        {
            if (a is Object || b is Object) return (a as Object) == (b as Object);
            return EqualityComparer<T>.Default.Equals(a, b);
        }

        internal static void Reset() => raiseExceptions = false;
    }
}
