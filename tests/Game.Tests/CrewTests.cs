/*
 * Tests crews end to end through the menus, with several devices played in turn by Use. Where a
 * test needs data the screens don't show, it reads or writes the server's state directly. Most
 * presses that reach the server are followed by half a second of game time for the reply.
 * OtherCrew seeds rival crews straight on the server so the boards have more than one entry.
 */
using System.Linq;
using SocialService;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CrewTests : GameTest
{
	/// <summary>
	/// Creates a crew on the current device from the main menu and returns its invite code.
	/// </summary>
	string CreateCrew(string name, bool secret = false)
	{
		Press("MainCrew");
		Wait(0.5f);
		// A popup may be up on entering, as when no crew exists yet; it is dismissed so the create
		// tab can be reached.
		if (Popup() != null)
			Press("PopupOK");
		Press("CrewOutTab1");
		Type("CrewCreateName", name);
		Type("CrewCreateTag", "abcd");
		Press("CrewCreateIcon");
		Press("CrewChooseIcon2");
		Type("CrewCreateMotto", "We fly far");
		if (secret)
			Press("CrewCreatePrivacy");
		Press("CrewCreateButton");
		Wait(0.5f);
		return Text("CrewMineInviteCodeValue");
	}

	[Fact]
	public void ACrewIsCreatedWithAValidNameTagIconMottoAndPrivacy()
	{
		Launch();
		Press("MainCrew");
		Wait(0.5f);
		Assert.Equal("No available teams. Create your own!", Popup());
		Press("PopupOK");
		Press("CrewOutTab1");
		// A name with a symbol is refused and keeps the tag field locked.
		Type("CrewCreateName", "St!");
		Assert.True(Shown("CrewCreateNameError"));
		Assert.False(Find("CrewCreateTag").GetComponent<InputField>().interactable);
		// The double space is collapsed, as the crew name checked below shows.
		Type("CrewCreateName", "Star  Fleet");
		Type("CrewCreateTag", "ab");
		Assert.False(Find("CrewCreateButton").GetComponent<Button>().interactable);
		// Two letters are too few to create a crew; four are cut to three and upper-cased.
		Type("CrewCreateTag", "abcd");
		Assert.Equal("ABC", Text("CrewCreateIconTag"));
		Press("CrewCreateIcon");
		Press("CrewChooseIcon2");
		Assert.False(Shown("CrewChooseIconMenu"));
		Type("CrewCreateMotto", "We fly far");
		Press("CrewCreatePrivacy");
		Press("CrewCreateButton");
		Wait(0.5f);
		Assert.True(Shown("CrewMineMenu"));
		Assert.Equal("Star Fleet", Text("CrewMineName"));
		Assert.Equal("ABC", Text("CrewMineTag"));
		Assert.Equal("1. [Cpt] Zorg", Text("Name", "CrewMineMembersRow0"));
		Assert.Equal("[Cpt] Zorg - \"We fly far\"", Text("CrewMineMessage"));
		Assert.Matches("^[A-Z0-9]{8}$", Text("CrewMineInviteCodeValue"));
		Assert.Equal(2, PlayerPrefs.GetInt("CrewIcon"));
		// The motto menu's toggle stays off until that menu opens, when it takes on the crew's
		// privacy.
		Assert.True(Find("CrewMottoPrivacy").GetComponent<Toggle>().isOn == false);
		Press("CrewMineMotto");
		Assert.True(Find("CrewMottoPrivacy").GetComponent<Toggle>().isOn);
	}

	[Fact]
	public void AnotherDeviceListsFindsByCodeAndJoinsACrew()
	{
		Launch();
		string code = CreateCrew("Star Fleet");
		Use("device-b", "Blip");
		Press("MainCrew");
		Wait(0.5f);
		Assert.True(Shown("CrewJoinMenu"));
		Assert.Equal("Star Fleet", Text("Name", "CrewJoinRow0"));
		Assert.Equal("1/20", Text("Members", "CrewJoinRow0"));
		Assert.False(Shown("CrewJoinRow1"));
		// A code with a dash cannot be searched, while the lowercase code is accepted.
		Type("CrewSearchInput", "XX-1");
		Assert.False(Find("CrewJoinSearchButton").GetComponent<Button>().interactable);
		Type("CrewSearchInput", code.ToLower());
		Press("CrewJoinSearchButton");
		Wait(0.5f);
		Assert.Equal("(ABC) Captain Zorg - \"We fly far\"", Text("Top", "CrewJoinRow0"));
		Press("CrewJoinRow0");
		Wait(0.5f);
		Assert.True(Shown("CrewMineMenu"));
		Assert.Equal("2/20", Text("CrewMineMembersValue"));
		Assert.Equal(new[] { "1. [Cpt] Zorg", "2. Blip" }, new[] { Text("Name", "CrewMineMembersRow0"), Text("Name", "CrewMineMembersRow1") });
		Assert.False(Shown("CrewMineKick"));
	}

	[Fact]
	public void InACrewTheCaptainKicksSetsTheMottoAndPrivacyInvitesAndLeaves()
	{
		Launch();
		string code = CreateCrew("Star Fleet");
		Use("device-b", "Blip");
		Press("MainCrew");
		Wait(0.5f);
		Press("CrewJoinRow0");
		Use("device-a", "Zorg");
		Press("MainCrew");
		Wait(0.5f);
		Assert.Equal("2/20", Text("CrewMineMembersValue"));
		Press("CrewMineKick");
		// Kick rows are named KickButton0 to KickButton19; the shown one labelled Blip is picked,
		// rather than relying on its index.
		string blip = Enumerable.Range(0, 20).Select(i => "KickButton" + i).First(b => Shown(b) && Text("Label", b) == "Blip");
		Press(blip);
		Wait(0.5f);
		Assert.Equal("1/20", Text("CrewMineMembersValue"));
		Assert.False(Shown("CrewKickMenu"));

		Press("CrewMineMotto");
		Type("CrewMottoSubmitBox", "Onward");
		Press("CrewMottoPrivacy");
		Press("CrewMottoSubmit");
		Wait(0.5f);
		Assert.Equal("[Cpt] Zorg - \"Onward\"", Text("CrewMineMessage"));
		// After privacy is switched on here, the server's unfilled list is empty.
		Assert.Equal("", Server.State.Handle("CrewUnfilled.php", null));
		// A motto the server never got stays unchanged.
		string server = System.Environment.GetEnvironmentVariable("GAME_SERVER");
		// Pointing GAME_SERVER at a free port with nothing listening makes the next request fail.
		System.Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + FreePort());
		Press("CrewMineMotto");
		Type("CrewMottoSubmitBox", "Backward");
		Press("CrewMottoSubmit");
		Wait(0.5f);
		Assert.Equal("Error. Please try again later.", Popup());
		Assert.Equal("[Cpt] Zorg - \"Onward\"", Text("CrewMineMessage"));
		System.Environment.SetEnvironmentVariable("GAME_SERVER", server);
		Dismiss();
		Press("CrewBack");
		Wait(5);
		Press("MainCrew");
		Wait(0.5f);

		// Each invite button opens one URL. The first three carry the code URL-encoded after
		// "invite code", and the email one uses mailto.
		foreach (string invite in new[] { "CrewMineInviteEmail", "CrewMineInviteText", "CrewMineInviteTweet", "CrewMineInviteShare" })
			Press(invite);
		Assert.Equal(4, Headless.OpenedURLs.Count);
		Assert.All(Headless.OpenedURLs.Take(3), url => Assert.Contains("invite%20code%20" + code, url));
		Assert.StartsWith("mailto:", Headless.OpenedURLs[0]);

		Press("CrewMineLeave");
		Wait(0.5f);
		Assert.Equal("Are you sure you want to leave your team?", Popup());
		// No keeps the crew. Yes leaves it, clears CrewID and brings back the no-teams popup.
		Press("PopupNo");
		Assert.True(Shown("CrewMineMenu"));
		Press("CrewMineLeave");
		Wait(0.5f);
		Press("PopupYes");
		Wait(0.5f);
		Assert.Equal("No available teams. Create your own!", Popup());
		Assert.Equal(0, PlayerPrefs.GetInt("CrewID"));
	}

	[Fact]
	public void CrewChatReadsSendsRefusesEmptyTextAndRefreshes()
	{
		Launch();
		CreateCrew("Star Fleet");
		Press("CrewInTab1");
		Wait(0.5f);
		Assert.True(Shown("CrewChatMenu"));
		// Send with an empty input is checked through the server's reply for this device, which
		// must still begin with 1:0::.
		Press("CrewChatSend");
		Assert.StartsWith("1:0::", Server.State.Handle("GetMessages.php", new System.Collections.Generic.Dictionary<string, string> { ["DeviceID"] = Device }));
		Type("CrewChatInput", "hello, crew");
		Press("CrewChatSend");
		Wait(0.5f);
		Assert.Equal("<color=#c6c6c6><b>Zorg</b></color> <color=#e7e7e7>hello, crew</color>", Text("CrewChatMessageObject(Clone)"));
		// A sent message shows the sender's name in bold, and the input is cleared.
		Assert.Equal("", Find("CrewChatInput").GetComponent<InputField>().text);

		Use("device-b", "Blip");
		Press("MainCrew");
		Wait(0.5f);
		// The second device finds the crew by its invite code, which is the sixth ;-separated
		// field of device-a's CrewCheck.php reply.
		Type("CrewSearchInput", Server.State.Handle("CrewCheck.php", new System.Collections.Generic.Dictionary<string, string> { ["DeviceID"] = "device-a" }).Split(';')[5]);
		Press("CrewJoinSearchButton");
		Wait(0.5f);
		Press("CrewJoinRow0");
		Wait(0.5f);
		Press("CrewInTab1");
		Wait(0.5f);
		Assert.Contains("hello, crew", Text("CrewChatMessageObject(Clone)"));
		// A message posted straight to the server for device-a must show up on device-b within 21
		// seconds, with no press. Only active message objects are counted.
		Server.State.Handle("SendMessage.php", new System.Collections.Generic.Dictionary<string, string> { ["DeviceID"] = "device-a", ["PlayerName"] = "Zorg", ["Message"] = "welcome%20Blip" });
		Wait(21);
		Assert.Equal(2, Headless.Roots.SelectMany(r => r.GetComponentsInChildren<Text>(false)).Count(t => t.name == "CrewChatMessageObject(Clone)"));
	}

	void OtherCrew(string device, string name, int weekly)
	{
		System.Collections.Generic.Dictionary<string, string> fields = new System.Collections.Generic.Dictionary<string, string>
		{
			["DeviceID"] = device, ["PlayerName"] = "Cap" + device, ["CrewName"] = name, ["CrewTag"] = "OTH", ["CrewIcon"] = "1", ["CrewPrivacy"] = "0",
		};
		Server.State.Handle("CrewCreate.php", fields);
		// Progress and Progress2 are given the same figure, which the weekly board then shows: 50
		// LY for Moon Base.
		Server.State.Handle("CrewAdvance.php", new System.Collections.Generic.Dictionary<string, string> { ["DeviceID"] = device, ["Progress"] = weekly.ToString(), ["Progress2"] = weekly.ToString() });
	}

	[Fact]
	public void ConquestAndWorldBoardsRankTheCrewsAndAreReusedForAMinute()
	{
		Launch();
		OtherCrew("device-x", "Moon Base", 50);
		CreateCrew("Star Fleet");
		Press("CrewInTab2");
		Wait(0.5f);
		Assert.True(Shown("CrewBoardsWeeklyBanner"));
		Assert.Equal(new[] { "Moon Base", "Star Fleet" }, new[] { Text("Name", "CrewBoardsRow0"), Text("Name", "CrewBoardsRow1") });
		Assert.Equal("50 LY", Text("Value", "CrewBoardsRow0"));
		Assert.False(Shown("CrewBoardsRow2"));
		// Rows from 10 on form a second list numbered from 1, in which Star Fleet is second.
		Assert.Equal(new[] { "1", "2" }, new[] { Text("Number", "CrewBoardsRow10"), Text("Number", "CrewBoardsRow11") });
		Assert.Equal("Star Fleet", Text("Name", "CrewBoardsRow11"));
		Assert.False(Shown("CrewBoardsRow12"));
		Press("CrewInTab3");
		Wait(0.5f);
		Assert.True(Shown("CrewBoardsCareerBanner"));
		Assert.Equal("100 LY", Text("Value", "CrewBoardsRow0"));

		OtherCrew("device-y", "Sun Guard", 80);
		Press("CrewInTab2");
		// A third crew added on the server is not seen at once. The board is reused until a minute
		// has passed and the tab is opened again.
		Assert.Equal("Moon Base", Text("Name", "CrewBoardsRow0"));
		Wait(60);
		Press("CrewInTab0");
		Press("CrewInTab2");
		Wait(0.5f);
		Assert.Equal("Sun Guard", Text("Name", "CrewBoardsRow0"));
		// Sun Guard's 80 puts it first and pushes Star Fleet to third in the second list.
		Assert.Equal("3", Text("Number", "CrewBoardsRow11"));
	}

	[Fact]
	public void AMatchReportsCrewProgressAndTheCrewTimersTick()
	{
		Launch();
		CreateCrew("Star Fleet");
		Press("CrewInTab2");
		Wait(0.5f);
		string ends = Text("CrewBoardsConquestEnds");
		Wait(1);
		// The conquest countdown text changes within one second of game time.
		Assert.NotEqual(ends, Text("CrewBoardsConquestEnds"));
		Press("CrewBack");
		Fly();
		Until(() => Shown("GameOverMenu"), 130);
		int weekly = int.Parse(Text("GameOverWeekly"));
		Wait(0.5f);
		// Field 4 of CrewCheck.php, split on at most three commas, keeps everything after the
		// second comma, which must be the match's weekly figure twice.
		Assert.Equal(weekly + "," + weekly, Server.State.Handle("CrewCheck.php", new System.Collections.Generic.Dictionary<string, string> { ["DeviceID"] = Device }).Split(';')[4].Split(',', 3)[2]);
		Assert.Equal(weekly.ToString(), Text("ScoreWeekly"));
	}
}
