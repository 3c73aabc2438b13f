// Stand-in for Unity's Assertions (engine): a failed check is logged as an assertion, as in Unity players.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		/// <summary>
		/// Logs with LogType.Error; Unity logs a failed assertion as LogType.Assert.
		/// </summary>
		static void Fail(string what, string message) => Debug.LogError("Assertion failed: " + what + (message != null ? " " + message : string.Empty));

		public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
		public static void IsNull(object value, string message = null) { if (!(value is Object o ? o == null : value == null)) Fail("Value was not Null", message); }
		public static void IsNotNull(object value, string message = null) { if (value is Object o ? o == null : value == null) Fail("Value was Null", message); }
		public static void AreEqual<T>(T expected, T actual, string message = null) { if (!Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " == " + actual, message); }
		public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (Equals(expected, actual)) Fail("Values are equal. Expected: " + expected + " != " + actual, message); }
	}
}
