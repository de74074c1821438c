/// <summary>
/// A crew as the server describes it. A placeholder entry keeps every field at its default, so a
/// null Name marks an empty board row.
/// </summary>
public class Crew
{
	public int ID;
	public string Name;
	public int IndexYou;
	public int IndexAdmin;
	public bool IsAdmin;
	public int Career;
	public int Weekly;
	public CrewMember[] Members;
	public string AdminName;
	public string InviteCode;
	public int Icon;
	public string Tag;
	public string Motto;
	public bool IsPrivate;
	public string FoundingDate;
}
