/*
 * Checks first launch, the tutorial and sign-in through the UI. Launch(returning: false) starts
 * without an earlier player, and Relaunch restarts with the PlayerPrefs written so far, so values
 * set between launches show up on the main menu. The sign-in test also reads the test server's
 * recorded state and empties the prefs file to start a new device from scratch.
 */
using System.Collections.Generic;
using SocialService;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void FirstLaunchMakesThePlayerAndLaterLaunchesShowItOnTheMainMenu()
	{
		Launch(returning: false);
		string planet = PlayerPrefs.GetString("YourPlanet");
		Assert.Matches("^Planet\\d+$", PlayerPrefs.GetString("YourPlanetName"));
		Assert.Matches("^\\d+,,", planet);
		Assert.False(Shown("MainMenu"));

		PlayerPrefs.SetInt("Currency", 35);
		PlayerPrefs.SetInt("WeeklyRewards", 12);
		PlayerPrefs.SetInt("CareerRewards", 40);
		PlayerPrefs.SetInt("SMExperience", 350);
		PlayerPrefs.SetInt("Artifact1", 1);
		Relaunch();
		Assert.Equal(planet, PlayerPrefs.GetString("YourPlanet"));
		Assert.True(Shown("MainMenu"));
		Assert.Equal("35", Text("ScoreDiamonds"));
		Assert.Equal("12", Text("ScoreWeekly"));
		Assert.Equal("40", Text("ScoreCareer"));
		// 350 experience is past the 300 total for level 2.
		Assert.Equal("2", Text("ScoreRankValue"));
		// One owned artifact out of six.
		Assert.Equal("1/6", Text("ScoreArtifacts"));
		Assert.True(Find("MenuMusic").GetComponent<AudioSource>().isPlaying);

		PlayerPrefs.SetInt("MuteMusic", 1);
		Relaunch();
		Assert.False(Find("MenuMusic").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void TheTutorialNamesThePlayerAndThePlanetThenShowsTheMainMenu()
	{
		Launch(returning: false);
		List<string> popups = new List<string>();
		// Popups are dismissed until the name field appears. The seventh is answered Yes, and the
		// fifth is followed by a ten-second wait; the assertions expect ten popups in all.
		while (Find("TextInputMenu").activeSelf == false)
		{
			popups.Add(Popup());
			Dismiss(popups.Count == 7 ? "PopupYes" : "PopupOK");
			if (popups.Count == 5)
				Wait(10);
		}
		Assert.Equal(new[] { Loc.L("Tutorial1"), Loc.L("Tutorial2") }, popups.GetRange(0, 2));
		Assert.Equal(Loc.L("Tutorial9"), popups[popups.Count - 1]);
		Assert.Equal(10, popups.Count);
		Assert.True(PlayerPrefs.GetInt("ExperiencedMadness") == 1);

		// Two characters are refused: Press returns false and nothing moves on.
		Type("TextInputField", "ab");
		Assert.False(Headless.Press("TextInputOK"));
		// Player names keep only letters and digits, while the planet name below keeps its space.
		Type("TextInputField", "Zorg the 3rd!");
		Assert.Equal("Zorgthe3rd", Find("TextInputField").GetComponent<UnityEngine.UI.InputField>().text);
		Press("TextInputOK");
		Assert.Equal("Zorgthe3rd", Menus.PlayerName);
		Assert.Equal(Loc.L("Tutorial11", new object[] { "Zorgthe3rd" }), Popup());
		Dismiss();
		Type("TextInputField", "New Zorgon");
		Press("TextInputOK");
		Dismiss();
		Assert.True(Shown("ChoosePlanetMenu"));
		string first = Game.PlanetToString(Game.ChoosePlanetPlanet);
		Press("ChoosePlanetGenerate");
		Assert.NotEqual(first, Game.PlanetToString(Game.ChoosePlanetPlanet));
		Press("ChoosePlanetSubmit");
		Assert.Equal(Game.PlanetToString(Game.ChoosePlanetPlanet), PlayerPrefs.GetString("YourPlanet"));
		Assert.Equal("New Zorgon", PlayerPrefs.GetString("YourPlanetName"));
		Dismiss();
		Assert.True(Shown("MainMenu"));
	}

	[Fact]
	public void SignInChecksTheNameRestoresStatsAndReportsOncePerState()
	{
		Launch(returning: false);
		Assert.Equal("Pilot", Menus.PlayerName);
		PlayerPrefs.SetInt("MissionedBefore", 1);
		Relaunch();
		Fly();
		// Each later signed-in launch raises the report by one, from 101 to 102.
		Assert.Equal("101", Server.State.SignInReport(Device));
		Relaunch();
		Fly();
		Assert.Equal("102", Server.State.SignInReport(Device));

		// Another device is refused the same name, and a fresh install gets its stats back.
		Server.State.Handle("CrewAdvance.php", new Dictionary<string, string> { ["DeviceID"] = "device-b", ["Progress"] = "75", ["MissionProgress"] = "100" });
		Headless.Quit();
		// Emptying the prefs file and switching device makes the next launch a new install.
		System.IO.File.WriteAllText(Prefs, "");
		Device = "device-b";
		Launch(returning: false);
		// The taken name is refused, so the player gets the planet name, and the server-held
		// progress comes back as 75 diamonds and 100 experience.
		Assert.Equal(PlayerPrefs.GetString("YourPlanetName"), Menus.PlayerName);
		Assert.Equal(75, Game.Currency());
		Assert.Equal(100, Menu.Experience());
	}
}
