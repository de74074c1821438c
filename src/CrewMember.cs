/// <summary>
/// One member of a crew.
/// </summary>
public class CrewMember
{
	public int ID;
	public string Name;
	public int Weekly;
	public int Career;
}
