/*
 * Tests a match from launch to the end screens, with peers faked through GameCenterPlugin:
 * outgoing messages are read from Sent and incoming ones injected with Receive. Each message is a
 * type, a sender key and a payload, joined by colons. Types 3 to 8 are used here for preset chat,
 * typed chat, rotation, self-destruct, tool and shot.
 */
using System.Linq;
using SocialService;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
	[Fact]
	public void AMatchFliesToTheEndPaysOutLevelsUpAndDeliversAnArtifact()
	{
		Launch();
		Press("MainPlay");
		// The mission text is typed out over time, so the test waits until it ends with the
		// player's name. Zorgon is the planet name saved at launch.
		Until(() => Text("DestinationPlanetMissionText").EndsWith("Zorg...."), 10);
		Assert.True(Shown("DestinationMenu"));
		Assert.Matches("^MISSION - .*LY - Retrieve and deliver artifact from Zorgon, the homeworld of Zorg\\.\\.\\.\\.$", Text("DestinationPlanetMissionText"));
		Until(() => Text("ChatText").Contains("BLAST OFF!!!"), 30);
		Assert.Contains("COUNTDOWN: 1", Text("ChatText"));
		Assert.True(Shown("IngameMenu"));
		Wait(20);
		Assert.NotEqual("0.00", Text("InGameDistance"));
		Until(() => Shown("GameOverMenu"), 130);
		int payout = int.Parse(Text("GameOverEarnings").TrimStart('+'));
		Assert.True(payout > 0);
		// No diamonds are seeded before launch, so the balance equals the payout.
		Assert.Equal(payout, Game.Currency());
		Until(() => Text("GameOverXP") == "+100 XP", 5);

		Press("GameOverContinue");
		Press("GameOverVideoCancel");
		Assert.True(Shown("GainedLevelMenu"));
		// The level-up reward adds 20 to the payout.
		Assert.Equal(payout + 20, Game.Currency());
		Press("GainedLevelContinue");
		Assert.True(Shown("CrateMenu"));
		Press("CrateOpen");
		Wait(2);
		Assert.True(Shown("ArtifactSoloBackdrop"));
		// The crate yields exactly one of the six artifacts.
		Assert.Equal(1, Enumerable.Range(0, 6).Count(i => PlayerPrefs.GetInt("Artifact" + i) > 0));
		Press("ArtifactsSoloContinue");
		Wait(1);
		Assert.True(Shown("MainMenu"));
		Assert.Equal("1/6", Text("ScoreArtifacts"));
	}

	[Fact]
	public void AHeldPressOnTheButtonSelfDestructsAndABannedPlayerIsRefused()
	{
		Launch();
		Fly();
		// A short tap does nothing; holding for a second sends type 6 and ends the match as
		// self-destruction.
		Touch(667, 200, TouchPhase.Began);
		Touch(667, 200, TouchPhase.Ended);
		Wait(1);
		Assert.True(Shown("IngameMenu"));
		Touch(667, 200, TouchPhase.Began);
		Wait(1);
		Assert.Contains(GameCenterPlugin.Sent, m => m.StartsWith("6:" + Menus.MyKey + ":"));
		Until(() => Shown("GameOverMenu"), 30);
		Assert.Equal("You destroyed the ship!", Text("GameOverDesc"));
		Assert.True(Menus.WonIt);

		// With one ban recorded, the held press is refused with a popup and the match goes on.
		PlayerPrefs.SetInt("Bans", 1);
		Relaunch();
		Fly();
		Touch(667, 200, TouchPhase.Began);
		Wait(1);
		Assert.Contains("revoking your destruction priviledge for 1 mission.", Popup());
		Assert.True(Shown("IngameMenu"));
	}

	[Fact]
	public void ChatGoesOutFromTheGridAndTheBoxAndPeersMessagesChangeTheScreen()
	{
		Launch();
		Fly();
		// The upward swipe picks preset 9 of the chat grid. It is shown locally and sent as
		// 3:key:9.
		Touch(240, 30, TouchPhase.Began);
		Touch(240, 150, TouchPhase.Moved);
		Touch(240, 150, TouchPhase.Ended);
		Assert.Contains("Me:</color> " + Text("Label", "ChatButton9"), Text("ChatText"));
		Assert.Contains("3:" + Menus.MyKey + ":9", GameCenterPlugin.Sent);
		Press("InGameCustomChatButton");
		Type("InGameCustomChatBox", "hold on, crew");
		Press("InGameCustomChatSend");
		Assert.Contains("Me:</color> hold on, crew", Text("ChatText"));
		Assert.Contains("4:" + Menus.MyKey + ":hold%20on%2C%20crew", GameCenterPlugin.Sent);

		string opponent = Menus.OnlinePlayers[1].Name;
		GameCenterPlugin.Receive("3:aaa:5");
		GameCenterPlugin.Receive("4:aaa:see%20you");
		Wait(0.5f);
		Assert.EndsWith(opponent + ":</color> " + Text("Label", "ChatButton5").ToUpper() + "\n<color=#4fc3f7>" + opponent + ":</color> see you", Text("ChatText"));
		Transform head = Headless.Roots.First(r => r.layer == 21).transform.Find("rig/root/ORG-hips/ORG-spine/ORG-chest/ORG-neck/ORG-head");
		Quaternion before = head.rotation;
		// The rotation payload is a quaternion x,y,z,w; this one is a 90 degree turn about y, and
		// the head must move more than 30 degrees.
		GameCenterPlugin.Receive("5:aaa:Player:0,0.7071,0,0.7071");
		Wait(1);
		Assert.True(Quaternion.Angle(before, head.rotation) > 30);
		Transform arm = head.parent.parent.Find("ORG-shoulder.R/ORG-upper_arm.R");
		before = arm.rotation;
		GameCenterPlugin.Receive("7:aaa:True");
		Wait(1);
		Assert.True(Quaternion.Angle(before, arm.rotation) > 30);
		// Disconnecting the peer announces it in the chat and hides its model.
		GameCenterPlugin.Disconnect("aaa1");
		Assert.EndsWith(opponent + "</color> disconnected", Text("ChatText"));
		Assert.False(head.gameObject.activeInHierarchy);
	}

	[Fact]
	public void TheStunGunStunsTheOpponentInSightReloadsAndAPeersShotStunsYou()
	{
		// A device that writes decimals with a comma still sends them with a point.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		Launch(setup: () => PlayerPrefs.SetInt("CurrentGun", 2));
		Fly();
		// Swipe the view toward the seat of the first opponent.
		Touch(1000, 400, TouchPhase.Began);
		Touch(750, 142, TouchPhase.Moved);
		// Every component of the sent rotation must be written with a point, never the German
		// comma.
		Assert.Matches(@"^5:[^:]+:[^:]+:[-.\dE]+,[-.\dE]+,[-.\dE]+,[-.\dE]+$", GameCenterPlugin.Sent.Last(m => m.StartsWith("5:")));
		Press("InGameTool");
		Assert.Contains("7:" + Menus.MyKey + ":True", GameCenterPlugin.Sent);
		Wait(1);
		Assert.True(Shown("GunsMenu"));
		Touch(667, 400, TouchPhase.Began);
		string opponent = Menus.OnlinePlayers[1].Name;
		// The shot at the peer in sight, aaa, carries three numbers with two decimals each, again
		// written with points.
		Assert.Matches(@"^-?\d+\.\d\d,-?\d+\.\d\d,-?\d+\.\d\d$", GameCenterPlugin.Sent.Single(m => m.StartsWith("8:" + Menus.MyKey + ":aaa:")).Split(':')[3]);
		Assert.EndsWith(">You</color> stunned <color=#4fc3f7>" + opponent + "</color>", Text("ChatText"));
		Wait(1);
		Assert.True(Shown("InGameReloadingWheel"));
		Wait(Game.GunReloadTime(2));
		Assert.True(Shown("GunsMenu"));

		// A shot from bbb aimed at this player's key stuns it, vibrates once and names
		// OnlinePlayers[2] in the chat.
		GameCenterPlugin.Receive("8:bbb:" + Menus.MyKey + ":64,0,9");
		Assert.True(Shown("InGameStun"));
		Assert.Equal(1, Headless.Vibrations);
		Assert.EndsWith(Menus.OnlinePlayers[2].Name + "</color> stunned <color=#ff9f43>you</color>", Text("ChatText"));
	}
}
