/// <summary>
/// A player's prefix: the record version followed by the gun index, so character 1 is the gun.
/// Each character reads as a one-letter string.
/// </summary>
public class Prefix
{
	string Value;

	public Prefix(string Value)
	{
		this.Value = Value ?? string.Empty;
	}

	public string this[int Index]
	{
		get { return Value[Index].ToString(); }
	}

	public static implicit operator string(Prefix Prefix)
	{
		return Prefix == null ? null : Prefix.Value;
	}

	public override string ToString()
	{
		return Value;
	}
}
