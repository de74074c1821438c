// Stand-in for the old script runtime's operator helpers (Boo.Lang.Runtime).
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, string rhs) => lhs + rhs;
		public static string op_Addition(string lhs, object rhs) => lhs + (rhs?.ToString() ?? "");

		public static object Coerce(object value, Type toType)
		{
			if (value is null || toType.IsInstanceOfType(value)) return value;
			if (value is char c && toType == typeof(string)) return c.ToString();
			return Convert.ChangeType(value, toType);
		}

		/// <summary>
		/// Unlike Boo's runtime, which compares numbers by value, this stub treats boxed 1 and 1L
		/// as unequal.
		/// </summary>
		public static bool EqualityOperator(object lhs, object rhs) => Equals(lhs, rhs);
	}
}
