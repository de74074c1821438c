/*
 * Runs the end of a match and the crew (team) screens. Holding the in-game button for half a
 * second triggers destruction. The match then ends through GameOver, either from that path or from
 * TimeEnded. GameOver records scores and achievements, then passes control along a chain of steps:
 * an ad callback, an optional level-up panel, a crate or a reload of scene 0. The crew half
 * fetches data from web endpoints and parses semicolon-, caret-, comma- and tilde-separated
 * replies into YourCrew or ParsedUnfilledCrew. Those objects are shared with the menus that list,
 * search, join and create crews.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public partial class Game : MonoBehaviour {
	/// <summary>
	/// Fills the touch ring linearly over 0.5 seconds of frame time; for example, at 0.25 seconds
	/// the fill is 0.5. The coroutine can be cut short by StopPushingButton, in which case nothing
	/// below the loop runs. Only a completed hold disables the button, sets YouPushedIt, starts
	/// Destruct for the local player and broadcasts a type-6 message with this client's key and the
	/// current time.
	/// </summary>
	public virtual IEnumerator PushingButton(CustomTouch Touch) {
		IsPushingButton = true;
		InGameTouchRing.gameObject.SetActive(true);
		TapSource.pitch = 1.1f;

		Menus.PlaySound(TapSource);

		float TouchTimeRequired = 0.5f;

		for (float I = 0; I < TouchTimeRequired; I += Time.deltaTime) {
			InGameTouchRing.fillAmount = Mathf.Lerp(0, 1, I / TouchTimeRequired);

			yield return null;
		}

		InGameTouchRing.fillAmount = 1;
		TheButton.interactable = false;

		//Execute
		YouPushedIt = true;

		StartCoroutine(Destruct(Menus.YourIndex));

		// Truncates the match clock to whole seconds. GameOver compares this value with -1 when
		// choosing achievements.
		firstPushTime = (int)timeCount;

		//Messages
		SendSMessage("6:" + Menus.MyKey + ":" + timeCount.ToString(System.Globalization.CultureInfo.InvariantCulture), true);
	}
	/// <summary>
	/// Called when a hold ends early. It also runs from TimeEnded to clean up any hold in progress.
	/// </summary>
	public virtual void StopPushingButton() {
		// Shows a one-time tutorial popup, only in English and only after two or more presses that
		// did not destruct. The saved flag keeps it from showing again.
		if (Settings.Language == "English" && PressesWithoutDestruct >= 2 && !Saver.GetBoolean("SeenPressAndHoldTutorial")) {
			Saver.Set("SeenPressAndHoldTutorial", true);
			Saver.Save();

			Menu.Popup("The self destruct button must be pressed and held to engage. I assume you were just testing it.", 1);
		}

		// The release sound plays only if a hold was actually in progress, so repeat calls stay
		// silent.
		if (IsPushingButton) {
			TapSource.pitch = 0.9f;
			Menus.PlaySound(TapSource);
		}

		IsPushingButton = false;

		StopCoroutine("PushingButton");
		InGameTouchRing.gameObject.SetActive(false);
	}
	/// <summary>
	/// Ends the match because time ran out: it disables firing, travel and chat, awards the finish
	/// achievement and fades the screen. It then restores the local model and hides the in-game
	/// menus before GameOver runs.
	/// </summary>
	public virtual IEnumerator TimeEnded() {
		StopPushingButton();

		Guns.AllowFireReload = false;

		traveling = false;

		Menus.GameEnded = true;

		touchingChat = false;

		ResetChatButtons();

		Menu.Achievement("finish", 100);

		// Waits for the fade to 0.5 to finish before starting the fade back and swapping menus, so
		// the swap happens while the screen is dimmed.
		yield return StartCoroutine(Menu.Fade(0.5f, 1));

		StartCoroutine(Menu.Fade(0, 1));

		SpaceMonkeys[Menus.YourIndex].Model.SetActive(true);
		GunsMenu.SetActive(false);

		IngameMenu.SetActive(false);

		Guns.Unequip();

		Menus.PlaySound(WonSource);
		Menus.PlaySound(LostSource);

		// Passes -1 as the pusher. YourIndex indexes SpaceMonkeys above, so it is never -1, and
		// this path always records the game as not won.
		StartCoroutine(GameOver(-1));
	}
	public virtual IEnumerator DetuneBattleMusic() {
		float TheTime = 0.95f;

		for (float I = 0; I < TheTime; I += Time.deltaTime * 2) {
			BattleMusic.pitch = Mathf.Lerp(1, 0, I);
			yield return null;
		}

		BattleMusic.Stop();
		Menus.PlaySound(RecordScratchSource);
	}
	/// <summary>
	/// Plays a self-destruct sequence and then calls GameOver with the given player index. The
	/// sequence is a white flash fading over 1.5 seconds, then a 12-second countdown while the
	/// background darkens, then the boom and the destroyed view.
	/// </summary>
	public virtual IEnumerator LegacyDestruct(int PlayerIndex) {
		Camera.main.backgroundColor = Color.white;
		AlarmFlash.gameObject.SetActive(true);

		float SelfDestructLength = 12;

		yield return new WaitForSeconds(0.5f);

		Menus.PlaySound(SelfDestructedSource);

		for (float I = 0; I < 1.5f; I += Time.deltaTime) {
			Color flashColor = AlarmFlash.color;
			flashColor.a = 1 - I / 1.5f;
			AlarmFlash.color = flashColor;
			yield return null;
		}

		// Counter2 grows every frame and is subtracted (times 0.3) from the current alpha, so any
		// remaining flash fades faster and faster. The flash object is switched off once its alpha
		// reaches 0.
		float Counter2 = 0;

		Menus.PlaySound(DistantAlarmSource);
		Menus.PlaySound(CountdownSource);

		for (float I = 0; I < SelfDestructLength; I += Time.deltaTime) {
			Counter2 += Time.deltaTime;
			Color fadeColor = AlarmFlash.color;
			fadeColor.a = AlarmFlash.color.a - Counter2 * 0.3f;
			AlarmFlash.color = fadeColor;

			if (AlarmFlash.color.a <= 0 && AlarmFlash.gameObject.activeSelf)
				AlarmFlash.gameObject.SetActive(false);

			// Lerping from the current colour by deltaTime each frame moves the background a
			// fraction of the remaining distance toward black. The approach is exponential rather
			// than a fixed-length fade.
			Camera.main.backgroundColor = Color.Lerp(Camera.main.backgroundColor, Color.black, Time.deltaTime);

			yield return null;
		}

		Menus.PlaySound(BoomSource);
		Destroyed.SetActive(true);

		yield return new WaitForSeconds(0.5f);

		StartCoroutine(GameOver(PlayerIndex));
	}
	/// <summary>
	/// Shows the game-over menu and pays out, then decides the result. The game counts as won only
	/// when PusherIndex is the local player's index.
	/// </summary>
	public virtual IEnumerator GameOver(int PusherIndex) {
		Camera.main.backgroundColor = Color.white;

		GameOverMenu.SetActive(true);

		GameOverPayout(PusherIndex);

		StartCoroutine("RotateGameOverSkybox");

		if (PusherIndex == Menus.YourIndex) {
			Menus.WonIt = true;
		} else {
			Menus.WonIt = false;
		}

		// WonNum starts as 1 for a win and 0 otherwise, and a firstPushTime of -1 adds one. The
		// "both" achievement therefore needs a win together with that value; for example, 1 + 1 =
		// 2 unlocks it.
		int WonNum = 0;

		if (Menus.WonIt) WonNum = 1;

		Menus.Score("won", WonNum);
		Menus.Score("games", 1);

		if (firstPushTime == -1) {
			WonNum++;
		}
		if (WonNum >= 2) {
			Menu.Achievement("both", 100);
		}
		// When crewDied is false, the weekly payout is reported for the crew only if no player in
		// the match carries your crew's ID and you are in a crew. The survival counter is
		// incremented either way.
		if (!crewDied) {
			bool WonCrew = true;

			for (int I = 0; I < PlayersInGame; I++) {
				if (YourCrew.ID == CrewID[I]) {
					WonCrew = false;
				}
			}

			if (WonCrew && YourCrew_IndexOf != -1) {
				CrewReport(GameOverPayoutWeeklyValue, 0);
			}

			Saver.Set("CrewsDidntDie", Saver.GetInt("CrewsDidntDie") + 1);
			Saver.Save();
		}

		// Achievement flags are set in AchievementsUnlocked by fixed index alongside each named
		// achievement. The pusher branch can grant several at once, for example "hasty" or
		// "suicidal" plus "spaceNuke".
		if (YouPushedIt) {
			if (firstPushTime == -1) {
				AchievementsUnlocked[37] = true;
				Menu.Achievement("trollison", 100);
			}

			if (!Menus.WonIt) {
				AchievementsUnlocked[35] = true;
				Menu.Achievement("hasty", 100);
			} else {
				AchievementsUnlocked[38] = true;
				Menu.Achievement("suicidal", 100);
			}

			if (MissionDamageTaken == 0) {
				AchievementsUnlocked[66] = true;
				Menu.Achievement("pacifist", 100);
			}

			AchievementsUnlocked[24] = true;
			Menu.Achievement("spaceNuke", 100);
		} else if (Menus.WonIt) {
			AchievementsUnlocked[32] = true;
			Menu.Achievement("victor", 100);
		}

		// When the equipped tier is 3 or higher, each tier count is reduced by its per-game amount
		// and floored at 0, so the counts never go negative. For example, a count of 2 with a
		// decrease of 3 becomes 0.
		if (Guns.EquippedTier >= 3) {
			Guns.TierACount -= Guns.TierADecreasePerGame;
			Guns.TierBCount -= Guns.TierBDecreasePerGame;
			Guns.TierCCount -= Guns.TierCDecreasePerGame;

			if (Guns.TierACount < 0) {
				Guns.TierACount = 0;
			}
			if (Guns.TierBCount < 0) {
				Guns.TierBCount = 0;
			}
			if (Guns.TierCCount < 0) {
				Guns.TierCCount = 0;
			}
		}

		// Chooses the ad callback. A pending rewarded-video request is treated as finished and
		// cleared; otherwise the interstitial path is taken. Both lead on to GameOverStep2.
		if (Menus.WantToWatchRewardedVideo) {
			CompletedRewardedVideo(true);
			Menus.WantToWatchRewardedVideo = false;
		} else {
			CompletedInterstitial(true);
		}

		yield break;
	}
	/// <summary>
	/// A finished video pays the game-over diamonds and reports the weekly value to the crew. An
	/// unfinished one still continues the game-over chain.
	/// </summary>
	public virtual void CompletedRewardedVideo(bool Finished) {
		if (Finished) {
			AddCurrency(GameOverPayoutDiamonds);

			CrewReport(GameOverPayoutWeeklyValue, 0);
		}

		GameOverStep2();
	}
	/// <summary>
	/// Second step of the game-over chain. If a level was gained, it shows the level-up panel and
	/// grants the tuned reward, rounded. In that branch GameOverStep3 is not called from here.
	/// </summary>
	public virtual void GameOverStep2() {
		GameOverMenu.SetActive(false);

		if (ShowLevelUp) {
			ShowLevelUp = false;

			GainedLevelMenu.SetActive(true);

			GainedLevelBadge.sprite = GetRankBadge(Menu.Level());

			Menus.HighScore("level", Menu.Level());

			if (Settings.Language == "English") {
				GainedLevelEnglish.SetActive(true);
				GainedLevelForeign.SetActive(false);

				GainedLevelEnglishTitle.text = GetRankName(Menu.Level());
			} else {
				GainedLevelEnglish.SetActive(false);
				GainedLevelForeign.SetActive(true);
			}

			// The tuned reward is rounded the same way for the label, the currency grant and the
			// score, so all three agree.
			GainedLevelDiamondValue.text = "+" + Mathf.Round(Menus.Tune("TuneLevelReward")).ToString();

			AddCurrency((int)Mathf.Round(Menus.Tune("TuneLevelReward")));

			Menus.Score("diamonds", (int)Mathf.Round(Menus.Tune("TuneLevelReward")));
		} else {
			GameOverStep3();
		}
	}

	/// <summary>
	/// Shows the crate only when mission progress reached 1 or more; otherwise it goes straight to
	/// reloading.
	/// </summary>
	public virtual void GameOverStep3() {
		if (MissionProgress >= 1) {
			ShowCrate();
		} else {
			GameOverStep4();
		}
	}
	/// <summary>
	/// Clears the game-over flag before loading scene 0.
	/// </summary>
	public virtual void GameOverStep4() {
		IsGameOver = false;
		StartCoroutine(Menu.LoadGame(0));
	}
	public virtual IEnumerator GameOverXPBar(float PreviousProgress, float NewProgress, bool GainedLevel, int XPEarned) {
		GameOverXPProgress.text = (Menu.Experience() - Menu.TotalExperienceAtLevel(Menu.Level())).ToString() + " / " + Menu.ExperienceForCompletingLevel(Menu.Level()) + " XP";

		GameOverXP.text = "+ 0 XP";

		float StartingWidth;

		if (GainedLevel) {
			StartingWidth = 0;
		} else {
			StartingWidth = PreviousProgress;
		}

		float EndingWidth = NewProgress;

		yield return new WaitForSeconds(0.5f);

		Menus.PlaySound(IncrementerSource);

		for (float I = 0; I < 1; I += Time.deltaTime * 0.4f) {
			Vector3 fillScale = GameOverXPFill.localScale;
			fillScale.x = Mathf.Lerp(StartingWidth, EndingWidth, I);
			GameOverXPFill.localScale = fillScale;

			GameOverXP.text = "+" + Mathf.Round(Mathf.Lerp(0, XPEarned, I)).ToString() + " XP";
			// The progress label counts from 0 up to the XP earned within the current level. The
			// limit is the XP needed to complete that level, and both are re-read from Menu every
			// frame.
			GameOverXPProgress.text = Mathf.Round(Mathf.Lerp(0, Menu.Experience() - Menu.TotalExperienceAtLevel(Menu.Level()), I)).ToString() + " / " + Menu.ExperienceForCompletingLevel(Menu.Level()) + " XP";

			yield return null;
		}

		IncrementerSource.Stop();
		Menus.PlaySound(DingSource);

		GameOverXP.text = "+" + XPEarned + " XP";
		GameOverXPProgress.text = (Menu.Experience() - Menu.TotalExperienceAtLevel(Menu.Level())).ToString() + " / " + Menu.ExperienceForCompletingLevel(Menu.Level()) + " XP";
	}
	/// <summary>
	/// Only raises ShowLevelUp, which GameOverStep2 reads and clears. The level argument is not
	/// used here.
	/// </summary>
	public virtual void GainedLevel(int Level) {
		ShowLevelUp = true;
	}
	/// <summary>
	/// Loops forever, rotating the skybox slowly and working on the alarm flash. It is started by
	/// name in GameOver, so StopCoroutine with the same name can end it.
	/// </summary>
	public virtual IEnumerator RotateGameOverSkybox() {
		float Counter = 0;

		while (true) {
			Counter += Time.deltaTime * 0.5f;
			Color flashColor = AlarmFlash.color;
			flashColor.a = AlarmFlash.color.a - Counter * 0.3f;
			AlarmFlash.color = flashColor;

			if (AlarmFlash.color.a != 0 && AlarmFlash.gameObject.activeSelf)
				AlarmFlash.gameObject.SetActive(false);
			GameOverSkybox.transform.Rotate(new Vector3(Time.deltaTime * 0.5f, 0, 0));
			yield return null;
		}
	}
	/// <summary>
	/// Counts 3, 2, 1, then a start word, then hides the sequence. Each step takes about one second
	/// of frame time. Step 0 switches the timer to its full material, allows firing and clears
	/// GameCounting.
	/// </summary>
	public virtual IEnumerator LegacyStartCountdown() {
		CountdownSequence.SetActive(true);
		Menus.PlaySound(CountdownSource2);

		TimeBarVisuals.GetComponent<Renderer>().material = EmptyTimerMat;
		TimeBarVisuals.localScale = Vector3.one * 11;

		int Counter = 3;

		while (Counter >= -1) {
			if (Counter >= 1) {
				CountdownText.text = Counter.ToString();
			} else if (Counter == 0) {
				if (Settings.Language == "English") {
					// Random.Range with integer bounds excludes the upper bound, so one of the
					// four entries is chosen.
					CountdownText.text = new string[] { "Go!", "Go!", "Permit", "Engage" }[Random.Range(0, 4)];
				} else {
					CountdownText.text = Loc.L("GoThen");
				}

				CountdownBack.color = Color.white;
				CountdownText.color = Color.black;

				TimeBarVisuals.GetComponent<Renderer>().material = FullTimerMat;

				Menus.PlaySound(CountdownSource3);

				Guns.AllowFireReload = true;

				GameCounting = false;
			} else if (Counter == -1) {
				CountdownSequence.SetActive(false);
			}

			float Multiplier = 1;

			if (Counter >= 1) {
				// Each numbered step starts the sequence at scale 6 and eases it toward 1.
				CountdownSequence.transform.localScale = Vector3.one * 6;
			}

			for (float I = 0; I < 1; I += Time.deltaTime * Multiplier) {
				if (Counter >= 1) {
					CountdownSequence.transform.localScale = Vector3.Lerp(CountdownSequence.transform.localScale, Vector3.one, I * Time.deltaTime * 5);
				}

				CountdownBack.transform.localScale = Vector3.Lerp(Vector3.one * 0.1f, Vector3.one, Mathf.Sin(I / 2.344f));

				CountdownBack.transform.Rotate(new Vector3(0, 0, -1));

				yield return null;
			}

			CountdownBack.transform.localScale = Vector3.one;
			Counter--;
		}
	}
	/// <summary>
	/// Shows a "+N" label that floats and fades, while N diamonds are added one at a time every 0.2
	/// seconds. For example, a reward of 5 takes 1 second. The sound is stopped before each play so
	/// it restarts on every tick.
	/// </summary>
	public virtual IEnumerator AddRewards(int Index) {
		// The label is put back at its original height first, because MovePlus leaves it 60 units
		// lower.
		Vector3 plusPosition = InGamePlus.localPosition;
		plusPosition.y = InGamePlusOriginalPosition;
		InGamePlus.localPosition = plusPosition;

		InGamePlus.GetComponent<Text>().text = "+" + RewardValues[Index];

		StartCoroutine(MovePlus());

		for (int I = 0; I < RewardValues[Index]; I++) {
			MissionDiamondsCollected++;

			CashRegisterSource.Stop();

			Menus.PlaySound(CashRegisterSource);

			InGameDiamonds.text = MissionDiamondsCollected.ToString();
			yield return new WaitForSeconds(0.2f);
		}
	}
	/// <summary>
	/// Over about 1.33 seconds the label moves 60 units down, fades its gradient and text alpha
	/// from 1 to 0, and shrinks to 0.4 scale. It is then hidden.
	/// </summary>
	public virtual IEnumerator MovePlus() {
		Gradienta TheGrad = InGamePlus.GetComponent<Gradienta>();
		Text PlusText = InGamePlus.GetComponent<Text>();

		InGamePlus.gameObject.SetActive(true);

		for (float I = 0; I < 1; I += Time.deltaTime * 0.75f) {
			Vector3 plusPosition = InGamePlus.localPosition;
			plusPosition.y = Mathf.Lerp(InGamePlusOriginalPosition, InGamePlusOriginalPosition - 60, I);
			InGamePlus.localPosition = plusPosition;
			TheGrad.vertex1.a = 1 - I;
			TheGrad.vertex2.a = 1 - I;
			Color textColor = PlusText.color;
			textColor.a = 1 - I;
			PlusText.color = textColor;
			InGamePlus.localScale = Vector3.one * (1 - I * 0.6f);
			yield return null;
		}

		InGamePlus.gameObject.SetActive(false);
	}
	/// <summary>
	/// A matchmaker error is handled as a cancelled matchmaking with false as the argument.
	/// </summary>
	public virtual void GameCenterAutoMatchmakerError() {
		CancelledMatchmaking(false);
	}
	public virtual void F2R0D() {

	}
	public virtual IEnumerator DebugResetGold() {
		string userID = Settings.DeviceID;

		WWWForm form = new WWWForm();
		form.AddField("DeviceID", userID);
		WWW Call = new WWW("https://evbebex.com/System/" + App.SystemName + "/grg.php", form);

		yield return Call;
	}
	public virtual bool CrewCreateEligible() {
		return true;
	}
	/// <summary>
	/// Loads crew icons named CrewIcon0 to CrewIcon98, skipping missing ones. A gap in the
	/// numbering therefore shifts later icons down in the list, and the icon values from the server
	/// index into this compacted list. The method also caches rect transforms, creates an empty
	/// YourCrew and opens the first tab of both crew menus.
	/// </summary>
	public virtual void CrewStart() {
		CrewIcons = new List<Sprite>();

		for (int I = 0; I < 99; I++) {
			Sprite TheSprite = Resources.Load("CrewIcon" + I, typeof(Sprite)) as Sprite;

			if (TheSprite != null) {
				CrewIcons.Add(TheSprite);
			}
		}

		CrewSuffix = " " + Loc.L("ly").ToUpper();

		CrewMineMessageRect = CrewMineMessage.gameObject.GetComponent<RectTransform>();
		CrewMineMessageRect2 = CrewMineMessage2.gameObject.GetComponent<RectTransform>();

		YourCrew = new Crew();

		AddCrewMenus();
		AddCrewKickButtons();

		ChangeNotInCrewCategory(0);
		ChangeInCrewCategory(0);
	}
	/// <summary>
	/// Parses the player's crew record, which needs at least 13 semicolon-separated fields. Field 4
	/// holds the members, separated by carets, each with comma fields in the order ID, name,
	/// weekly, career. Returns false on a short record. int.Parse throws on a non-numeric field
	/// instead of returning false.
	/// </summary>
	public virtual bool ParseYourCrew(string Data) {
		string[] Chosen = System.Text.RegularExpressions.Regex.Split(Data, ";");

		if (Chosen.Length >= 13) {
			YourCrew.ID = int.Parse(Chosen[0]);

			Saver.Set("CrewID", YourCrew.ID);

			YourCrew.Name = Menus.Profanity(Menus.NUnEscapeURL(Chosen[1]));
			YourCrew.IndexYou = int.Parse(Chosen[2]);
			YourCrew.IndexAdmin = int.Parse(Chosen[3]);

			// The player is admin when their position in the server's member order is the admin's
			// position.
			if (YourCrew.IndexYou == YourCrew.IndexAdmin) {
				YourCrew.IsAdmin = true;
			} else {
				YourCrew.IsAdmin = false;
			}

			string[] Members = System.Text.RegularExpressions.Regex.Split(Chosen[4], "\\^");

			YourCrew.Career = 0;
			YourCrew.Weekly = 0;

			List<CrewMember> MembersArray = new List<CrewMember>();

			int YouID = 0;
			int AdminID = 0;

			for (int I = 0; I < Members.Length; I++) {
				string[] Chosen2 = System.Text.RegularExpressions.Regex.Split(Members[I], ",");

				CrewMember TempMember = new CrewMember();

				// Missing trailing comma fields leave the member's defaults; for example, "5,Bob"
				// gives weekly and career values of 0.
				for (int J = 0; J < Chosen2.Length; J++) {
					if (J == 0) {
						TempMember.ID = int.Parse(Chosen2[J]);
					} else if (J == 1) {
						TempMember.Name = Menus.Profanity(Menus.NUnEscapeURL(Chosen2[J]));
					} else if (J == 2) {
						TempMember.Weekly = int.Parse(Chosen2[J]);
					} else if (J == 3) {
						TempMember.Career = int.Parse(Chosen2[J]);
					}
				}

				// IndexYou and IndexAdmin refer to the server order, so the member IDs are
				// captured here. The indexes are then remapped after sorting.
				if (I == YourCrew.IndexYou) {
					YouID = TempMember.ID;

					Saver.Set("CareerRewards", TempMember.Career);
					Saver.Set("WeeklyRewards", TempMember.Weekly);

					ScoreWeekly.text = TempMember.Weekly.ToString();
					ScoreCareer.text = TempMember.Career.ToString();
				}

				if (I == YourCrew.IndexAdmin) {
					AdminID = TempMember.ID;

					YourCrew.AdminName = TempMember.Name;
				}

				MembersArray.Add(TempMember);

				YourCrew.Career += TempMember.Career;
				YourCrew.Weekly += TempMember.Weekly;
			}

			// After sorting, members are copied into a new array and IndexYou and IndexAdmin are
			// found again by ID. For example, if you were first from the server but have the
			// highest career, IndexYou becomes 0.
			MembersArray.Sort(CrewSortMembers);

			YourCrew.Members = new CrewMember[MembersArray.Count];

			for (int I = 0; I < MembersArray.Count; I++) {
				YourCrew.Members[I] = new CrewMember();

				YourCrew.Members[I].ID = MembersArray[I].ID;
				YourCrew.Members[I].Name = MembersArray[I].Name;
				YourCrew.Members[I].Career = MembersArray[I].Career;
				YourCrew.Members[I].Weekly = MembersArray[I].Weekly;

				if (YourCrew.Members[I].ID == YouID) {
					YourCrew.IndexYou = I;
				}
				if (YourCrew.Members[I].ID == AdminID) {
					YourCrew.IndexAdmin = I;
				}
			}

			CrewMembers = YourCrew.Members.Length;

			if (YourCrew.Members.Length == CrewMembersLimit) {
				Menu.Achievement("fullClan", 100);
			}

			Saver.Set("CrewMembers", CrewMembers);

			YourCrew.InviteCode = Chosen[5];

			Saver.Set("CrewInviteCode", YourCrew.InviteCode);

			// The icon is clamped into the loaded icon list, so an out-of-range value shows the
			// last icon instead of throwing.
			YourCrew.Icon = Mathf.Clamp(int.Parse(Chosen[7]), 0, CrewIcons.Count - 1);
			YourCrew.Tag = Menus.NUnEscapeURL(Chosen[8]);
			YourCrew.Motto = Menus.NUnEscapeURL(Chosen[9]);

			Saver.Set("CrewTag", YourCrew.Tag);
			Saver.Set("CrewIcon", YourCrew.Icon);
			Saver.Set("CrewName", YourCrew.Name);

			if (Chosen[10] == "1") {
				YourCrew.IsPrivate = true;
			} else {
				YourCrew.IsPrivate = false;
			}

			YourCrew.FoundingDate = Chosen[11];

			ConquestSecondsRemaining = int.Parse(Chosen[12]);

			Saver.Save();

			return true;
		} else {
			return false;
		}
	}
	/// <summary>
	/// Sorts members by career in descending order, and by weekly when careers are equal. For
	/// example, careers 50 and 80 give 80.CompareTo(50) &gt; 0, so the member with 80 comes first.
	/// </summary>
	public virtual int CrewSortMembers(CrewMember a, CrewMember b) {
		int aScore = a.Career;
		int bScore = b.Career;

		if (aScore == bScore) {
			aScore = a.Weekly;
			bScore = b.Weekly;
		}

		return bScore.CompareTo(aScore);
	}
	/// <summary>
	/// Parses a tilde-separated list of crews into ParsedUnfilledCrew. An entry of "0" becomes an
	/// empty Crew placeholder. Any other entry needs 9 semicolon fields; a shorter one fails the
	/// whole parse. Returns true if at least one entry, placeholders included, was added.
	/// </summary>
	public virtual bool ParseUnfilled(string Data) {
		ParsedUnfilledCrew = new List<Crew>();

		//Parse data
		string[] Separate1 = System.Text.RegularExpressions.Regex.Split(Data, "~");

		for (int I = 0; I < Separate1.Length; I++) {
			string[] Separate2;
			Crew TempCrew;

			if (Separate1[I] == "0") {
				TempCrew = new Crew();
				ParsedUnfilledCrew.Add(TempCrew);
			} else {
				Separate2 = System.Text.RegularExpressions.Regex.Split(Separate1[I], ";");

				if (Separate2.Length >= 9) {
					TempCrew = new Crew();

					TempCrew.AdminName = Menus.Profanity(Menus.NUnEscapeURL(Separate2[0]));
					TempCrew.Name = Menus.Profanity(Menus.NUnEscapeURL(Separate2[1]));
					// Only the member count is sent, so Members is allocated at that length,
					// clamped to the limit, and its Length serves as the count; the elements stay
					// null.
					TempCrew.Members = new CrewMember[Mathf.Clamp(int.Parse(Separate2[2]), 0, CrewMembersLimit)];
					TempCrew.Icon = Mathf.Clamp(int.Parse(Separate2[3]), 0, CrewIcons.Count - 1);
					TempCrew.Tag = Menus.NUnEscapeURL(Separate2[4]);
					TempCrew.Motto = Menus.NUnEscapeURL(Separate2[5]);
					TempCrew.ID = int.Parse(Separate2[6]);

					if (Separate2[7] == "1")
						TempCrew.IsPrivate = true;

					// The last field packs weekly and career values separated by a comma.
					string[] Separate3 = System.Text.RegularExpressions.Regex.Split(Separate2[8], ",");

					TempCrew.Weekly = int.Parse(Separate3[0]);
					TempCrew.Career = int.Parse(Separate3[1]);

					ParsedUnfilledCrew.Add(TempCrew);
				} else {
					return false;
				}

			}
		}

		if (ParsedUnfilledCrew.Count > 0) {
			return true;
		} else {
			return false;
		}
	}
	/// <summary>
	/// Handles a request failure: it cancels any pending cost, hides the crew menus, shows a
	/// generic error and sets the crew button and board timers to 55. CrewFormatError does the same
	/// but appends its code to the popup.
	/// </summary>
	public virtual void CrewConnectionError() {
		Debug.Log("CrewConnectionError()");

		NeedToSubtractCost = false;

		CrewLoadingWheel.SetActive(false);
		CrewOutMenu.SetActive(false);
		CrewInMenu.SetActive(false);

		Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ".");

		TimeSinceLastCrewButton = 55;

		LastConquestBoardUpdate = 55;
		LastCareerBoardUpdate = 55;
	}
	/// <summary>
	/// Codes used in this code: "0" for an unparsable crew list, "1" for an unparsable own-crew
	/// record, "2" for a bad search reply and "3" for an unknown join reply.
	/// </summary>
	public virtual void CrewFormatError(string ErrorCode) {
		NeedToSubtractCost = false;

		CrewLoadingWheel.SetActive(false);

		CrewOutMenu.SetActive(false);
		CrewInMenu.SetActive(false);

		Menu.Popup(Loc.L("Error") + ". " + Loc.L("TryLater") + ". (" + ErrorCode + ")");

		TimeSinceLastCrewButton = 55;

		LastConquestBoardUpdate = 55;
		LastCareerBoardUpdate = 55;
	}
	public virtual void GainedCrewUpgrade() {
		Saver.Set("UnlockedCrew", true);

		StartCoroutine(CheckCrew());
	}
	/// <summary>
	/// Marks the chosen tab as non-interactable and the rest as interactable. Category 0 shows the
	/// join menu; category 1 resets and shows the create menu. Other values only update the tabs.
	/// </summary>
	public virtual void ChangeNotInCrewCategory(int Cat) {
		CrewCategory = Cat;

		for (int I = 0; I < CrewOutTabs.Length; I++) {
			if (I == Cat) {
				CrewOutTabs[I].interactable = false;
			} else {
				CrewOutTabs[I].interactable = true;
			}
		}

		if (Cat == 0) {
			CrewCreateMenu.SetActive(false);
			CrewJoinMenu.SetActive(true);
		} else if (Cat == 1) {
			CrewCreateReset();

			CrewCreateMenu.SetActive(true);
			CrewJoinMenu.SetActive(false);
		}
	}
	/// <summary>
	/// Hides all three in-crew panels and stops the chat refresh before opening the chosen
	/// category. This keeps the chat from polling while another tab is shown. Categories 2 and 3
	/// open the boards with 0 and 1 as the argument.
	/// </summary>
	public virtual void ChangeInCrewCategory(int Cat) {
		InCrewCategory = Cat;

		for (int I = 0; I < CrewInTabs.Length; I++) {
			if (I == Cat) {
				CrewInTabs[I].interactable = false;
			} else {
				CrewInTabs[I].interactable = true;
			}
		}

		CrewMineMenu.SetActive(false);
		CrewBoardsMenu.SetActive(false);
		CrewChatMenu.SetActive(false);

		StopCoroutine("ChatRefresh");

		if (Cat == 0) {
			CrewMineMenu.SetActive(true);
		} else if (Cat == 1) {
			StartCoroutine(CheckChat());
		} else if (Cat == 2) {
			StartCoroutine(CrewBoards(0));
		} else if (Cat == 3) {
			StartCoroutine(CrewBoards(1));
		}
	}

	/// <summary>
	/// Asks the server for this device's crew. A reply of "0" means no crew and shows the join and
	/// create menu; any other reply is parsed and fills the crew panel. A parse failure reports
	/// format error 1, and a request error reports a connection error.
	/// </summary>
	public virtual IEnumerator LegacyCheckCrew() {
		string UserID = Settings.DeviceID;

		WWWForm form = new WWWForm();

		form.AddField("DeviceID", UserID);

		WWW Call = new WWW("https://evbebex.com/System/" + App.SystemName + "/CheckCrew.php", form);

		yield return Call;

		if (string.IsNullOrEmpty(Call.error)) {
			if (Call.text == "0") {
				CrewLoadingWheel.SetActive(false);
				CrewOutMenu.SetActive(true);
			} else {
				if (ParseYourCrew(Call.text)) {
					CrewLoadingWheel.SetActive(false);
					CrewInMenu.SetActive(true);

					CrewMineIcon.sprite = CrewIcons[YourCrew.Icon];
					CrewMineTag.text = YourCrew.Tag;
					CrewMineName.text = YourCrew.Name;

					string Message = "\"" + YourCrew.Motto + "\"";

					if (YourCrew.Motto == "") {
						Message = "";
					}

					// Integer division passes 0 while the crew is below the member limit and 1
					// once it is exactly full.
					CrewMineMessage.text = GetCrewCategoryText(YourCrew.Members.Length / CrewMembersLimit) + " " + "<color=\"blue\">:</color>" + " " + Message;
					CrewMineMessage2.text = CrewMineMessage.text;
					CrewMineWeekly.text = YourCrew.Weekly.ToString() + CrewSuffix;
					CrewMineCareer.text = YourCrew.Career.ToString() + CrewSuffix;
					CrewAdmin.text = YourCrew.AdminName;
					CrewMineDescription.text = YourCrew.FoundingDate;

					CrewSetMessageCard(YourCrew.Tag, YourCrew.Name, CrewMineMessage.text, YourCrew.Members.Length + "/" + CrewMembersLimit, CrewMineWeekly.text, CrewMineCareer.text);
				} else {
					CrewFormatError("1");
				}
			}
		} else {
			CrewConnectionError();
		}
	}
	/// <summary>
	/// Credits weekly and career progress to the crew and sends it to the server, signed by a hash.
	/// The hash combines the device ID, the signed mission progress, the comma-joined keys of
	/// online players, the escaped player name, three times (weekly + career + 7) and the saved
	/// secret.
	/// </summary>
	public virtual void CrewReport(int WeeklyEarned, int CareerEarned) {
		int Direction = 1;
		if (YouPushedIt) Direction = -1;

		string AllPlayerNames = "";

		for (int I = 0; I < Menus.OnlinePlayers.Count; I++) {
			if (I != 0) AllPlayerNames += ",";
			AllPlayerNames += Menus.OnlinePlayers[I].Key;
		}

		// Progress is sent as a rounded percentage, negated when you pushed the button; for
		// example, 0.734 becomes 73, or -73 if you pushed.
		int SignedProgress = (int)(Direction * Mathf.Round(MissionProgress * 100));

		string HashKey = Menus.Hash(Menus.Hash("SALT_1" + Settings.DeviceID + "SALT_2" + SignedProgress + "SALT_3" + AllPlayerNames) + "SALT_4" + Menus.Hash(Menus.NEscapeURL(Menus.PlayerName) + "SALT_5" + (3 * (WeeklyEarned + CareerEarned + 7)) + Saver.Get("Secret")));

		WWWForm form = new WWWForm();

		form.AddField("DeviceID", Settings.DeviceID);
		form.AddField("PlayerName", Menus.NEscapeURL(Menus.PlayerName));
		form.AddField("Progress", WeeklyEarned.ToString());
		form.AddField("Progress2", CareerEarned.ToString());
		form.AddField("Secret", Saver.Get("Secret"));
		form.AddField("MissionProgress", SignedProgress.ToString());
		form.AddField("KeyList", AllPlayerNames);
		form.AddField("scra", HashKey);

		// The local totals are updated before the message is sent, independent of any reply.
		AddWeekly(WeeklyEarned);
		AddCareer(CareerEarned);

		Menu.SendMessage("CrewAdvance", form);
	}
	public virtual void CrewAdvanceFailed(string Temp) {
	}
	/// <summary>
	/// true resends the stored ReReport amounts; false only marks the advance warning as seen for
	/// this session.
	/// </summary>
	public virtual void CrewReReport(bool Which) {
		if (Which) {
			CrewReport(ReReportWeekly, ReReportCareer);
		} else {
			SeenCrewAdvanceWarningThisSession = true;
		}
	}
	/// <summary>
	/// Fetches the list of joinable crews. An empty reply shows a popup and the empty menu. A
	/// parsed reply resets the search controls and lists the crews; an unparsable one reports
	/// format error 0.
	/// </summary>
	public virtual IEnumerator CrewUnfilled() {
		WWW Call = new WWW("https://evbebex.com/System/" + App.SystemName + "/CrewUnfilled.php");

		yield return Call;

		if (string.IsNullOrEmpty(Call.error)) {
			if (Call.text == "") {
				Menu.Popup("No available teams. Create your own!");

				CrewSearchButton.interactable = false;
				CrewSearchCancelButton.interactable = false;
				CrewSearchInput.text = "";

				CrewLoadingWheel.SetActive(false);
				CrewOutMenu.SetActive(true);
			} else if (ParseUnfilled(Call.text)) {
				CrewSearchButton.interactable = false;
				CrewSearchCancelButton.interactable = false;
				CrewSearchInput.text = "";

				ListJoinableCrews(ParsedUnfilledCrew, false);
			} else {
				CrewFormatError("0");
			}
		} else {
			CrewConnectionError();
		}
	}
	/// <summary>
	/// Looks up a crew by the typed invite code. A reply of "0" shows a not-found popup and returns
	/// to the unfilled list; a parsed reply is listed as a search result.
	/// </summary>
	public virtual IEnumerator SearchCrew() {
		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);

		CrewSearchButton.interactable = false;

		string InviteCode = CrewSearchInput.text;

		WWWForm Form = new WWWForm();

		Form.AddField("InviteCode", InviteCode);

		WWW Call = new WWW("https://evbebex.com/System/" + App.SystemName + "/CrewSearch.php", Form);

		yield return Call;

		if (string.IsNullOrEmpty(Call.error)) {
			if (Call.text == "0") {
				Menu.Popup(Loc.L("NoCode"));

				CrewSearchButton.interactable = false;

				ListJoinableCrews(UnfilledCrews, false);
			} else if (ParseUnfilled(Call.text)) {
				CrewSearchButton.interactable = false;

				ListJoinableCrews(ParsedUnfilledCrew, true);
			} else {
				CrewFormatError("2");
			}
		} else {
			CrewConnectionError();
		}
	}
	/// <summary>
	/// Clears the search and shows the unfilled list again.
	/// </summary>
	public virtual void SearchCrewCancel() {
		CrewSearchButton.interactable = false;
		CrewSearchCancelButton.interactable = false;
		CrewSearchInput.text = "";

		ListJoinableCrews(UnfilledCrews, false);
	}
	/// <summary>
	/// Filters the input through KeyboardLetNum. Cancel is enabled when there is text or search
	/// results are showing. Search is enabled only at exactly 8 characters; for example, 7
	/// characters keep it off.
	/// </summary>
	public virtual void CrewCheckSearchCode() {
		CrewSearchInput.text = Menu.KeyboardLetNum(CrewSearchInput.text);

		if (CrewSearchInput.text.Length > 0 || ViewingSearchResults) {
			CrewSearchCancelButton.interactable = true;
		} else {
			CrewSearchCancelButton.interactable = false;
		}

		if (CrewSearchInput.text.Length == 8) {
			CrewSearchButton.interactable = true;
		} else {
			CrewSearchButton.interactable = false;
		}
	}
	/// <summary>
	/// Shows the join menu and fills one row per crew, hiding extra rows. A null or empty list
	/// returns right after showing the menu, leaving the previous lists and rows in place. The
	/// given list becomes ListedCrews and is also kept as either the search results or the unfilled
	/// list, for later restores.
	/// </summary>
	public virtual void ListJoinableCrews(List<Crew> Crews, bool IsSearchResult) {
		CrewLoadingWheel.SetActive(false);
		CrewOutMenu.SetActive(true);

		if (Crews == null || Crews.Count == 0)
			return;

		ListedCrews = Crews;

		if (IsSearchResult) {
			ViewingSearchResults = true;
			SearchedCrews = Crews;
		} else {
			ViewingSearchResults = false;
			UnfilledCrews = Crews;
		}

		for (int I = 0; I < JoinCrewRows.Length; I++) {
			if (I < Crews.Count) {
				JoinCrewRows[I].SetActive(true);

				string MottoStart = "";
				string MottoEnd = "";

				// The motto is wrapped in quotes after a dash only when it is not empty.
				if (Crews[I].Motto != "") {
					MottoStart = " - \"";
					MottoEnd = "\"";
				}

				JoinCrewTops[I].text = "(" + Crews[I].Tag + ") " + Loc.L("Captain") + " " + Crews[I].AdminName + MottoStart + Crews[I].Motto + MottoEnd;
				JoinCrewTops2[I].text = JoinCrewTops[I].text;

				JoinCrewNames[I].text = Crews[I].Name;
				JoinCrewCareer[I].text = Crews[I].Career.ToString();
				JoinCrewWeekly[I].text = Crews[I].Weekly.ToString();
				JoinCrewMembers[I].text = Crews[I].Members.Length.ToString() + "/20";

				JoinCrewIcons[I].sprite = CrewIcons[Crews[I].Icon];

				JoinCrewTags[I].text = Crews[I].Tag;
			} else {
				JoinCrewRows[I].SetActive(false);
			}
		}

		// Restarting by name ensures only one motto scroller runs for the new rows.
		StopCoroutine("ScrollCrewJoinMottos");
		StartCoroutine("ScrollCrewJoinMottos");
	}
	/// <summary>
	/// Gives long header texts a display queue, one row at a time, first for JoinCrewTops and then
	/// for JoinCrewTops2. Texts longer than 41 characters are split into a 40-character head and
	/// then 29-character pieces. For example, a length-100 text gives pieces at 0–39, 40–68 and
	/// 69–97, plus the remaining 2 characters. Shorter texts are kept whole, except the first row
	/// of search results, which is hidden.
	/// </summary>
	public virtual IEnumerator LegacyScrollCrewJoinMottos() {
		float[] Counters = new float[2];
		Text MottoText = null;
		int I;

		for (int WhichMessage = 0; WhichMessage < 2; WhichMessage++) {
			//Reset counters
			for (I = 0; I < Counters.Length; I++) {
				Counters[I] = 0;
			}

			//Sparse data
			string[,] AllMessages = new string[JoinCrewTops.Length, 100];

			for (int RowIndex = 0; RowIndex < ListedCrews.Count; RowIndex++) {
				if (WhichMessage == 0) {
					MottoText = JoinCrewTops[RowIndex];
				} else {
					MottoText = JoinCrewTops2[RowIndex];
				}

				if (MottoText.text.Length > 41) {
					AllMessages[RowIndex, 0] = MottoText.text.Substring(0, 40);

					for (int J = 0; J < 99; J++) {
						if (MottoText.text.Length >= (39 + (J + 1) * 29 + 1)) {
							AllMessages[RowIndex, J + 1] = MottoText.text.Substring(39 + J * 29 + 1, 39 + (J + 1) * 29 - (39 + J * 29 + 1) + 1);
						} else {
							if (MottoText.text.Length > 39 + J * 29 + 1)
								AllMessages[RowIndex, J + 1] = MottoText.text.Substring(39 + J * 29 + 1);
							break;
						}
					}
				} else {
					if (WhichMessage == 0 && ViewingSearchResults && RowIndex == 0) {
						MottoText.gameObject.SetActive(false);

						continue;
					} else {
						MottoText.gameObject.SetActive(true);

						AllMessages[RowIndex, 0] = MottoText.text;
					}
				}
			}

			bool StillCounting = false;

			while (true) {
				//Display
				for (I = 0; I < ListedCrews.Count; I++) {
					MottoText = WhichMessage == 0 ? JoinCrewTops[I] : JoinCrewTops2[I];
					if (AllMessages[I, 0] != null) {
						MottoText.gameObject.SetActive(true);

						if (WhichMessage == 0) {
							JoinCrewTops[I].text = AllMessages[I, IndexOfArray];
						} else {
							JoinCrewTops2[I].text = AllMessages[I, IndexOfArray];
						}
					} else {
						if (WhichMessage == 0 && ViewingSearchResults && I == 0) {
							MottoText.gameObject.SetActive(false);
							continue;
						}
						MottoText.text = "";
					}
				}

				I = 0;
				while (true) {
					if (I >= JoinCrewTops.Length) break;

					if (WhichMessage == 0) {
						MottoText = JoinCrewTops[I];
					} else {
						MottoText = JoinCrewTops2[I];
					}

					if (AllMessages[I, 0] != null) {
						//Clears so the next element in the AllMessages queue (whose index would never be recorded at first) won't get set as nothing
						bool[] Contained = new bool[20];

						for (int J = 0; J < 20; J++) {
							if (AllMessages[I, J] != null) {
								if (MottoText.text == AllMessages[I, J]) {
									Contained[J] = true;
								}
							}
						}

						for (int J = 0; J < 20; J++) {
							if (AllMessages[I, J] != null) {
								if (MottoText.text == AllMessages[I, J]) {
									if ((J - 1) >= 0) {
										if (AllMessages[I, J - 1] != null) {
											if (Contained[J - 1] == false) {
												MottoText.text = AllMessages[I, J - 1];
												break;
											}
										} else {

											MottoText.text = AllMessages[I, J];
											break;
										}
									} else {
										MottoText.text = AllMessages[I, J];
										break;
									}
								}
							}
						}
					}
					I++;
				}

				//Proceed
				StillCounting = false;

				// Both counters gain half the frame time, so they reach 1 together after about 2
				// seconds. Each row's queue is then shifted left by one. Since no counter is still
				// below 1 on that frame, this message pass ends.
				for (int J2 = 0; J2 < Counters.Length; J2++) {
					Counters[J2] += Time.deltaTime * (1f / 2);

					if (Counters[J2] < 1) {
						StillCounting = true;
					} else {
						Counters[J2] -= 1;

						for (int L = 0; L < ListedCrews.Count; L++) {
							for (int M = 1; M < AllMessages.Length / 2 + 1; M++) {
								AllMessages[L, M - 1] = AllMessages[L, M];
								if (AllMessages[L, M] == null) break;
							}
						}
					}
				}

				if (StillCounting == false)
					break;

				yield return null;
			}
		}
	}
	/// <summary>
	/// Sends the selected crew's invite code with the device ID. The join buttons are disabled
	/// while waiting. "0" means code not found and "2" means the crew is full; both redisplay the
	/// list that was being viewed. "1" saves and reloads the player's crew, and any other reply
	/// reports format error 3.
	/// </summary>
	public virtual IEnumerator LegacyJoinCrew(int Index) {
		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);

		for (int I = 0; I < JoinCrewButtons.Length; I++) {
			JoinCrewButtons[I].interactable = false;
		}

		string InviteCode = ListedCrews[Index].InviteCode;

		string UserID = Settings.DeviceID;

		WWWForm form = new WWWForm();

		form.AddField("InviteCode", InviteCode);

		form.AddField("DeviceID", UserID);

		WWW Call = new WWW("https://evbebex.com/System/" + App.SystemName + "/JoinCrew.php", form);

		yield return Call;

		if (string.IsNullOrEmpty(Call.error)) {
			if (Call.text == "0") {
				Menu.Popup(Loc.L("NoCode"));

				ListJoinableCrews(ViewingSearchResults ? SearchedCrews : UnfilledCrews, ViewingSearchResults);
			} else if (Call.text == "1") {
				Saver.Save();

				Menu.Popup(Loc.L("JoinedSuccessfully"));

				StartCoroutine("CheckCrew");
			} else if (Call.text == "2") {
				Menu.Popup(Loc.L("FullCrew"));

				ListJoinableCrews(ViewingSearchResults ? SearchedCrews : UnfilledCrews, ViewingSearchResults);
			} else {
				CrewFormatError("3");
			}
		} else {
			CrewConnectionError();
		}
	}
	public virtual void JoinCrewButton(int Index) {
		StartCoroutine(JoinCrew(Index));
	}
	/// <summary>
	/// Creates a crew with a 3-character tag, upper-cased, and a name; an empty name falls back to
	/// the player name. On a parsed reply the panel is filled as in LegacyCheckCrew. Whenever
	/// finishedSuccess stays false, the rename and cancel buttons are re-enabled at the end,
	/// whether the tag was invalid, the name was rejected or the request failed.
	/// </summary>
	public virtual IEnumerator LegacyCrewCreate() {
		bool finishedSuccess = false;

		IngameCrewSetupRename.interactable = false;
		IngameCrewSetupCancel.interactable = false;

		CrewSetupRename.Input.interactable = false;

		CrewOutMenu.SetActive(false);
		CrewLoadingWheel.SetActive(true);

		string Tag = CrewSetupRename.TranslatedText;

		CrewSetupRename.Input.interactable = true;

		if (Tag.Length == 3) {
			string Name = CrewCreateName.text;

			if (Name == "") {
				Name = Menus.PlayerName;
			}

			string UserID = Settings.DeviceID;

			WWWForm form = new WWWForm();

			form.AddField("Tag", Menus.NEscapeURL(Tag.ToUpper()));

			form.AddField("Name", Menus.NEscapeURL(Name));

			form.AddField("DeviceID", UserID);

			WWW Call = new WWW("https://evbebex.com/System/" + App.SystemName + "/CrewCreate.php", form);

			yield return Call;

			if (string.IsNullOrEmpty(Call.error)) {
				if (Call.text == "0") {
					CrewOutMenu.SetActive(true);
					Menu.Popup(Loc.L("NamesInvalid"));
				} else {
					if (ParseYourCrew(Call.text)) {
						IngameCrewSetupCancel.interactable = false;
						IngameCrewSetupRename.interactable = false;
						CrewInMenu.SetActive(true);

						CrewMineIcon.sprite = CrewIcons[YourCrew.Icon];
						CrewMineTag.text = YourCrew.Tag;
						CrewMineName.text = YourCrew.Name;

						string Message = "\"" + YourCrew.Motto + "\"";

						if (YourCrew.Motto == "") {
							Message = "";
						}

						CrewMineMessage.text = GetCrewCategoryText(YourCrew.Members.Length / CrewMembersLimit) + " " + "<color=\"blue\">:</color>" + " " + Message;
						CrewMineMessage2.text = CrewMineMessage.text;
						CrewMineWeekly.text = YourCrew.Weekly.ToString() + CrewSuffix;
						CrewMineCareer.text = YourCrew.Career.ToString() + CrewSuffix;
						CrewAdmin.text = YourCrew.AdminName;
						CrewMineDescription.text = YourCrew.FoundingDate;

						CrewSetMessageCard(YourCrew.Tag, YourCrew.Name, CrewMineMessage.text, YourCrew.Members.Length + "/" + CrewMembersLimit, CrewMineWeekly.text, CrewMineCareer.text);

						finishedSuccess = true;
					} else {
						CrewFormatError("1");
					}
				}
			} else {
				CrewConnectionError();
			}


		} else {
			CrewOutMenu.SetActive(true);
			Menu.Popup(Loc.L("NamesInvalid"));
		}

		// The loading wheel is hidden on every path, including the ones where an error handler
		// already hid it.
		CrewLoadingWheel.SetActive(false);

		if (!finishedSuccess) {
			IngameCrewSetupRename.interactable = true;
			IngameCrewSetupCancel.interactable = true;
		}
	}
}
