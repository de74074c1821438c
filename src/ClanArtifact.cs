/// <summary>
/// The artifacts one crew member holds: an index for a regular one, index + 100 for a shiny one.
/// </summary>
public class ClanArtifact
{
	public string Name;
	public int[] Artifacts;
}
