// Stand-in for the old script language's helpers (UnityScript.Lang): array length and foreach support.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public static class Extensions
	{
		public static int get_length(Array a) => a.Length;
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj) => obj is IEnumerable e ? e.GetEnumerator() : new object[0].GetEnumerator();
		public static void Update(IEnumerator e, object newValue) { }
	}
}
