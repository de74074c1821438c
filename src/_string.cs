using System.Linq;

namespace Assets.Scripts.SystemObject
{
	/// <summary>
	/// A string with script-style semantics: Length counts code points, so a name holding emoji or
	/// other surrogate pairs differs from its UTF-16 length, and Substring takes a start and an end
	/// index, both clamped and swapped when reversed.
	/// </summary>
	public class _string
	{
		string Value;

		public _string(string Value)
		{
			this.Value = Value ?? string.Empty;
		}

		public int Length
		{
			get { return Value.EnumerateRunes().Count(); }
		}

		public string Substring(int Start, int End)
		{
			Start = System.Math.Clamp(Start, 0, Value.Length);
			End = System.Math.Clamp(End, 0, Value.Length);
			if (Start > End)
			{
				int Swap = Start;
				Start = End;
				End = Swap;
			}
			return Value.Substring(Start, End - Start);
		}
	}
}
