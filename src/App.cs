/// <summary>
/// Names the game uses for its server paths, links and invitations.
/// </summary>
public static class App
{
	public static string SystemName = "game";
	public static string Name = "the game";
	public static string EvbebexURL = "game";
	public static bool cameraIntroPlayed;
	public static Menus menu;
}
