/*
 * Checks game rules by calling game methods directly or by pressing and typing into named UI
 * objects, then asserting on shown text, saved PlayerPrefs values and plugin counters. Each test
 * calls Launch first, and a setup delegate can seed PlayerPrefs before the game reads them.
 * Loaders that fetch from the network are fed by Answer. Each test waits inside the using block,
 * so the listener is still up while the coroutine fetches. EndMatch plays one match to its end and
 * returns to the menu, and the ban and collection tests build on it.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using SocialService;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class RuleTests : GameTest
{
	/// <summary>
	/// Points the game at a server that answers every request with this text.
	/// </summary>
	static HttpListener Answer(string reply)
	{
		// The same port goes into both the listener prefix and GAME_SERVER, so the game's requests
		// reach this listener.
		int port = FreePort();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		// The loop runs on a worker task so Answer returns at once; every request, whatever its
		// path or query, gets the same reply text.
		System.Threading.Tasks.Task.Run(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				// Closing the listener when the using block ends makes GetContext throw, which
				// ends the task instead of leaving it blocked.
				try { context = listener.GetContext(); } catch (Exception) { return; }
				byte[] body = Encoding.UTF8.GetBytes(reply);
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		});
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
		// GAME_SERVER is not reset, so after disposal it still points at the closed port until the
		// next Answer.
		return listener;
	}

	[Fact]
	public void PlayerRecordsGiveNameKeyGunPrefixCharacterAndPlanet()
	{
		Launch();
		// Traced by the assertions below: Name is comma field 2, Seed 3, Key 4, GCID 5, Character
		// 9, Gun 12, the three Flag fields 15 to 17, ProPack 20 and PlanetName 23. Everything from
		// field 26 to the end is kept whole as PlanetString, commas included.
		Menu.GameCenterPlayerConnected("1,0,Player42,-17,aaa,GCID1,,,,21,,,3,,,18,-1,18,,,True,,,PlanetAAA,,,253,,0.1x0.4x0.6,0.4x0.1x1.0,,1,,0,,0,,0.99");
		OnlinePlayer player = Menus.OnlinePlayers.Last();
		Assert.Equal(new object[] { "Player42", -17, "aaa", "GCID1", 21, 3, "3", true, "PlanetAAA" },
			new object[] { player.Name, player.Seed, player.Key, player.GCID, player.Character, player.Gun, player.Prefix[1], player.ProPack, player.PlanetName });
		Assert.Equal("18,-1,18", player.Flag);
		Assert.Equal("253,,0.1x0.4x0.6,0.4x0.1x1.0,,1,,0,,0,,0.99", player.PlanetString);
		Assert.True(player.Prefix != "");
		// This player is both last and at index 0, so it is the only one in the list; an unknown
		// key gives -1.
		Assert.Equal(0, Menus.OnlineKeyToIndex("aaa"));
		Assert.Equal(-1, Menus.OnlineKeyToIndex("zzz"));
	}

	[Fact]
	public void CrewRepliesParseWhenCompleteAndAreRefusedWhenShort()
	{
		Launch();
		// The 13 semicolon fields are URL-decoded, and members are split on ^ into four comma
		// fields each. Rows sort by the third field descending (Bob 7, Ann 5, Cid 1), the weekly
		// total is that field's sum, 13, and the career total is the fourth fields' sum, 10+40+10
		// = 60.
		Assert.True(Game.ParseYourCrew("7;Star%20Fleet;1;0;3,Ann,5,10^9,Bob%2C%20Jr,7,40^4,Cid,1,10;CODE1234;3;2;ABC;Fly%20on;1;2026-12-01;3600"));
		Game.InCrew();
		// There are only three members, so the fourth row shows its rank with no name.
		Assert.Equal(new[] { "1. Bob, Jr", "2. [Cpt] Ann", "3. Cid", "4." }, Enumerable.Range(0, 4).Select(i => Text("Name", "CrewMineMembersRow" + i)));
		Assert.Equal(new[] { "Star Fleet", "[Cpt] Ann - \"Fly on\"", "3/20", "13 LY", "60 LY", "CODE1234" },
			new[] { "CrewMineName", "CrewMineMessage", "CrewMineMembersValue", "CrewMineWeekly", "CrewMineCareer", "CrewMineInviteCodeValue" }.Select(Text));
		Assert.Equal(new[] { 7, 3, 40 }, new[] { "CrewID", "CrewMembers", "CareerRewards" }.Select(key => PlayerPrefs.GetInt(key)));
		// The same reply without its final field (12 fields instead of 13) is refused.
		Assert.False(Game.ParseYourCrew("7;Star;1;0;3,Ann,5,10;CODE1234;3;2;ABC;Fly;1;2026-12-01"));

		// A nine-field entry followed by ~0 parses, an eight-field one does not, and a bare 0~0 is
		// accepted while an empty reply is not.
		Assert.True(Game.ParseUnfilled("Ann;Star%20Fleet;3;2;ABC;Fly;7;1;5,10~0"));
		Assert.False(Game.ParseUnfilled("Ann;Star;3;2;ABC;Fly;7;1"));
		Assert.False(Game.ParseUnfilled(""));
		Assert.True(Game.ParseUnfilled("0~0"));
		// With 1 as the second argument, only the first of the two crews gets an active row.
		Game.ShowBoards(new System.Collections.Generic.List<Crew> { new Crew { Name = "Star Fleet", Tag = "ABC" }, new Crew() }, 1);
		Assert.True(Find("CrewBoardsRow0").activeSelf);
		Assert.False(Find("CrewBoardsRow1").activeSelf);
	}

	[Fact]
	public void CrewNamesTagsAndInviteCodesAreFilteredAndChecked()
	{
		Launch();
		Press("MainCrew");
		Wait(0.5f);
		Press("PopupOK");
		Press("CrewOutTab1");
		// A lone space is stripped, leaving the field empty.
		Type("CrewCreateName", " ");
		Assert.Equal("", Find("CrewCreateName").GetComponent<UnityEngine.UI.InputField>().text);
		// A doubled space is shown as an error, while single spaces and punctuation such as !
		// pass.
		Type("CrewCreateName", "A  b");
		Assert.True(Shown("CrewCreateNameError"));
		Type("CrewCreateName", "Ab c!d");
		Assert.False(Shown("CrewCreateNameError"));
		// Tags keep only letters and digits, in upper case; two characters still show the error,
		// three enable Create.
		Type("CrewCreateTag", "a-b");
		Assert.Equal("AB", Find("CrewCreateTag").GetComponent<UnityEngine.UI.InputField>().text);
		Assert.True(Shown("CrewCreateTagError"));
		Type("CrewCreateTag", "x9z");
		Assert.True(Find("CrewCreateButton").GetComponent<UnityEngine.UI.Button>().interactable);
		Press("CrewOutTab0");
		// Search input is filtered the same way. The nine characters left here disable Join, and
		// the eight left from the next input enable it.
		Type("CrewSearchInput", "AB-CD_12345");
		Assert.Equal("ABCD12345", Find("CrewSearchInput").GetComponent<UnityEngine.UI.InputField>().text);
		Assert.False(Find("CrewJoinSearchButton").GetComponent<UnityEngine.UI.Button>().interactable);
		Type("CrewSearchInput", "AB-CD_1234");
		Assert.True(Find("CrewJoinSearchButton").GetComponent<UnityEngine.UI.Button>().interactable);
	}

	[Fact]
	public void ArtifactsCountOncePerArtifactWithShinyWinningAndShinyIsNeverDowngraded()
	{
		Launch(setup: () =>
		{
			PlayerPrefs.SetInt("Artifact0", 1);
			PlayerPrefs.SetInt("Artifact1", 2);
			PlayerPrefs.SetString("CrewArtifacts", "Ann,0,101,2~Bob,102,3");
		});
		// Own values 1 and 2 mark regular and shiny. Crew entries 101 and 102 land on artifacts 1
		// and 2 as shiny, so artifact 2 counts shiny over Ann's regular 2. Artifacts 0 and 3 are
		// regular, giving 2 regular, 2 shiny and 0 for artifact 4.
		Assert.Equal(new[] { 1, 2, 2, 1, 0 }, Enumerable.Range(0, 5).Select(Game.ClanOwnsArtifact));
		Assert.Equal(2, Game.ArtifactsOwnedRegular());
		Assert.Equal(2, Game.ArtifactsOwnedShiny());
		Assert.Equal(new[] { "★Zorg", "★Ann" }, Game.ArtifactMembersOwned(1));
		// Adding a regular copy leaves an artifact already stored as shiny (2) unchanged.
		Game.AddArtifacts(1, false, true);
		Assert.Equal(2, PlayerPrefs.GetInt("Artifact1"));
		Game.AddArtifacts(0, true, true);
		Assert.Equal(2, PlayerPrefs.GetInt("Artifact0"));
		Assert.Equal(100, GameCenterPlugin.Achievements["shiny"]);
	}

	[Fact]
	public void PlanetStringsRoundTripThroughCreatePlanet()
	{
		// A culture with a decimal comma checks that the colour numbers are written and read with
		// dots; otherwise 0.1 would become 0,1 and split the comma fields.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		Launch();
		Game.CreatePlanet("77,,0.1x0.4x0.6,0.4x0.1x1.0,1.0x0.5x0.3,,1,,0,,0.3,0.6,,0.95", Game.DestinationPlanet);
		Assert.Equal("77,,0.1x0.4x0.6,0.4x0.1x1.0,1.0x0.5x0.3,,1,,0,,0.3,0.6,,0.95", Game.PlanetToString(Game.DestinationPlanet));
		Assert.NotNull(Game.DestinationPlanet.GetComponent<UnityEngine.UI.Image>().sprite);
		// This string has one colour where the first had three. The other two come back as
		// 0.4x0.1x1.0 and 1.0x0.5x0.3, the values the first call set on the same planet object.
		Game.CreatePlanet("5,,0.0x0.0x1.0,,0,,1,,0,,0", Game.DestinationPlanet);
		Assert.Equal(Stellar_Sprites.SS_PlanetType.Terrain, Game.DestinationPlanet.PlanetType);
		Assert.Equal("5,,0.0x0.0x1.0,0.4x0.1x1.0,1.0x0.5x0.3,,0,,1,,0,,0", Game.PlanetToString(Game.DestinationPlanet));
	}

	[Fact]
	public void MedalsWavesAndDatesFollowTheirBoundaries()
	{
		Launch();
		// 10 gives 0 but 11 gives 1, and 100000 gives 4 but 100001 gives 5, so each checked
		// boundary belongs to the lower medal.
		Assert.Equal(new[] { 0, 1, 1, 2, 3, 4, 5 }, new[] { 10f, 11f, 100f, 1000f, 5000f, 100000f, 100001f }.Select(Game.MedalFor));
		Assert.Equal(0, Game.EarnedMedal(50, 90));
		Assert.Equal(3, Game.EarnedMedal(50, 5000));
		Assert.Equal(1f, Game.TriangleWave(Mathf.PI / 2), 4);
		Assert.Equal(0f, Game.TriangleWave(Mathf.PI), 4);
		Assert.Equal(2f, Game.TriangleWave(0), 4);
		// One hour after the epoch still falls on the previous day and seven hours after does not,
		// so the conversion uses a zone behind UTC.
		Assert.Equal("12/31", Game.DateStringFromUnix(3600));
		Assert.Equal("1/1", Game.DateStringFromUnix(7 * 3600));
	}

	[Fact]
	public void RecordsAndLogsSkipBadRowsAndKeepRanks()
	{
		Launch();
		// Rows with a start of 0 (Bad, Dee) or an end below the start (Neg) are skipped but still
		// use up a rank. That gives Ann 1, Cid 4 and Eve 6, with distances 150-100 = 50, 20 and
		// 100 and a blank line between the colon groups.
		using (Answer("1:Ann,100,150;Bad,0,50;Neg,300,200:Cid,500,520;Dee,0,10;Eve,600,700:4"))
		{
			Game.StartCoroutine(Game.LoadRecords(2));
			Wait(0.2f);
		}
		Assert.Equal("1. Ann\n\n4. Cid\n6. Eve\n", Text("RecordsText0"));
		Assert.Equal("50 LY\n\n20 LY\n100 LY\n", Text("RecordsText1"));
		using (Answer("1:Bad,0,5"))
		{
			Game.StartCoroutine(Game.LoadRecords(0));
			Wait(0.2f);
		}
		// When every row is skipped, the column shows -- instead of staying empty.
		Assert.Equal("--", Text("RecordsText0"));
		using (Answer("1:100,0,0:0,5,1:200,150,1"))
		{
			Game.StartCoroutine(Game.LoadLogs());
			Wait(0.2f);
		}
		// Of the three colon entries only two produce log rows.
		Assert.Equal("IN PROGRESS\nIN PROGRESS\n", Text("LogsText1"));
		Assert.Equal("Y\nN\n", Text("LogsText2"));
		using (Answer("1"))
		{
			Game.StartCoroutine(Game.LoadLogs());
			Wait(0.2f);
		}
		Assert.Equal("--", Text("LogsText0"));
	}

	[Fact]
	public void PeerMessagesThatAreMalformedOrFromStrangersChangeNothing()
	{
		Launch();
		Press("MainPlay");
		Until(() => Shown("IngameMenu"), 30);
		string chat = Text("ChatText");
		// These messages cover an empty message, a non-numeric type, the unknown sender zzz,
		// out-of-range or non-numeric values, and short or wrong-sized fields; none may add chat
		// text.
		foreach (string message in new[] { "", "x:aaa:1", "3:zzz:5", "3:aaa:99", "3:aaa:x", "4:aaa", "5:aaa:n:1,2,3", "6:aaa:soon", "7:aaa:maybe", "8:aaa:k:1,2" })
			GameCenterPlugin.Receive(message);
		Wait(0.5f);
		Assert.Equal(chat, Text("ChatText"));
		Assert.Equal(Quaternion.identity, Game.LookString("1,2,3"));
		Assert.Equal(Quaternion.identity, Game.LookString("1,2"));
		// A countdown value of 0 goes straight to the launch line without printing a COUNTDOWN: 1
		// step.
		GameCenterPlugin.Receive("2:aaa:0");
		Wait(0.2f);
		Assert.EndsWith("BLAST OFF!!!", Text("ChatText"));
		Assert.DoesNotContain("COUNTDOWN: 1", Text("ChatText"));
	}

	[Fact]
	public void BadgeStrokesUndoTheirSpotsInReverseAndRedoWithThePaintedColour()
	{
		Launch();
		NDraw draw = Host.GetComponent<NDraw>();
		Press("MainCharacter");
		Press("CharacterBadge");
		int[] before = (int[])draw.CurDraw().Clone();
		// The drag goes right and back again, so cells 78 to 80 are painted and 78 is crossed
		// twice in one stroke.
		Touch(667, 375, TouchPhase.Began);
		Touch(747, 375, TouchPhase.Moved);
		Touch(667, 375, TouchPhase.Moved);
		Touch(667, 375, TouchPhase.Ended);
		int painted = draw.CurDraw()[78];
		Assert.All(new[] { 78, 79, 80 }, cell => Assert.Equal(painted, draw.CurDraw()[cell]));
		Press("DrawUndo");
		// A single undo restores every cell the stroke touched, the twice-crossed 78 included, and
		// leaves nothing more to undo.
		Assert.Equal(before, draw.CurDraw());
		Assert.False(Find("DrawUndo").GetComponent<UnityEngine.UI.Button>().interactable);
		Press("DrawRedo");
		Assert.All(new[] { 78, 79, 80 }, cell => Assert.Equal(painted, draw.CurDraw()[cell]));
		Assert.False(Find("DrawRedo").GetComponent<UnityEngine.UI.Button>().interactable);
		// This tap must add no stroke of its own; otherwise the undo below would remove only the
		// tap, and the painted cells would stay.
		Touch(100, 100, TouchPhase.Began);
		Touch(100, 100, TouchPhase.Ended);
		Press("DrawUndo");
		Assert.Equal(before, draw.CurDraw());
	}

	[Fact]
	public void ExperienceLevelsRiseAtTheirTotalsAndAnnounceOnlyARise()
	{
		Launch();
		// Level 1 starts at 100 and level 2 at 300, and 999999 reaches level 33.
		Assert.Equal(new[] { 0, 0, 1, 1, 2, 33 }, new[] { 0, 99, 100, 299, 300, 999999 }.Select(xp => { PlayerPrefs.SetInt("SMExperience", xp); return Menu.Level(); }));
		PlayerPrefs.SetInt("SMExperience", 250);
		// 250 is 150 into the 200-point span of level 1 (100 to 299), and 150/200 = 0.75.
		Assert.Equal(0.75f, Menu.Progress(), 4);
		// 290 stays at level 1, so no level menu shows; the next 10 reach 300 and it shows.
		Menu.AddExperience(40);
		Game.GameOverStep2();
		Assert.False(Shown("GainedLevelMenu"));
		Menu.AddExperience(10);
		Game.GameOverStep2();
		Assert.True(Shown("GainedLevelMenu"));
		Assert.Equal("PVT FIRST CLASS", Text("GainedLevelEnglishTitle"));
	}

	[Fact]
	public void BillingCreditsOnlyPaidProductsAndRestoresOnlyKeptOnes()
	{
		Launch();
		// An unpaid product credits nothing.
		Menu.Purchase("diamonds2");
		Assert.Equal(0, Game.Currency());
		StoreController.MarkPaidForTest("diamonds2");
		StoreController.MarkPaidForTest("doubler");
		Menu.Purchase("diamonds2");
		Assert.Equal(2500, Game.Currency());
		// Restoring sets the kept Doubler flag but does not re-credit the diamonds.
		Menu.Restore();
		Assert.True(PlayerPrefs.GetInt("Doubler") == 1);
		Assert.Equal(2500, Game.Currency());
		Assert.False(Find("StoreIAPDoubler").GetComponent<UnityEngine.UI.Button>().interactable);
	}

	/// <summary>
	/// Flies until the ship is destroyed, by your held press or by another player's push, then
	/// goes back to the main menu.
	/// </summary>
	void EndMatch(bool selfDestruct)
	{
		Fly();
		if (selfDestruct)
			Touch(667, 200, TouchPhase.Began);
		else
			GameCenterPlugin.Receive("6:aaa:3");
		Until(() => Shown("GameOverMenu"), 30);
		Assert.Equal(selfDestruct, Text("GameOverDesc") == "You destroyed the ship!");
		Press("GameOverContinue");
		// The video offer only sometimes appears, so it is dismissed only when shown.
		if (Shown("GameOverVideoButtons"))
			Press("GameOverVideoCancel");
		Wait(1);
	}

	[Fact]
	public void TwoSelfDestructsInARowBanItForTwoMatchesAndAMatchWithoutOneResetsTheCount()
	{
		Launch();
		// The match that aaa ends breaks the run, so the next single self-destruct leaves Bans at
		// 0; two in a row then set it to 2.
		EndMatch(true);
		EndMatch(false);
		EndMatch(true);
		Assert.Equal(0, PlayerPrefs.GetInt("Bans"));
		EndMatch(true);
		Assert.Equal(2, PlayerPrefs.GetInt("Bans"));
		Fly();
		// While banned, the self-destruct press is refused with a popup instead of ending the
		// match.
		Touch(667, 200, TouchPhase.Began);
		Wait(1);
		Assert.Contains("for 2 missions.", Popup());
		Press("PopupOK");
		GameCenterPlugin.Receive("6:bbb:3");
		Until(() => Shown("GameOverMenu"), 30);
		// A match that ends by another player's push lowers Bans from 2 to 1.
		Assert.Equal(1, PlayerPrefs.GetInt("Bans"));
		Assert.Equal("Player" , Text("GameOverDesc").Substring(0, 6));
	}

	[Fact]
	public void AfterAMatchTheCollectionsSingleViewOffersBack()
	{
		Launch(setup: () => PlayerPrefs.SetInt("Artifact0", 1));
		EndMatch(false);
		Assert.True(Shown("MainMenu"));
		Press("MainArtifacts");
		Press("0");
		Assert.True(Shown("ArtifactsSoloBack"));
		Assert.False(Shown("ArtifactsSoloContinue"));
	}

	[Fact]
	public void CrewErrorsShowTheConnectionPopupOrTheFormatCode()
	{
		Launch();
		// With the server disposed, opening Crew shows the generic error and never opens the crew
		// menu.
		Server.Dispose();
		Press("MainCrew");
		Wait(0.5f);
		Assert.Equal("Error. Please try again later.", Popup());
		Assert.False(Shown("CrewOutMenu"));
		Press("PopupOK");
		Press("CrewBack");
		Wait(5);
		// A reply the game cannot parse adds the code (1) to the same error text.
		using (Answer("1:7;Star:secret"))
		{
			Press("MainCrew");
			Wait(0.5f);
		}
		Assert.Equal("Error. Please try again later. (1)", Popup());
	}
}
