/*
 * Holds one fixed English table that both lookups read; the formatting overload resolves the key
 * first and then fills its placeholders, so it works on the stored text or, failing that, on the
 * key itself.
 */
using System.Collections.Generic;

/// <summary>
/// The game's texts by key, in English. A missing key reads as the key itself; {0} takes the first
/// argument.
/// </summary>
public static class Loc
{
	/// <summary>
	/// Keys match exactly and by case, so "tutorial1" is not found. Of these texts only Tutorial11
	/// and Tutorial13 take an argument.
	/// </summary>
	static Dictionary<string, string> English = new Dictionary<string, string>
	{
		{ "Captain", "Captain" },
		{ "Conquest", "Conquest" },
		{ "Cpt", "Cpt" },
		{ "Error", "Error" },
		{ "FullCrew", "This crew is full" },
		{ "GoThen", "Go" },
		{ "JoinedSuccessfully", "You joined the crew" },
		{ "Leave", "Leave" },
		{ "Me", "Me" },
		{ "NameBadge", "Your name" },
		{ "NameBadge2", "Your planet's name" },
		{ "NamesInvalid", "That name or tag is not allowed" },
		{ "NoCode", "No crew has that invite code" },
		{ "OpponentDisconnected", "disconnected" },
		{ "Planet", "Planet" },
		{ "Player", "Player" },
		{ "Regular", "Regular" },
		{ "Sale", "Sale" },
		{ "Shiny", "Shiny" },
		{ "Top_Teams", "Top Crews" },
		{ "TryLater", "Please try again later" },
		{ "World", "World" },
		{ "ly", "ly" },
		{ "Tutorial1", "Welcome aboard, recruit. You have been hired to crew our trade ships." },
		{ "Tutorial2", "On every mission three crew members fly a ship to a faraway planet and bring back an artifact." },
		{ "Tutorial3", "The trips are long and the ships are small. Not everyone takes it well." },
		{ "Tutorial4", "Every ship has a self destruct button in the middle of the bridge. Try not to touch it." },
		{ "Tutorial5", "Let's see how you handle deep space. Hold still..." },
		{ "Tutorial6", "That was a touch of space madness. It happens to everyone. Did you feel it too?" },
		{ "Tutorial8", "Your job is simple: reach the destination and collect the diamonds on the way." },
		{ "Tutorial9", "First, the paperwork. What should we call you?" },
		{ "Tutorial11", "Welcome to the crew, {0}. Which planet are you from?" },
		{ "Tutorial13", "{0}? Never heard of it. Show me what it looks like." },
		{ "Tutorial14", "Lovely planet. You are all set." },
		{ "Tutorial16", "Your first mission! Let me brief you." },
		{ "Tutorial17", "You will fly with two other crew members. Stay in your seat and watch the chat." },
		{ "Tutorial18", "Hold the button to self destruct... but you did not hear that from me. Good luck!" },
		{ "Tutorial21", "Every crew member wears a badge." },
		{ "Tutorial22", "Draw your own badge: touch the canvas to paint and pick colours below." },
	};

	public static string L(string Key)
	{
		string Text;
		// TryGetValue returns the key on a miss instead of throwing.
		return English.TryGetValue(Key, out Text) ? Text : Key;
	}

	public static string L(string Key, object[] Args)
	{
		// Example: L("Tutorial11", new object[] { "Pilot" }) gives "Welcome to the crew, Pilot.
		// Which planet are you from?". string.Format throws FormatException if the text names a
		// placeholder past the end of Args or holds a stray brace.
		return string.Format(L(Key), Args);
	}
}
