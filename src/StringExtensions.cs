/// <summary>
/// String helpers used by the name checks.
/// </summary>
public static class StringExtensions
{
	public static bool EndsWithIgnoreCase(this string Text, string Value)
	{
		return Text.EndsWith(Value, System.StringComparison.OrdinalIgnoreCase);
	}
}
