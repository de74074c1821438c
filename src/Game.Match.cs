/*
 * Runs a match from seating to payout. SetupMatch seats each player through SeatMonkey, scatters
 * the route's rewards and resets the mission state that the match then updates. GameOverPayout
 * later reads that state, including the seated monkeys, the diamonds collected and the distance
 * flown, to fill the game-over screen, credit experience and count self-destruct bans.
 * CompletedInterstitial credits the payout GameOverPayout computed, so it has to come after it.
 */
using UnityEngine;

public partial class Game : MonoBehaviour
{
	/// <summary>
	/// One hex chat colour per seat, indexed by seat 0 to 2.
	/// </summary>
	static string[] ChatColors = { "ff9f43", "4fc3f7", "9ccc65" };
	bool crewDied;
	int PlayersInGame;
	/// <summary>
	/// One entry per player, each set to -1 by GameOverPayout.
	/// </summary>
	int[] CrewID;
	int YourCrew_IndexOf;
	bool[] AchievementsUnlocked = new bool[67];
	int MissionDamageTaken;

	/// <summary>
	/// Starts a match once every player is seated: a crew member per seat, the rewards along the
	/// route, the countdown and the mission state, then the fly-in.
	/// </summary>
	public virtual void SetupMatch()
	{
		// Every seat is reseated, empty ones too, so the previous match's models are destroyed.
		for (int Seat = 0; Seat < SpaceMonkeys.Length; Seat++)
		{
			SeatMonkey(Seat);
		}
		// Matches the seat facing in SeatMonkey: your index 2 turns the view to 240 degrees.
		InGameRotation = Menus.YourIndex * 120;
		// Random.Range with ints excludes its upper bound, hence the +1: a minimum of 3 and an
		// extra of 2 give 3 to 5 rewards.
		int Rewards = (int)Menus.Tune("TuneMinimumRewards") + Random.Range(0, (int)Menus.Tune("TuneExtraRewards") + 1);
		// No more rewards than there are indicators on the bar.
		RewardPositions = new float[Mathf.Min(Rewards, InGameRewardIndicators.Length)];
		RewardValues = new int[RewardPositions.Length];
		for (int I = 0; I < RewardPositions.Length; I++)
		{
			RewardPositions[I] = Random.Range(0.05f, 0.95f);
			RewardValues[I] = Random.Range(1, (int)Menus.Tune("TuneMaxDiamonds") + 1);
		}
		System.Array.Sort(RewardPositions);
		// The width of the indicators' parent; in the built scene InGameRewardBar is 600 wide, so
		// a reward at 0.25 sits at 0.25 × 600 − 300 = −150.
		float Track = ((RectTransform)InGameRewardIndicators[0].transform.parent).rect.width;
		for (int I = 0; I < InGameRewardIndicators.Length; I++)
		{
			InGameRewardIndicators[I].SetActive(I < RewardPositions.Length);
			if (I < RewardPositions.Length)
			{
				InGameRewardIndicators[I].transform.localPosition = new Vector3(RewardPositions[I] * Track - Track / 2, InGameRewardIndicators[I].transform.localPosition.y, 0);
			}
		}
		countdownTime = Menus.Tune("TuneStartCountdown");
		MissionProgress = 0;
		MissionDiamondsCollected = 0;
		InGameDiamonds.text = "0";
		timeCount = -1;
		TasedPlayer = -1;
		firstPushTime = -1;
		PressesWithoutDestruct = 0;
		YouPushedIt = false;
		IsGameOver = false;
		traveling = false;
		UsingGun = false;
		Menus.GameEnded = false;
		TheButton.interactable = false;
		ClearChat();
		PlaySong();
		StartCoroutine(DestinationFlyIn());
		StartCoroutine(LastMonkeysAliveCheck());
	}

	/// <summary>
	/// Puts the seat's player on the seat facing the button: the character's model on the seat's
	/// physics layer, its bones, its gun, chat colour, planet and badge.
	/// </summary>
	void SeatMonkey(int Seat)
	{
		// The old seat model is destroyed and a fresh SpaceMonkey replaces the entry, so nothing
		// such as a stun count carries over.
		if (SpaceMonkeys[Seat].Model)
		{
			Destroy(SpaceMonkeys[Seat].Model);
		}
		SpaceMonkey Monkey = SpaceMonkeys[Seat] = new SpaceMonkey();
		MonkeyNames[Seat].gameObject.SetActive(false);
		MonkeyShadows[Seat].SetActive(Seat < Menus.OnlinePlayers.Count);
		// Empty seats end here with no model, which is how GameOverPayout leaves them out.
		if (Seat >= Menus.OnlinePlayers.Count)
		{
			return;
		}
		OnlinePlayer Player = Menus.OnlinePlayers[Seat];
		Quaternion Facing = Quaternion.Euler(0, Seat * 120, 0);
		Monkey.Model = Instantiate(Monkeys[Player.Character]);
		// Seats sit at 0, 120 and 240 degrees around the button, each DistanceAwayFromButton from
		// it.
		Monkey.Model.transform.position = InGameButtonPosition + Facing * new Vector3(0, 0, DistanceAwayFromButton);
		Monkey.Model.transform.rotation = Facing;
		Monkey.Model.SetActive(true);
		// These paths must exist in the model; the built scene makes them with Scene.Path.
		Transform Chest = Monkey.Model.transform.Find("rig/root/ORG-hips/ORG-spine/ORG-chest");
		Monkey.Torso = Chest;
		Monkey.Spine = Chest.parent;
		Monkey.Head = Chest.Find("ORG-neck/ORG-head");
		Monkey.RightShoulder = Chest.Find("ORG-shoulder.R");
		Monkey.RightArm = Monkey.RightShoulder.Find("ORG-upper_arm.R");
		Monkey.RightForearm = Monkey.RightArm.Find("ORG-forearm.R");
		Monkey.LeftShoulder = Chest.Find("ORG-shoulder.L");
		Monkey.LeftArm = Monkey.LeftShoulder.Find("ORG-upper_arm.L");
		Monkey.LeftForearm = Monkey.LeftArm.Find("ORG-forearm.L");
		// Gun 0 means no gun; other values index MonkeyGunObjects.
		if (Player.Gun > 0)
		{
			Monkey.Gun = Instantiate(MonkeyGunObjects[Player.Gun]);
			Monkey.Gun.transform.SetParent(Monkey.RightForearm, false);
			Monkey.Gun.SetActive(true);
			Monkey.GunParticle = Monkey.Gun.GetComponentInChildren<ParticleSystem>(true);
			Monkey.GunFlare = Monkey.Gun.GetComponentInChildren<LensFlare>(true);
		}
		// Seats 0 to 2 go on layers 20 to 22.
		SetLayerRecursively(Monkey.Model, 20 + Seat);
		Monkey.ChatColor = ChatColors[Seat];
		Monkey.PlanetName = Player.PlanetName;
		Monkey.PlanetString = Player.PlanetString;
		Monkey.HasProPack = Player.ProPack;
		SetBadgeMesh(Seat, Player.Flag);
		AssignBadge(Monkey.Model, Seat, false);
		MonkeyNames[Seat].text = Player.Name;
		// The name starts fully transparent, so it is present but not shown.
		Color Hidden = MonkeyNames[Seat].color;
		Hidden.a = 0;
		MonkeyNames[Seat].color = Hidden;
	}

	/// <summary>
	/// Settles the match as the game-over screen opens. The payout is the diamonds collected plus
	/// the crew bonus of CrewBonusPercentage % per member (doubled by the doubler); the weekly
	/// value adds the artifact boost on top. Experience follows the distance flown.
	/// </summary>
	public virtual void GameOverPayout(int PusherIndex)
	{
		IsGameOver = true;
		StopCoroutine("SendLookInfo");
		// A pusher index of -1 means no one destroyed the ship.
		crewDied = PusherIndex != -1;
		PlayersInGame = Menus.OnlinePlayers.Count;
		// The player records carry no crew, so no seat is known to share yours.
		CrewID = new int[PlayersInGame];
		System.Array.Fill(CrewID, -1);
		YourCrew_IndexOf = Saver.GetInt("CrewID") != 0 ? Menus.YourIndex : -1;
		MissionDamageTaken = SpaceMonkeys[Menus.YourIndex].StunCounter;
		GameOverMonkeys = System.Array.FindAll(SpaceMonkeys, delegate (SpaceMonkey Monkey) { return Monkey.Model != null; });
		for (int I = 0; I < GameOverMonkeys.Length; I++)
		{
			GameOverMonkeys[I].Model.SetActive(true);
			AssignBadge(GameOverMonkeys[I].Model, I, true);
		}
		// With 40 diamonds, 3 members and 5 %, the bonus is 40 × 3 × 5 / 100 = 6; the doubler
		// makes the payout (40 + 6) × 2 = 92, and a boost of 0.1 adds 9, for a weekly value of
		// 101.
		int CrewBonus = (int)Mathf.Round(MissionDiamondsCollected * CrewMembers * CrewBonusPercentage / 100f);
		GameOverPayoutDiamonds = (MissionDiamondsCollected + CrewBonus) * (Saver.GetBoolean("Doubler") ? 2 : 1);
		int ArtifactBonus = (int)Mathf.Round(GameOverPayoutDiamonds * ToolArtifactPercentageBoost());
		GameOverPayoutWeeklyValue = GameOverPayoutDiamonds + ArtifactBonus;
		// The video is offered only when the payout is above zero.
		GameOverOfferVideo = GameOverPayoutDiamonds > 0;
		if (!crewDied)
		{
			GameOverDesc.text = "Mission complete!";
		}
		else
		{
			GameOverDesc.text = (PusherIndex == Menus.YourIndex ? "You" : Menus.OnlinePlayers[PusherIndex].Name) + " destroyed the ship!";
		}
		GameOverEarnings.text = "+" + GameOverPayoutDiamonds;
		GameOverGoldBadge.SetActive(GameOverPayoutDiamonds > 0);
		GameOverDiamonds.text = MissionDiamondsCollected.ToString();
		GameOverDiamondsCrewBonus.text = "+" + CrewBonus;
		GameOverDistance.text = (Mathf.Round(MissionProgress * LYVisibleScalar * 100) * 0.01f).ToString("F2") + Loc.L("ly").ToUpper();
		GameOverWeekly.text = GameOverPayoutWeeklyValue.ToString();
		GameOverWeeklyArtifactBonus.text = "+" + ArtifactBonus;
		GameOverVideoDiamondsBefore.text = GameOverPayoutDiamonds.ToString();
		GameOverVideoDiamondsAfter.text = (GameOverPayoutDiamonds * 2).ToString();
		GameOverVideoWeeklyBefore.text = GameOverPayoutWeeklyValue.ToString();
		GameOverVideoWeeklyAfter.text = (GameOverPayoutWeeklyValue * 2).ToString();
		for (int I = 0; I < GameOverPlayerNames.Length; I++)
		{
			bool Seated = I < PlayersInGame;
			GameOverPlayerNames[I].text = Seated ? Menus.OnlinePlayers[I].Name : string.Empty;
			// Every seated row shows the same shared diamond count.
			GameOverPlayerDiamonds[I].text = Seated ? MissionDiamondsCollected.ToString() : string.Empty;
			GameOverPlayerStuns[I].text = Seated ? SpaceMonkeys[I].StunCounter.ToString() : string.Empty;
		}
		GameOverBoxBottom.SetActive(true);
		GameOverContinue.SetActive(true);
		GameOverVideo.SetActive(false);
		GameOverVideoButtons.SetActive(false);
		// Read before AddXP, so the bar can run from the old level and progress to the new ones.
		int LevelBefore = Menu.Level();
		float ProgressBefore = Menu.Progress();
		int Earned = (int)Mathf.Round(MissionProgress * 100 * Menus.Tune("TuneXPScalar"));
		GameOverRankBadgePrevious.sprite = GetRankBadge(LevelBefore);
		GameOverRankTitlePrevious.text = GetRankName(LevelBefore);
		AddXP(Earned);
		GameOverRankBadgeNext.sprite = GetRankBadge(LevelBefore + 1);
		GameOverRankTitleNext.text = GetRankName(LevelBefore + 1);
		StartCoroutine(GameOverXPBar(ProgressBefore, Menu.Progress(), Menu.Level() > LevelBefore, Earned));
		// A ban follows TuneConsecutivesForBan matches in a row with a self-destruct and lasts
		// TuneBanPunishment matches.
		int Bans = Saver.GetInt("Bans");
		// A match without your push resets the streak to 0. With TuneConsecutivesForBan at 3, a
		// third push in a row sets the ban and clears the streak; while banned, each match only
		// counts the ban down and leaves the saved streak untouched.
		int Streak = YouPushedIt ? Saver.GetInt("ConsecutiveDestructs") + 1 : 0;
		if (Bans > 0)
		{
			Saver.Set("Bans", Bans - 1);
		}
		else if (Streak >= Menus.Tune("TuneConsecutivesForBan"))
		{
			Saver.Set("Bans", (int)Menus.Tune("TuneBanPunishment"));
			Saver.Set("ConsecutiveDestructs", 0);
		}
		else
		{
			Saver.Set("ConsecutiveDestructs", Streak);
		}
		Saver.Save();
	}

	/// <summary>
	/// The payout is credited once here; a finished rewarded video later adds it again.
	/// </summary>
	public virtual void CompletedInterstitial(bool Shown)
	{
		// Credits the payout whether or not the ad was shown.
		AddCurrency(GameOverPayoutDiamonds);
	}
}
