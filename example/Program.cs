// The start program: the host's part. Builds the blank scene, runs the engine's frames and reads commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SocialService;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the game without a screen: a line-based console loop turns each command into engine
/// input, then prints what changed between two snapshots of the visible menus and texts.
/// </summary>
public static class Program
{
	/// <summary>
	/// Touch coordinates and wait times are parsed with a decimal point whatever the machine's
	/// locale, so "0.5" reads the same everywhere.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	/// <summary>
	/// How much of each growing list or counter Report has already printed; Report prints only what
	/// lies beyond these and then moves them up.
	/// </summary>
	static int UrlsShown, SentShown, ErrorsShown, VibrationsShown, LeaderboardsShown, AchievementsShown;
	/// <summary>
	/// The Game component on the built "Camera" object; Show reads its two music sources.
	/// </summary>
	static Game Host;

	/// <summary>
	/// Returns 0 once input ends or a quit line arrives, after the engine has been told to quit.
	/// </summary>
	public static int Main()
	{
		Headless.Reset();
		Host = Scene.Build().GetComponent<Game>();
		// Lets a simulated second pass before the first screen is printed, so start-up work is
		// already visible on it.
		Headless.Run(1f);
		Console.WriteLine(Show());
		// Baseline for the change listing; each command's result is diffed against it.
		Dictionary<string, string> before = Snapshot();
		Report();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// The count of two keeps everything after the command word as one piece, so the text
			// of a type command keeps its inner spaces.
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			string rest = words.Length > 1 ? words[1].Trim() : "";
			// Quit is handled here rather than in Run, so it ends the loop without another Report.
			if (words[0] == "quit")
				break;
			string result = Run(words[0], rest);
			Console.WriteLine(result);
			// Show runs no frames and already prints the whole screen, so it gets no change
			// listing and leaves the baseline as it was.
			if (words[0] != "show")
			{
				Dictionary<string, string> after = Snapshot();
				// Menus that were open before and are gone now; vanished texts are not listed,
				// only menus.
				foreach (string key in before.Keys.Except(after.Keys).Where(k => !k.Contains('/')))
					Console.WriteLine("  - " + key);
				// Menu keys always hold an empty value, so a menu is listed with "+" only when it
				// newly appears, while a text key is listed with its value whenever it is new or
				// changed.
				foreach (KeyValuePair<string, string> item in after.Where(i => !before.TryGetValue(i.Key, out string old) || old != i.Value))
					Console.WriteLine(item.Key.Contains('/') ? "  " + item.Key + ": " + item.Value : "  + " + item.Key);
				before = after;
			}
			// Runs after every command, failed and unknown ones included, so errors and opened
			// URLs raised during a wait still print.
			Report();
		}
		Headless.Quit();
		return 0;
	}

	/// <summary>
	/// One command; input commands then run two frames so the scripts take the input in.
	/// </summary>
	static string Run(string command, string rest)
	{
		string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (command)
		{
			case "press":
				return Settle(Headless.Press(rest) ? "pressed " + rest : "cannot press " + rest + " (no such button, hidden or disabled)");
			case "type":
				if (args.Length == 0)
					return "usage: type FIELD TEXT";
				// Everything after the field name and one space: with rest "CrewCreateName Space
				// Apes" the text is "Space Apes"; with only a field name it is the empty string.
				string text = rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : "";
				return Settle(Headless.Type(args[0], text) ? "typed into " + args[0] : "cannot type into " + args[0] + " (no such field, hidden or disabled)");
			case "touch":
				// Needs exactly three words; the phase matches TouchPhase names ignoring case, so
				// "touch 100 200 Began" works.
				if (args.Length != 3 || !float.TryParse(args[0], NumberStyles.Float, Inv, out float x) || !float.TryParse(args[1], NumberStyles.Float, Inv, out float y)
					|| !Enum.TryParse(args[2], true, out TouchPhase phase))
					return "usage: touch X Y began|moved|stationary|ended|canceled";
				Input.SetTouches(new Touch { position = new Vector2(x, y), phase = phase });
				return Settle("touched " + rest);
			case "key":
				Input.SetKeyDown(rest);
				return Settle("key " + rest);
			case "peer":
				GameCenterPlugin.Receive(rest);
				return Settle("peer message " + rest);
			case "disconnect":
				// The first seated player whose name equals the rest of the line exactly, case
				// included.
				OnlinePlayer player = Menus.OnlinePlayers.Find(p => p.Name == rest);
				if (player == null)
					return "no seat's player is named " + rest;
				GameCenterPlugin.Disconnect(player.GCID);
				return Settle("disconnected " + rest);
			case "wait":
				// Negative or unreadable times are refused; wait advances the engine itself, so it
				// does not go through Settle.
				if (!float.TryParse(rest, NumberStyles.Float, Inv, out float seconds) || seconds < 0)
					return "usage: wait SECONDS";
				Headless.Run(seconds);
				return "waited " + rest + " s";
			case "show":
				return Show();
			default:
				return "unknown command: " + command + " (press, type, touch, key, peer, disconnect, wait, show, quit)";
		}
	}

	/// <summary>
	/// Runs its frames whether or not the input was accepted, then hands back the message
	/// unchanged.
	/// </summary>
	static string Settle(string result)
	{
		Headless.RunFrames(2);
		return result;
	}

	/// <summary>
	/// The screen: each active menu with its texts, its off marks and the buttons that can be pressed,
	/// then the music playing, the URLs opened, the messages sent to the other players (but the look
	/// updates), the vibrations and the sign-in service's scores and achievements.
	/// </summary>
	public static string Show()
	{
		List<string> lines = new List<string>();
		Dictionary<string, string> shown = Snapshot();
		// Off marks are active objects with a "Cancel" ending that carry no Button, grouped under
		// the menu holding them or, outside any menu, under their root's name.
		ILookup<string, string> allMarks = Headless.Roots.Where(r => r.activeSelf).SelectMany(r => r.GetComponentsInChildren<Transform>(false))
			.Where(t => t.name.EndsWith("Cancel") && !t.GetComponent<Button>()).ToLookup(t => PlaceOf(t), t => t.name);
		ILookup<string, string> allButtons = Buttons().ToLookup(b => PlaceOf(b.transform), b => b.gameObject.name);
		foreach (string menu in shown.Keys.Where(k => !k.Contains('/')))
		{
			lines.Add("[" + menu + "]");
			// The "/" after the menu name keeps one menu from collecting the texts of another
			// whose name merely starts the same.
			lines.AddRange(shown.Where(i => i.Key.StartsWith(menu + "/")).Select(i => "  " + i.Key.Substring(menu.Length + 1) + ": " + i.Value));
			string[] marks = allMarks[menu].ToArray();
			if (marks.Length > 0)
				lines.Add("  marks: " + string.Join(", ", marks));
			// Several buttons under one menu may share a name, so each name is listed once.
			string[] buttons = allButtons[menu].Distinct().ToArray();
			if (buttons.Length > 0)
				lines.Add("  buttons: " + string.Join(", ", buttons));
		}
		lines.Add("music: " + (Host.MenuMusic.isPlaying ? "menu" : Host.BattleMusic.isPlaying ? "battle" : "none"));
		lines.Add("URLs opened: " + string.Join(" ", Headless.OpenedURLs));
		// Uses the same prefix filter as Report, so both listings agree.
		lines.Add("sent to peers: " + string.Join(" ", GameCenterPlugin.Sent.Where(m => !m.StartsWith("5:"))));
		lines.Add("vibrations: " + Headless.Vibrations);
		lines.Add("scores: " + string.Join(", ", GameCenterPlugin.Scores.Select(s => s.Key + "=" + s.Value)));
		lines.Add("achievements: " + string.Join(", ", GameCenterPlugin.Achievements.Keys));
		return string.Join(Environment.NewLine, lines);
	}

	/// <summary>
	/// Active menus (keys without '/') and the texts shown under them ("Menu/Object").
	/// </summary>
	static Dictionary<string, string> Snapshot()
	{
		Dictionary<string, string> shown = new Dictionary<string, string>();
		// Only texts that are active, non-empty and not fully transparent count, so a name faded
		// to alpha 0, as SeatMonkey leaves it, is not shown.
		foreach (GameObject root in Headless.Roots.Where(r => r.activeSelf))
			foreach (Text text in root.GetComponentsInChildren<Text>(false).Where(t => t.text != "" && t.color.a > 0))
			{
				string menu = PlaceOf(text.transform);
				shown[menu] = "";
				string label = menu + "/" + Label(text.transform, menu), key = label;
				// Equal labels under one menu are numbered: a second "Menu/Name" becomes
				// "Menu/Name #2", a third "Menu/Name #3".
				for (int repeat = 2; shown.ContainsKey(key); repeat++)
					key = label + " #" + repeat;
				// Line breaks become " | " so every entry prints on one line.
				shown[key] = text.text.Replace("\n", " | ");
			}
		foreach (GameObject root in Headless.Roots.Where(r => r.activeSelf))
			foreach (Transform item in root.GetComponentsInChildren<Transform>(false).Where(t => IsMenu(t)))
				shown[item.name] = "";
		// A menu with a pressable button but no visible text still gets a key, so Show lists its
		// buttons.
		foreach (Button button in Buttons())
			shown[PlaceOf(button.transform)] = "";
		return shown;
	}

	/// <summary>
	/// The Button check keeps a button whose name ends in "Menu", such as the scene's
	/// "ColorPickerMenu", from counting as a menu.
	/// </summary>
	static bool IsMenu(Transform item) => item.name.EndsWith("Menu") && !item.GetComponent<Button>();

	/// <summary>
	/// Starts at the parent, so a menu's own place is the menu above it; returns null when no
	/// ancestor is a menu.
	/// </summary>
	static string MenuOf(Transform item)
	{
		for (Transform at = item.parent; at != null; at = at.parent)
			if (IsMenu(at))
				return at.name;
		return null;
	}

	// The menu an object is shown under, or its root when no menu holds it.
	static string PlaceOf(Transform item) => MenuOf(item) ?? item.root.name;

	/// <summary>
	/// Dotted path from just below the menu down to the item: a "Label" under "KickButton" in
	/// CrewKickMenu becomes "KickButton.Label"; outside any menu the walk stops at the root, which
	/// is left out.
	/// </summary>
	static string Label(Transform item, string menu)
	{
		string name = item.name;
		for (Transform at = item.parent; at != null && at.name != menu && !IsMenu(at); at = at.parent)
			name = at.name + "." + name;
		return name;
	}

	static IEnumerable<Button> Buttons() => Headless.Roots.Where(r => r.activeSelf).SelectMany(r => r.GetComponentsInChildren<Button>(false)).Where(b => b.interactable);

	static void Report()
	{
		foreach (string url in Headless.OpenedURLs.Skip(UrlsShown))
			Console.WriteLine("  opened URL: " + url);
		foreach (string message in GameCenterPlugin.Sent.Skip(SentShown).Where(m => !m.StartsWith("5:")))
			Console.WriteLine("  sent to peers: " + message);
		if (Headless.Vibrations > VibrationsShown)
			Console.WriteLine("  vibrated");
		if (GameCenterPlugin.LeaderboardsShown > LeaderboardsShown)
			Console.WriteLine("  the sign-in service shows the leaderboards");
		if (GameCenterPlugin.AchievementsShown > AchievementsShown)
			Console.WriteLine("  the sign-in service shows the achievements");
		foreach (Exception error in Headless.Errors.Skip(ErrorsShown))
			Console.WriteLine("  error: " + error.GetType().Name + ": " + error.Message);
		// Counts are taken after printing, so the next Report starts where this one stopped.
		UrlsShown = Headless.OpenedURLs.Count;
		SentShown = GameCenterPlugin.Sent.Count;
		ErrorsShown = Headless.Errors.Count;
		VibrationsShown = Headless.Vibrations;
		LeaderboardsShown = GameCenterPlugin.LeaderboardsShown;
		AchievementsShown = GameCenterPlugin.AchievementsShown;
	}
}
