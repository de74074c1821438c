/// <summary>
/// A player in the current match, read from the record the matchmaker delivers.
/// </summary>
public class OnlinePlayer
{
	public string GCID;
	public string Key;
	public string Name;
	public Prefix Prefix;
	public int Seed;
	public int Character;
	public int Gun;
	public string Flag;
	public bool ProPack;
	public string PlanetName;
	public string PlanetString;
}
