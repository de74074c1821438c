/*
 * Drives the out-of-match screens of Game and the entry points of its longer coroutines. Each
 * coroutine method builds a fresh generator bound to this Game and returns its enumerator, so
 * every StartCoroutine run keeps its own state. The character and gun screens wrap the requested
 * index, swap a preview model and set stat bars and unlock buttons from the cost arrays that
 * UpdateUnlockCosts fills, so that method has to run before either screen opens. Score, store and
 * settings views read their values from Saver and Menus.Tune. AddCrewMenus clones the crew rows
 * into parallel arrays, one slot per row, while ParseCrews turns a boards reply into Crews and
 * YourCrewRank.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public partial class Game : MonoBehaviour
{
	// Used only by the plain copies of coroutines that run through their generator classes.
	Text CrewAdmin;
	LocalizedInputField CrewSetupRename;
	Button IngameCrewSetupRename;
	Button IngameCrewSetupCancel;
	Button[] JoinCrewButtons;
	int IndexOfArray;
	Text CrewBoardsTitle;
	int CrewBoardRefreshDelay = 60;
	/// <summary>
	/// Filled by ParseCrews with the top list followed by the list around your crew; it keeps its
	/// old contents when a parse fails early.
	/// </summary>
	List<Crew> Crews;
	/// <summary>
	/// Set from the third part of a boards reply; int.TryParse leaves it 0 when that part is not a
	/// number.
	/// </summary>
	int YourCrewRank;
	GameObject CountdownSequence;
	Text CountdownText;
	Image CountdownBack;
	AudioSource CountdownSource;
	AudioSource CountdownSource2;
	AudioSource CountdownSource3;
	Transform TimeBarVisuals;
	Material EmptyTimerMat;
	Material FullTimerMat;
	bool GameCounting;
	AudioSource SelfDestructedSource;
	AudioSource DistantAlarmSource;
	AudioSource BoomSource;
	GameObject Destroyed;

	#region Coroutines run through their generator classes

	/// <summary>
	/// Each of these methods makes a new generator on every call, so starting the same coroutine
	/// twice gives two independent runs rather than one shared enumerator.
	/// </summary>
	public virtual IEnumerator StartCountdown()
	{
		return new StartCountdownGenerator(this).GetEnumerator();
	}

	/// <summary>
	/// The player index travels through the generator into the enumerator it creates.
	/// </summary>
	public virtual IEnumerator Destruct(int PlayerIndex)
	{
		return new DestructGenerator(PlayerIndex, this).GetEnumerator();
	}

	public virtual IEnumerator CheckCrew()
	{
		return new CheckCrewGenerator(this).GetEnumerator();
	}

	public virtual IEnumerator ScrollCrewJoinMottos()
	{
		return new CrewTopsScrollGenerator(this).GetEnumerator();
	}

	public virtual IEnumerator JoinCrew(int Index)
	{
		return new JoinCrewGenerator(Index, this).GetEnumerator();
	}

	public virtual IEnumerator CrewCreate()
	{
		return new CreateCrewGenerator(this).GetEnumerator();
	}

	public virtual IEnumerator CheckChat()
	{
		return new CheckChatGenerator(this).GetEnumerator();
	}

	public virtual IEnumerator CrewSendMessage()
	{
		return new SendChatGenerator(this).GetEnumerator();
	}

	public virtual IEnumerator CrewBoards(int List)
	{
		return new CrewBoardsGenerator(List, this).GetEnumerator();
	}

	internal sealed partial class DestructGenerator
	{
		internal int playerIndex;

		internal Game self;

		public DestructGenerator(int PlayerIndex, Game self_)
		{
			playerIndex = PlayerIndex;
			self = self_;
		}

		/// <summary>
		/// A new DestructEnumerator per call keeps the timers and poses of one run apart from any
		/// other run.
		/// </summary>
		public override IEnumerator<YieldInstruction> GetEnumerator()
		{
			return new DestructEnumerator(playerIndex, self);
		}

		internal sealed partial class DestructEnumerator
		{
			/// <summary>
			/// Everything but playerIndex and self starts at its default value and holds the
			/// sequence's state between resumptions.
			/// </summary>
			internal int index;
			internal Camera camera;
			internal float timer;
			internal bool playedSwitch;
			internal float buttonY;
			internal Quaternion fromRotation;
			internal Quaternion toRotation;
			internal Vector3 fromPosition;
			internal float flashTimer;
			internal bool playedExplosion;
			internal Vector2 shakePhase;
			internal Vector3 fromAngles;
			internal Vector2 shake;
			internal float alpha;
			internal Color color;
			internal float yaw;
			internal Vector3 buttonAngles;
			internal float cameraHeight;
			internal Vector3 cameraPosition;
			internal float pushY;
			internal Vector3 pushPosition;
			internal float releaseY;
			internal Vector3 releasePosition;
			internal int playerIndex;
			internal Game self;

			public DestructEnumerator(int PlayerIndex, Game self_)
			{
				playerIndex = PlayerIndex;
				self = self_;
			}
		}
	}

	#endregion

	#region Characters, guns, store and settings

	/// <summary>
	/// Unlock costs grow as Base + (Scalar * index) ^ Exponent and never go below 0, so the
	/// cheapest entries are free.
	/// </summary>
	public virtual void UpdateUnlockCosts()
	{
		// Worked example with Base -50, Scalar 10 and Exponent 1.5: index 0 gives -50 + 0 = -50,
		// clamped to 0 and so free; index 3 gives -50 + 30^1.5 ≈ -50 + 164.3 = 114.3, rounded to
		// 114. If the tune keys are absent, Tune returns 0 and Pow(0, 0) is 1, so every cost
		// becomes 1.
		CharacterUnlockCosts = new int[Monkeys.Length];
		for (int I = 0; I < CharacterUnlockCosts.Length; I++)
		{
			CharacterUnlockCosts[I] = (int)Mathf.Max(0, Mathf.Round(Menus.Tune("CharacterCostBase") + Mathf.Pow(Menus.Tune("CharacterCostScalar") * I, Menus.Tune("CharacterCostExponent"))));
		}
		GunUnlockCosts = new int[MonkeyGunObjects.Length];
		for (int I = 0; I < GunUnlockCosts.Length; I++)
		{
			GunUnlockCosts[I] = (int)Mathf.Max(0, Mathf.Round(Menus.Tune("GunCostBase") + Mathf.Pow(Menus.Tune("GunCostScalar") * I, Menus.Tune("GunCostExponent"))));
		}
	}

	public virtual void ShowCharacter(int Index)
	{
		// Wraps any index, negative ones too, into range, so callers can pass one past either end:
		// with 5 characters, -1 gives (-1 % 5 + 5) % 5 = 4 and 5 gives 0.
		CharacterVisible = (Index % Monkeys.Length + Monkeys.Length) % Monkeys.Length;
		CharacterMenu.SetActive(true);
		CharacterModelHolder.gameObject.SetActive(true);
		// Only one preview lives in the holder at a time; the old one is destroyed before the new
		// clone is made.
		if (CharacterModel)
		{
			Destroy(CharacterModel);
		}
		CharacterModel = ShowModel(Monkeys[CharacterVisible], CharacterModelHolder);
		// The first badge mesh is built from the saved drawing only when it does not exist yet.
		if (!BadgeMeshes[0])
		{
			SetBadgeMesh(0, Saver.Get("flag_Draw"));
		}
		AssignBadge(CharacterModel, 0, false);
		CharacterName.text = CharacterNames[CharacterVisible];
		// The recovery value feeds both the bar's x scale and the label: 0.75 fills three quarters
		// of the bar and reads "75%".
		float Recovery = GetCharacterStats(CharacterVisible, Saver.GetBoolean("ProPack"));
		ShowStat(CharacterStatBar, CharacterStatValue, Recovery, Mathf.Round(Recovery * 100) + "%");
		// The saved unlock flag is per index, such as "CharacterUnlocked3".
		ShowUnlock(CharacterUnlockCosts[CharacterVisible], "CharacterUnlocked" + CharacterVisible, CharacterUnlockButton, CharacterUnlockButtonValue, CharacterChooseButton);
	}

	public virtual void ShowGun(int Index)
	{
		GunVisible = (Index % MonkeyGunObjects.Length + MonkeyGunObjects.Length) % MonkeyGunObjects.Length;
		GunMenu.SetActive(true);
		GunModelHolder.gameObject.SetActive(true);
		if (GunModel)
		{
			Destroy(GunModel);
		}
		// Index 0 is the no-gun entry: it gets no model, only the GunNone placeholder, and
		// GunModel is left null so the next call has nothing to destroy.
		GunModel = GunVisible == 0 ? null : ShowModel(MonkeyGunObjects[GunVisible], GunModelHolder);
		GunNone.SetActive(GunVisible == 0);
		GunName.text = GunNames[GunVisible];
		// Both gun bars take their fill from the stat arrays, while the labels show times from
		// GunStunTime and GunReloadTime with an "s" suffix.
		ShowStat(GunStatBar0, GunStatValue0, GunStats0[GunVisible], GunStunTime(GunVisible) + "s");
		ShowStat(GunStatBar1, GunStatValue1, GunStats1[GunVisible], GunReloadTime(GunVisible) + "s");
		ShowUnlock(GunUnlockCosts[GunVisible], "GunUnlocked" + GunVisible, GunUnlockButton, GunUnlockButtonValue, GunChooseButton);
	}

	GameObject ShowModel(GameObject Template, Transform Holder)
	{
		// Parenting with worldPositionStays false and then zeroing position and rotation puts the
		// clone on the holder's origin, facing the holder's way; its scale stays as the
		// template's. SetActive(true) makes it visible even when the template is inactive.
		GameObject Model = Instantiate(Template);
		Model.transform.SetParent(Holder, false);
		Model.transform.localPosition = Vector3.zero;
		Model.transform.localRotation = Quaternion.identity;
		Model.SetActive(true);
		return Model;
	}

	void ShowStat(Transform Bar, Text Value, float Fill, string Label)
	{
		Vector3 Scale = Bar.localScale;
		// Only the x scale changes, so Fill 1 is the bar's full width and 0 shrinks it to nothing.
		Scale.x = Fill;
		Bar.localScale = Scale;
		Value.text = Label;
	}

	/// <summary>
	/// A free or bought entry can be chosen; any other shows its price on the unlock button.
	/// </summary>
	void ShowUnlock(int Cost, string UnlockedKey, Button Unlock, Text Price, Button Choose)
	{
		// A cost of 0 counts as unlocked whatever the saved flag says; the price text is still
		// written while its button is hidden.
		bool Unlocked = Cost == 0 || Saver.GetBoolean(UnlockedKey);
		Unlock.gameObject.SetActive(!Unlocked);
		Price.text = Cost.ToString();
		Choose.gameObject.SetActive(Unlocked);
	}

	public virtual bool EnoughGold(int Cost)
	{
		// This spends as well as checks: on success the cost is taken off at once, so callers must
		// not deduct it again. With 40 diamonds and a cost of 100 nothing is taken and the popup
		// reads "You need 60 more diamonds."
		if (Currency() >= Cost)
		{
			AddCurrency(-Cost);
			return true;
		}
		Menu.Popup("You need " + (Cost - Currency()) + " more diamonds.");
		return false;
	}

	public virtual void ShowStore()
	{
		MainMenu.SetActive(false);
		StoreMenu.SetActive(true);
		for (int I = 0; I < StoreIAPTitles.Length; I++)
		{
			// Titles read the same "TuneIAPAmount" plus index tunes that Menus.Purchased credits,
			// so a title matches what its pack pays.
			StoreIAPTitles[I].text = Mathf.Round(Menus.Tune("TuneIAPAmount" + I)) + " diamonds";
		}
		StoreIAPProPackBonus.gameObject.SetActive(Saver.GetBoolean("ProPack"));
		// Each one-time reward button is disabled once its saved flag is set.
		StoreDoubler.interactable = !Saver.GetBoolean("Doubler");
		StoreRate.interactable = !Saver.GetBoolean("HasRated");
		StoreTwitter.interactable = !Saver.GetBoolean("TwitterFollow");
		StoreFacebook.interactable = !Saver.GetBoolean("FacebookFollow");
		StoreDiamondsCounter.text = Currency().ToString();
	}

	public virtual void ShowSettings()
	{
		MainMenu.SetActive(false);
		SettingsMenu.SetActive(true);
		SettingsGyroscopeImage.sprite = Gyro.UseGyro ? SettingsGyroscopeSprite : SettingsSwipeSprite;
		SettingsGyroscopeText.text = Gyro.UseGyro ? "Gyroscope" : "Swipe";
		// The cancel marks show a disabled option: vibration's mark shows when UseVibration is
		// false, while music and sounds show theirs when muted.
		SettingsVibrationCancel.SetActive(!Guns.UseVibration);
		SettingsMusicCancel.SetActive(Menus.MuteMusic);
		SettingsSoundsCancel.SetActive(Menus.MuteSounds);
	}

	#endregion

	#region Scores, artifacts and crews

	public virtual void AddWeekly(int Amount)
	{
		// The amount can be negative; the total is saved at once and the label reads back the
		// saved value.
		Saver.Set("WeeklyRewards", Saver.GetInt("WeeklyRewards") + Amount);
		Saver.Save();
		ScoreWeekly.text = Saver.GetInt("WeeklyRewards").ToString();
		// The crew copy of the score is written only while that label exists.
		if (InCrewYourWeekly)
		{
			InCrewYourWeekly.text = ScoreWeekly.text + CrewSuffix;
		}
	}

	public virtual void AddCareer(int Amount)
	{
		Saver.Set("CareerRewards", Saver.GetInt("CareerRewards") + Amount);
		Saver.Save();
		ScoreCareer.text = Saver.GetInt("CareerRewards").ToString();
		if (InCrewYourCareer)
		{
			InCrewYourCareer.text = ScoreCareer.text + CrewSuffix;
		}
	}

	/// <summary>
	/// Shows each artifact by its best grade held by you or your crew: solid when not held,
	/// diffuse when regular, shiny with a star when shiny.
	/// </summary>
	public virtual void SetupArtifacts()
	{
		for (int I = 0; I < ArtifactUIObjects.Count; I++)
		{
			// A grade comes from your own save or your crew, whichever is higher: your 1 with your
			// crew's 2 shows shiny with its star. Any grade other than 1 or 2 shows solid.
			int Grade = Mathf.Max(Saver.GetInt("Artifact" + I), ClanOwnsArtifact(I));
			Renderer Look = ArtifactUIObjects[I].GetComponent<Renderer>();
			if (Look)
			{
				// Renderer.material gives this renderer its own material instance, so the shader
				// change touches only this artifact.
				Look.material.shader = Grade == 2 ? ArtifactShinyShader : Grade == 1 ? ArtifactDiffuseShader : ArtifactSolidShader;
			}
			// The star list may be shorter than the artifact list; artifacts past its end get no
			// star.
			if (I < ArtifactStars.Count)
			{
				ArtifactStars[I].gameObject.SetActive(Grade == 2);
			}
		}
	}

	/// <summary>
	/// Builds the rows of the join list, the boards and the member list, and the icon choices, by
	/// cloning their templates next to them.
	/// </summary>
	public virtual void AddCrewMenus()
	{
		// Ten join rows; every JoinCrew array below is indexed by the same row number.
		JoinCrewRows = new GameObject[10];
		JoinCrewTops = new Text[JoinCrewRows.Length];
		JoinCrewTops2 = new Text[JoinCrewRows.Length];
		JoinCrewNames = new Text[JoinCrewRows.Length];
		JoinCrewIcons = new Image[JoinCrewRows.Length];
		JoinCrewMembers = new Text[JoinCrewRows.Length];
		JoinCrewCareer = new Text[JoinCrewRows.Length];
		JoinCrewWeekly = new Text[JoinCrewRows.Length];
		JoinCrewTags = new Text[JoinCrewRows.Length];
		JoinCrewButtons = new Button[JoinCrewRows.Length];
		for (int I = 0; I < JoinCrewRows.Length; I++)
		{
			Transform Row = CloneRow(CrewJoinRow, "CrewJoinRow" + I);
			JoinCrewRows[I] = Row.gameObject;
			JoinCrewTops[I] = Row.Find("Top").GetComponent<Text>();
			JoinCrewTops2[I] = Row.Find("Top2").GetComponent<Text>();
			JoinCrewNames[I] = Row.Find("Name").GetComponent<Text>();
			JoinCrewIcons[I] = Row.Find("Icon").GetComponent<Image>();
			JoinCrewMembers[I] = Row.Find("Members").GetComponent<Text>();
			JoinCrewCareer[I] = Row.Find("Career").GetComponent<Text>();
			JoinCrewWeekly[I] = Row.Find("Weekly").GetComponent<Text>();
			JoinCrewTags[I] = Row.Find("Tag").GetComponent<Text>();
			JoinCrewButtons[I] = Row.GetComponent<Button>();
			// The row index is passed as an argument, so each listener keeps its own value instead
			// of the loop's last one.
			Menus.AddButtonListener(JoinCrewButtons[I], JoinCrewButton, I);
		}
		// Hiding the template after cloning leaves the clones active and only the template hidden.
		CrewJoinRow.SetActive(false);
		// Thirteen board rows, filled the same way as the join rows but without listeners.
		CrewBoardsRows = new GameObject[13];
		CrewBoardsNumbers = new Text[CrewBoardsRows.Length];
		CrewBoardsNames = new Text[CrewBoardsRows.Length];
		CrewBoardsValues = new Text[CrewBoardsRows.Length];
		CrewBoardsValueBoxes = new Image[CrewBoardsRows.Length];
		CrewBoardsIcons = new Image[CrewBoardsRows.Length];
		CrewBoardsTags = new Text[CrewBoardsRows.Length];
		for (int I = 0; I < CrewBoardsRows.Length; I++)
		{
			Transform Row = CloneRow(CrewRow, "CrewBoardsRow" + I);
			CrewBoardsRows[I] = Row.gameObject;
			CrewBoardsNumbers[I] = Row.Find("Number").GetComponent<Text>();
			CrewBoardsNames[I] = Row.Find("Name").GetComponent<Text>();
			CrewBoardsValues[I] = Row.Find("Value").GetComponent<Text>();
			CrewBoardsValueBoxes[I] = Row.Find("ValueBox").GetComponent<Image>();
			CrewBoardsIcons[I] = Row.Find("Icon").GetComponent<Image>();
			CrewBoardsTags[I] = Row.Find("Tag").GetComponent<Text>();
		}
		// One member row per allowed crew member.
		CrewMineMemberRows = new Image[CrewMembersLimit];
		CrewMineMembersNames = new Text[CrewMembersLimit];
		CrewMineMembersWeekly = new Text[CrewMembersLimit];
		CrewMineMembersCareer = new Text[CrewMembersLimit];
		for (int I = 0; I < CrewMembersLimit; I++)
		{
			Transform Row = CloneRow(CrewMineMembersRow, "CrewMineMembersRow" + I);
			CrewMineMemberRows[I] = Row.GetComponent<Image>();
			CrewMineMembersNames[I] = Row.Find("Name").GetComponent<Text>();
			CrewMineMembersWeekly[I] = Row.Find("Weekly").GetComponent<Text>();
			CrewMineMembersCareer[I] = Row.Find("Career").GetComponent<Text>();
		}
		CrewMineMembersRow.SetActive(false);
		for (int I = 0; I < CrewIcons.Count; I++)
		{
			Transform Choice = CloneRow(CrewChooseIconButton, "CrewChooseIcon" + I);
			Choice.GetComponent<Image>().sprite = CrewIcons[I];
			// The choice's index is the index into CrewIcons that CrewChooseIconSelect receives.
			Menus.AddButtonListener(Choice.GetComponent<Button>(), CrewChooseIconSelect, I);
		}
		CrewChooseIconButton.SetActive(false);
	}

	Transform CloneRow(GameObject Template, string Name)
	{
		GameObject Row = Instantiate(Template);
		// SetParent keeps the world pose, so the local scale is reset to one afterwards; the clone
		// becomes the parent's last child. Each clone is named after its role with its index at
		// the end, the form Menus.Begins and Trim read back from a pressed button's name.
		Row.transform.SetParent(Template.transform.parent);
		Row.transform.localScale = Vector3.one;
		Row.name = Name;
		return Row.transform;
	}

	/// <summary>
	/// The crew's category by how full it is: 0 while it recruits, 1 once it is full.
	/// </summary>
	public virtual string GetCrewCategoryText(int Category)
	{
		// Any category other than 0 reads "Full".
		return Category == 0 ? "Recruiting" : "Full";
	}

	public virtual void CrewSetMessageCard(string Tag, string Name, string Message, string Members, string Weekly, string Career)
	{
		CrewMineTag.text = Tag;
		CrewMineName.text = Name;
		CrewMineMessage.text = Message;
		// The message is written to both message labels.
		CrewMineMessage2.text = Message;
		CrewMineMembersValue.text = Members;
		CrewMineWeekly.text = Weekly;
		CrewMineCareer.text = Career;
	}

	/// <summary>
	/// Reads a boards reply: the top list and the list around your crew (yours first, then the
	/// ones above and below it), split by '`', then your crew's rank.
	/// </summary>
	public virtual bool ParseCrews(string Data, int Board)
	{
		// Example: "T`N`7" splits into the top part T, the nearby part N and the rank "7". Fewer
		// than three parts fail before anything is changed.
		string[] Parts = Regex.Split(Data, "`");
		if (Parts.Length < 3 || !ParseUnfilled(Parts[1]))
		{
			return false;
		}
		// The nearby part is parsed first and held here before ParseUnfilled fills
		// ParsedUnfilledCrew again with the top part.
		List<Crew> Nearby = ParsedUnfilledCrew;
		if (!ParseUnfilled(Parts[0]))
		{
			return false;
		}
		Crews = ParsedUnfilledCrew;
		if (Nearby.Count > 1)
		{
			// Swaps only the first two entries: [yours, above, below] becomes [above, yours,
			// below], putting your crew between its neighbours. With one entry nothing moves.
			Nearby.Reverse(0, 2);
		}
		Crews.AddRange(Nearby);
		// A rank that is not a number returns false with YourCrewRank set to 0, although Crews has
		// already been replaced.
		return int.TryParse(Parts[2], out YourCrewRank);
	}

	#endregion
}
