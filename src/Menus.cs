/*
 * Awake resets the static state shared with Guns, Gyro and Game, loads the tunes and hooks every
 * scene button to queue its own name. Each frame CheckButtons copies the touches into the static
 * Touches array and sends each queued name to the scripts on this object, whose handlers match it
 * with Begins and read its number with Trim. Popups wait in a queue and show one at a time; text
 * input filters every change. In matchmaking each player record, the local one included, goes
 * through the same parser into OnlinePlayers, and their seeds add up to RandomSeed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using AdsService;
using SocialService;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The menu controller on "Camera": button routing, popups and text input, fades, tuning,
/// experience, matchmaking and peer messages, scores, store, ads and sharing links.
/// </summary>
public class Menus : MonoBehaviour
{
	public Canvas UICanvas;
	public GameObject PopupMenu;
	public Text PopupText;
	public Button PopupOK;
	public Button PopupYes;
	public Button PopupNo;
	public GameObject TextInputMenu;
	public Text TextInputTitle;
	public InputField TextInputField;
	public Button TextInputOK;
	public Image FadeImage;
	public Image FadeLightImage;

	/// <summary>
	/// A player's position in this list is their seat index for the whole match; YourIndex points
	/// at the local player.
	/// </summary>
	public static List<OnlinePlayer> OnlinePlayers = new List<OnlinePlayer>();
	public static int YourIndex;
	/// <summary>
	/// "k" followed by five digits, 10000 to 99999, made fresh for each match found.
	/// </summary>
	public static string MyKey = string.Empty;
	/// <summary>
	/// The sum of every seated player's seed; addition ignores order, so peers holding the same
	/// players get the same seed.
	/// </summary>
	public static int RandomSeed;
	public static bool GameEnded;
	public static bool WonIt;
	public static bool WantToWatchRewardedVideo;
	public static bool Banned;
	/// <summary>
	/// Rebuilt in every CheckButtons call, so readers see only the current frame's touches.
	/// </summary>
	public static CustomTouch[] Touches = new CustomTouch[0];
	public static Canvas MainCanvas;

	public string GCName;
	public int NeedGCWindow;

	const string Site = "http://studio.example/";
	/// <summary>
	/// A missing numeric tune reads as 0; text tunes live apart in TuneTexts and Tune never reads
	/// them.
	/// </summary>
	static Dictionary<string, float> Tunes = new Dictionary<string, float>();
	static Dictionary<string, string> TuneTexts = new Dictionary<string, string>();
	/// <summary>
	/// Masked by Profanity as whole words, ignoring case.
	/// </summary>
	static string[] BlockedWords = { "damn", "hell", "crap" };

	class PopupRequest
	{
		public string Text;
		public Action OnClose;
		public Action<bool> OnChoice;
		public float Delay;
	}

	Game game;
	/// <summary>
	/// Button callbacks only queue names; they are handled in order inside CheckButtons.
	/// </summary>
	Queue<string> PressedButtons = new Queue<string>();
	/// <summary>
	/// The name now being sent out; Begins and Trim read it from inside the handlers.
	/// </summary>
	string CurrentButton = string.Empty;
	/// <summary>
	/// Set by the last successful Begins and used by Trim as the length to skip.
	/// </summary>
	string MatchedPrefix = string.Empty;
	Queue<PopupRequest> Popups = new Queue<PopupRequest>();
	PopupRequest CurrentPopup;
	Func<string, string> InputFilter;
	Action<string> InputSubmit;
	int InputMinimum;
	int InputMaximum;
	/// <summary>
	/// Kept from GameCenterInviteFriend until the match starts; the wait for players ends when
	/// MatchPlayers are seated.
	/// </summary>
	int MatchMode;
	int MatchPlayers;
	bool FreshInstall;
	/// <summary>
	/// The camera pose at Awake, restored when LoadGame returns to the menu.
	/// </summary>
	Vector3 MenuPosition;
	Quaternion MenuRotation;
	float MenuFieldOfView;

	public virtual void Awake()
	{
		game = GetComponent<Game>();
		App.menu = this;
		MainCanvas = UICanvas;
		// Statics outlive a scene reload, so the player list, touches and match flag start over
		// here.
		OnlinePlayers = new List<OnlinePlayer>();
		Touches = new CustomTouch[0];
		GameEnded = false;
		// Both tune tables are emptied before InitializeTune fills them again.
		Tunes.Clear();
		TuneTexts.Clear();
		game.InitializeTune();
		MenuPosition = transform.position;
		MenuRotation = transform.rotation;
		MenuFieldOfView = GetComponent<Camera>().fieldOfView;
		FreshInstall = !Saver.GetBoolean("LaunchedBefore");
		// Every button in the scene reports its name; CheckButtons hands the names on.
		foreach (Button Pressable in FindObjectsOfType<Button>(true))
		{
			// Only buttons existing at this point, inactive ones included, are hooked; the local
			// copy gives each delegate its own button.
			Button Source = Pressable;
			Source.onClick.AddListener(delegate { PressedButtons.Enqueue(Source.gameObject.name); });
		}
		TextInputField.onValueChanged.AddListener(TextInputChanged);
		if (GameCenterPlugin.Authenticate())
		{
			GCName = GameCenterPlugin.LocalAlias;
			// The first signed-in name is kept; later names do not replace it.
			if (Saver.Get("GameCenterName") == string.Empty)
			{
				Saver.Set("GameCenterName", GCName);
			}
			// A returning signed-in player gets the second sign-in report on the next launch.
			if (Saver.Get("GameCenterReport") == "1")
			{
				Saver.Set("GameCenterReport", "0");
			}
		}
	}

	public virtual void Start()
	{
		// Both loops run on the Game component, so they stop with it.
		game.StartCoroutine(game.Tick());
		game.StartCoroutine(game.BlastNameCheck());
		if (FreshInstall)
		{
			// Only a first launch tries to restore stats.
			StartCoroutine(RestoreStats());
		}
	}

	IEnumerator RestoreStats()
	{
		// Waits for the login coroutine to finish before reading what it loaded.
		yield return game.StartCoroutine(game.CheckDevLogin());
		if (game.firstLoadDone)
		{
			// Adds the difference so the balance equals the saved GoldScore: with 500 saved and 0
			// held it adds 500; with more held it subtracts.
			game.AddCurrency(Saver.GetInt("GoldScore") - game.Currency());
			game.AddXP(0);
		}
	}

	#region Buttons

	/// <summary>
	/// Runs first in every game frame: takes this frame's touches and hands each pressed button's
	/// name to the scripts on this object.
	/// </summary>
	public virtual void CheckButtons()
	{
		Touch[] Current = Input.touches;
		// Only position and phase are copied from each touch.
		Touches = new CustomTouch[Current.Length];
		for (int I = 0; I < Current.Length; I++)
		{
			Touches[I].position = Current[I].position;
			Touches[I].phase = Current[I].phase;
		}
		// Presses made since the last frame are handled in the order they happened.
		while (PressedButtons.Count > 0)
		{
			CurrentButton = PressedButtons.Dequeue();
			// SendMessage reaches every script on this object that has the method, Menus itself
			// included, so popup and text input buttons are handled by ButtonWasPressed here.
			SendMessage("ButtonWasPressed", CurrentButton, SendMessageOptions.DontRequireReceiver);
			SendMessage("ButtonHit", CurrentButton, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual bool Begins(string Start)
	{
		// Example: for "JoinCrew7", Begins("JoinCrew") is true and Trim then returns 7.
		if (!CurrentButton.StartsWith(Start))
		{
			return false;
		}
		MatchedPrefix = Start;
		return true;
	}

	public virtual int Trim()
	{
		int Number;
		// Trim uses the prefix of the last Begins that matched; a suffix that is not a number
		// gives 0.
		int.TryParse(CurrentButton.Substring(MatchedPrefix.Length), out Number);
		return Number;
	}

	public static void AddButtonListener(Button Target, Action<int> Callback, int Argument)
	{
		// The delegate captures the Argument parameter, so each listener keeps the value it was
		// added with.
		Target.onClick.AddListener(delegate { Callback(Argument); });
	}

	public virtual void ButtonWasPressed(string Name)
	{
		if (Name == "PopupOK" || Name == "PopupYes" || Name == "PopupNo")
		{
			// OK and Yes report true, No reports false.
			ClosePopup(Name != "PopupNo");
		}
		else if (Name == "TextInputOK")
		{
			// The menu is hidden before the callback runs, so the callback can open another input.
			TextInputMenu.SetActive(false);
			InputSubmit(TextInputField.text);
		}
	}

	#endregion

	#region Popups and text input

	public virtual void Popup(string Text)
	{
		// All overloads go through QueuePopup; without a choice callback the popup gets only OK.
		QueuePopup(Text, null, null, 0);
	}

	public virtual void Popup(string Text, float Delay)
	{
		QueuePopup(Text, null, null, Delay);
	}

	public virtual void Popup(string Text, Action OnClose, float Delay)
	{
		QueuePopup(Text, OnClose, null, Delay);
	}

	public virtual void Popup(string Text, Action<bool> OnChoice, float Delay)
	{
		QueuePopup(Text, null, OnChoice, Delay);
	}

	public virtual void Popup(string Text, Action<bool> OnChoice)
	{
		QueuePopup(Text, null, OnChoice, 0);
	}

	/// <summary>
	/// Popups show one at a time in the order asked. The delay keeps the buttons hidden for that
	/// many seconds, so a popup cannot be dismissed before it was read.
	/// </summary>
	void QueuePopup(string Text, Action OnClose, Action<bool> OnChoice, float Delay)
	{
		PopupRequest Request = new PopupRequest();
		Request.Text = Text;
		Request.OnClose = OnClose;
		Request.OnChoice = OnChoice;
		Request.Delay = Delay;
		Popups.Enqueue(Request);
		ShowNextPopup();
	}

	void ShowNextPopup()
	{
		// A popup already on screen leaves the new one waiting.
		if (CurrentPopup != null || Popups.Count == 0)
		{
			return;
		}
		CurrentPopup = Popups.Dequeue();
		PopupMenu.SetActive(true);
		PopupText.text = CurrentPopup.Text;
		// All buttons start hidden; ShowPopupButtons reveals the right ones after the delay.
		PopupOK.gameObject.SetActive(false);
		PopupYes.gameObject.SetActive(false);
		PopupNo.gameObject.SetActive(false);
		StartCoroutine(ShowPopupButtons(CurrentPopup));
	}

	IEnumerator ShowPopupButtons(PopupRequest Request)
	{
		if (Request.Delay > 0)
		{
			yield return new WaitForSeconds(Request.Delay);
		}
		// By the end of the wait another popup may be on screen; this check keeps the old
		// coroutine from showing buttons under it.
		if (Request != CurrentPopup)
		{
			yield break;
		}
		// A choice callback gets Yes and No; otherwise only OK shows.
		PopupOK.gameObject.SetActive(Request.OnChoice == null);
		PopupYes.gameObject.SetActive(Request.OnChoice != null);
		PopupNo.gameObject.SetActive(Request.OnChoice != null);
	}

	void ClosePopup(bool Choice)
	{
		PopupRequest Closed = CurrentPopup;
		// CurrentPopup is cleared before the callback, so a popup queued inside it shows at once
		// and the ShowNextPopup below then finds it on screen and does nothing.
		CurrentPopup = null;
		PopupMenu.SetActive(false);
		// A choice callback takes precedence over a close callback.
		if (Closed != null && Closed.OnChoice != null)
		{
			Closed.OnChoice(Choice);
		}
		else if (Closed != null && Closed.OnClose != null)
		{
			Closed.OnClose();
		}
		ShowNextPopup();
	}

	/// <summary>
	/// Asks for a text of Minimum to Maximum characters. The filter runs on every change and OK
	/// stays disabled while the text is too short.
	/// </summary>
	public virtual void TextInput(string Initial, string Title, int Minimum, int Maximum, Func<string, string> Filter, Action<string> Submit)
	{
		InputFilter = Filter;
		InputSubmit = Submit;
		InputMinimum = Minimum;
		InputMaximum = Maximum;
		TextInputTitle.text = Title;
		TextInputMenu.SetActive(true);
		TextInputField.text = Initial;
		// The direct call applies the filter and the OK state to the initial text even when
		// setting it raised no change event.
		TextInputChanged(TextInputField.text);
	}

	void TextInputChanged(string Text)
	{
		if (InputFilter == null)
		{
			// Without a filter nothing is cut and OK keeps its previous state.
			return;
		}
		string Allowed = InputFilter(Text);
		if (Allowed.Length > InputMaximum)
		{
			// Example: with Maximum 12, a 15-character result keeps its first 12.
			Allowed = Allowed.Substring(0, InputMaximum);
		}
		// Writing back inside the change handler can raise it again; the text is then already
		// allowed and passes through unchanged.
		TextInputField.text = Allowed;
		// With Minimum 3, "ab" leaves OK disabled.
		TextInputOK.interactable = Allowed.Length >= InputMinimum;
	}

	public virtual string KeyboardName(string Text)
	{
		return KeyboardLetNumSpace(Text);
	}

	public virtual string KeyboardNameNoSpaces(string Text)
	{
		// "Ace-9 x" becomes "Ace9x"; letters outside A to Z, accented ones too, are removed.
		return Regex.Replace(Text, "[^A-Za-z0-9_]", string.Empty);
	}

	public virtual string KeyboardLetNum(string Text)
	{
		// Like the no-spaces filter without the underscore: "a_b" becomes "ab".
		return Regex.Replace(Text, "[^A-Za-z0-9]", string.Empty);
	}

	public virtual string KeyboardLetNumSpace(string Text)
	{
		// "Ace-9 x" becomes "Ace9 x".
		return Regex.Replace(Text, "[^A-Za-z0-9 ]", string.Empty);
	}

	#endregion

	#region Screens and fades

	/// <summary>
	/// Mode 0 goes to the main menu (the tutorial on the very first launch); mode 1 starts the match.
	/// </summary>
	public virtual IEnumerator LoadGame(int Mode)
	{
		game.MatchmakingMenu.SetActive(false);
		game.LoginMenu.SetActive(false);
		// Any mode other than 1 takes the menu path below.
		if (Mode == 1)
		{
			game.MainMenu.SetActive(false);
			game.BackgroundDetailsMenu.SetActive(false);
			game.SetupMatch();
			yield break;
		}
		// The menus listed in MenusToHide are hidden only on the menu path.
		foreach (GameObject Menu in game.MenusToHide)
		{
			Menu.SetActive(false);
		}
		transform.position = MenuPosition;
		transform.rotation = MenuRotation;
		GetComponent<Camera>().fieldOfView = MenuFieldOfView;
		game.BattleMusic.Stop();
		// Menu music starts only when unmuted and not already playing, so returning to the menu
		// does not restart it.
		if (!MuteMusic && !game.MenuMusic.isPlaying)
		{
			game.MenuMusic.Play();
		}
		game.UpdateArtifacts();
		if (!Saver.GetBoolean("SeenTutorial"))
		{
			// The flag is saved before the tutorial starts, so it runs only once; that path leaves
			// the main menu hidden.
			Saver.Set("SeenTutorial", true);
			Saver.Save();
			game.Tutorial1();
			yield break;
		}
		game.MainMenu.SetActive(true);
		game.BackgroundDetailsMenu.SetActive(true);
	}

	public virtual IEnumerator Fade(float Target, float Seconds)
	{
		return FadeTo(FadeImage, Color.black, Target, Seconds);
	}

	/// <summary>
	/// Fire-and-forget form: true fades to black, false to clear.
	/// </summary>
	public virtual void Fade(bool ToBlack, float Seconds)
	{
		StartCoroutine(Fade(ToBlack ? 1f : 0f, Seconds));
	}

	public virtual IEnumerator FadeLight(float Target, float Seconds)
	{
		return FadeTo(FadeLightImage, Color.white, Target, Seconds);
	}

	public virtual IEnumerator FadeColor(float Target, Color Tint, float Seconds)
	{
		return FadeTo(FadeImage, Tint, Target, Seconds);
	}

	IEnumerator FadeTo(Image Overlay, Color Tint, float Target, float Seconds)
	{
		// Starts from the overlay's current alpha; the tint's own alpha is ignored. Example: 0 to
		// 1 over 0.5 seconds is about 0.5 at 0.25 seconds.
		float From = Overlay.color.a;
		Overlay.gameObject.SetActive(true);
		// Seconds of 0 or less skip the loop and jump straight to Target.
		for (float T = 0; T < Seconds; T += Time.deltaTime)
		{
			Overlay.color = new Color(Tint.r, Tint.g, Tint.b, Mathf.Lerp(From, Target, T / Seconds));
			yield return null;
		}
		Overlay.color = new Color(Tint.r, Tint.g, Tint.b, Target);
		// The overlay is switched off only once fully clear.
		Overlay.gameObject.SetActive(Target > 0);
	}

	#endregion

	#region Tuning, sounds, names and text

	public static float Tune(string Key)
	{
		float Value;
		return Tunes.TryGetValue(Key, out Value) ? Value : 0;
	}

	public static void TuneAdd(string Key, float Value)
	{
		Tunes[Key] = Value;
	}

	public static void TuneAdd(string Key, string Value)
	{
		TuneTexts[Key] = Value;
	}

	public static bool MuteMusic
	{
		get { return Saver.GetBoolean("MuteMusic"); }
	}

	public static bool MuteSounds
	{
		get { return Saver.GetBoolean("MuteSounds"); }
	}

	public static void ToggleMusic()
	{
		// Each toggle flips the saved flag and saves at once.
		Saver.Set("MuteMusic", !MuteMusic);
		Saver.Save();
	}

	public static void ToggleSounds()
	{
		Saver.Set("MuteSounds", !MuteSounds);
		Saver.Save();
	}

	public static void PlaySound(AudioSource Source)
	{
		if (!MuteSounds)
		{
			Source.Play();
		}
	}

	public static string PlayerName
	{
		get { return Saver.Get("PlayerName"); }
	}

	public static void SetPlayerName(string Name)
	{
		Saver.Set("PlayerName", Name);
		Saver.Save();
	}

	/// <summary>
	/// The request signature digest: MD5 as lower-case hex.
	/// </summary>
	public static string Hash(string Text)
	{
		// Convert.ToHexString gives upper case, so it is lowered; the result is always 32
		// characters.
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Text))).ToLowerInvariant();
	}

	/// <summary>
	/// Percent-encodes everything but letters, digits and "-_.", so the separators of messages and
	/// server replies never appear in a value.
	/// </summary>
	public static string NEscapeURL(string Text)
	{
		// EscapeDataString leaves "~" as it is, hence the extra replace. Example: "a,b c~" becomes
		// "a%2Cb%20c%7E".
		return Uri.EscapeDataString(Text).Replace("~", "%7E");
	}

	public static string NUnEscapeURL(string Text)
	{
		// "+" stays a plus sign; only percent sequences are decoded.
		return Uri.UnescapeDataString(Text);
	}

	public static string Profanity(string Text)
	{
		foreach (string Word in BlockedWords)
		{
			// Word boundaries keep longer words intact: "hello" is untouched while "HELL!" becomes
			// "****!". The words are plain letters, so none needs regex escaping.
			Text = Regex.Replace(Text, "\\b" + Word + "\\b", new string('*', Word.Length), RegexOptions.IgnoreCase);
		}
		return Text;
	}

	#endregion

	#region Experience and scores

	public virtual int Experience()
	{
		return Saver.GetInt("SMExperience");
	}

	public virtual int ExperienceForCompletingLevel(int Level)
	{
		// Level 2 takes 300 to complete.
		return 100 * (Level + 1);
	}

	public virtual int TotalExperienceAtLevel(int Level)
	{
		// Totals run 0, 100, 300, 600 for levels 0 to 3; each step equals
		// ExperienceForCompletingLevel of the level below.
		return 50 * Level * (Level + 1);
	}

	/// <summary>
	/// The rank level, 0 to 33: the highest level whose total experience has been reached.
	/// </summary>
	public virtual int Level()
	{
		int Reached = 0;
		// Example: 650 experience gives level 3, since 600 ≤ 650 < 1000. At the cap of 33, reached
		// at 56100, more experience changes no level.
		while (Reached < 33 && TotalExperienceAtLevel(Reached + 1) <= Experience())
		{
			Reached++;
		}
		return Reached;
	}

	public virtual float Progress()
	{
		// Example: 650 gives (650 - 600) / 400 = 0.125. Past the cap the value clamps at 1;
		// negative experience gives 0.
		return Mathf.Clamp01((float)(Experience() - TotalExperienceAtLevel(Level())) / ExperienceForCompletingLevel(Level()));
	}

	public virtual void AddExperience(int Delta)
	{
		int Before = Level();
		Saver.Set("SMExperience", Experience() + Delta);
		Saver.Save();
		// Several levels gained at once raise GainedLevel once, with the final level; a negative
		// delta never raises it.
		if (Level() > Before)
		{
			game.GainedLevel(Level());
		}
	}

	public static void Score(string Stat)
	{
		Score(Stat, 1);
	}

	public static void Score(string Stat, int Amount)
	{
		// Each stat lives under "Stat" plus its name and is saved at once.
		Saver.Set("Stat" + Stat, Saver.GetInt("Stat" + Stat) + Amount);
		Saver.Save();
	}

	public static void HighScore(string Board, int Value)
	{
		GameCenterPlugin.ReportScore(Board, Value);
	}

	public virtual void Achievement(string Id, float Percent)
	{
		GameCenterPlugin.ReportAchievement(Id, Percent);
	}

	public virtual void ShowLeaderboards()
	{
		GameCenterPlugin.ShowLeaderboards();
	}

	public virtual void ShowAchievements()
	{
		GameCenterPlugin.ShowAchievements();
	}

	#endregion

	#region Matchmaking and peers

	public static bool GameCenterAuthenticated()
	{
		return GameCenterPlugin.Authenticated;
	}

	public virtual void NotLoggedInToSocialPopup()
	{
		Popup("Sign in to fly with other crew members.");
	}

	public virtual void GameCenterInviteFriend(int Mode, int MinPlayers, int MaxPlayers)
	{
		MatchMode = Mode;
		// The wait after a match is found ends only when this many players are seated or the
		// timeout passes.
		MatchPlayers = MaxPlayers;
		game.MainMenu.SetActive(false);
		game.MatchmakingMenu.SetActive(true);
		game.MatchmakingDesc.text = "Looking for crew members...";
		GameCenterPlugin.FindMatch(MinPlayers, MaxPlayers, FoundMatch, GameCenterPlayerConnected, GameCenterPlayerDisconnected);
	}

	void FoundMatch(string Gcid)
	{
		StartCoroutine(GameCenterMatchmakerFoundMatch(Gcid));
	}

	/// <summary>
	/// Seats the local player, waits for the others to connect and begins the match.
	/// </summary>
	public virtual IEnumerator GameCenterMatchmakerFoundMatch(string Gcid)
	{
		MyKey = "k" + UnityEngine.Random.Range(10000, 100000);
		string Flag = Saver.Get("flag_Draw");
		// The local record is built in the same format as remote ones and goes through the same
		// parser, so the local player is appended last and YourIndex is its position. An empty
		// badge is sent as "x".
		GameCenterPlayerConnected("1,0," + PlayerName + "," + UnityEngine.Random.Range(-1000, 1000) + "," + MyKey + "," + Gcid + ",,,," + Saver.GetInt("CurrentCharacter") + ",,," + Saver.GetInt("CurrentGun") + ",,," + (Flag == string.Empty ? "x" : Flag) + ",,," + Saver.GetBoolean("ProPack") + ",,," + Saver.Get("YourPlanetName") + ",,," + Saver.Get("YourPlanet"));
		YourIndex = OnlinePlayers.Count - 1;
		game.StartCoroutine(game.GameCenterMatchmakerFoundMatch(Gcid));
		// A missing timeout tune reads 0, so there is no wait at all.
		for (float Waited = 0; OnlinePlayers.Count < MatchPlayers && Waited < Tune("TuneSecondsForGameCenterTimeout"); Waited += Time.deltaTime)
		{
			yield return null;
		}
		RandomSeed = 0;
		foreach (OnlinePlayer Player in OnlinePlayers)
		{
			RandomSeed += Player.Seed;
		}
		game.BeginGame(MatchMode);
	}

	/// <summary>
	/// Appends a player from its record: sections split by ",,,": the header
	/// "version,level,name,seed,key,gcid", then character, gun, badge, pro pack, planet name and
	/// planet string.
	/// </summary>
	public virtual void GameCenterPlayerConnected(string Record)
	{
		// Trace: "1,0,Pilot,12,k12345,G1,,,,3,,,2,,,x,,,True,,,Mars,,,P" splits left to right into
		// "1,0,Pilot,12,k12345,G1", ",3", "2", "x", "True", "Mars" and "P"; the four commas after
		// the gcid leave ",3", which Trim(',') turns into 3.
		string[] Sections = Regex.Split(Record, ",,,");
		string[] Header = Sections[0].Split(',');
		OnlinePlayer Player = new OnlinePlayer();
		Player.Name = Header[2];
		Player.Seed = int.Parse(Header[3]);
		Player.Key = Header[4];
		Player.GCID = Header[5];
		Player.Character = int.Parse(Sections[1].Trim(','));
		Player.Gun = int.Parse(Sections[2]);
		// Built from the header's first field and the gun number: "1" and 2 give "12".
		Player.Prefix = new Prefix(Header[0] + Player.Gun);
		Player.Flag = Sections[3];
		// bool.ToString writes "True" or "False", so only "True" counts.
		Player.ProPack = Sections[4] == bool.TrueString;
		Player.PlanetName = Sections[5];
		// Everything from section 6 on is joined back with ",,,", so the planet string may itself
		// hold that separator; with exactly six sections it is empty.
		Player.PlanetString = string.Join(",,,", Sections, 6, Sections.Length - 6);
		OnlinePlayers.Add(Player);
	}

	/// <summary>
	/// Seats keep their index for the whole match, so a player who leaves stays in the list.
	/// </summary>
	public virtual void GameCenterPlayerDisconnected(string Gcid)
	{
		game.MultiplayerPlayerDisconnected(Gcid);
	}

	public static int OnlineKeyToIndex(string Key)
	{
		// Returns -1 when no seated player has that key.
		return OnlinePlayers.FindIndex(delegate (OnlinePlayer Player) { return Player.Key == Key; });
	}

	public static void GameCenterSend(string ObjectName, string Method, string Message, bool Reliable)
	{
		GameCenterPlugin.Send(ObjectName, Method, Message, Reliable);
	}

	#endregion

	#region Store, ads, sharing and the crew report

	public virtual void Purchase(string ProductId)
	{
		StoreController.InitiatePurchase(ProductId, Purchased, PurchaseFailed);
	}

	public virtual void Restore()
	{
		StoreController.RestoreTransactions(Purchased, RestoreFinished);
	}

	/// <summary>
	/// A paid diamond pack credits its tuned amount; the doubler and the pro pack are kept as flags.
	/// </summary>
	void Purchased(string ProductId)
	{
		if (ProductId.StartsWith("diamonds"))
		{
			// Example: "diamonds2" credits Tune("TuneIAPAmount2"), the amount store title 2 shows;
			// a missing tune credits 0.
			game.AddCurrency((int)Tune("TuneIAPAmount" + ProductId.Substring("diamonds".Length)));
		}
		else
		{
			// Every id not starting with "diamonds" other than "doubler" sets ProPack.
			Saver.Set(ProductId == "doubler" ? "Doubler" : "ProPack", true);
			Saver.Save();
		}
		// The store is redrawn so the counter and one-time buttons show the purchase.
		game.ShowStore();
	}

	void PurchaseFailed(string ProductId, PurchaseFailureReason Reason)
	{
		Popup("The purchase was not completed.");
	}

	void RestoreFinished(bool RestoredAny)
	{
		Popup(RestoredAny ? "Your purchases were restored." : "There were no purchases to restore.");
	}

	public virtual void Rate()
	{
		Application.OpenURL(Site + App.EvbebexURL + "/rate/");
	}

	public virtual void MoreLink(string Key)
	{
		Application.OpenURL(Site + "more/" + Key + "/");
	}

	public static string GenerateAllLinks()
	{
		return Site + App.EvbebexURL + "/";
	}

	public static void SendEmail(string Subject, string Body)
	{
		// Subject and body are escaped, so spaces become %20 and an "&" inside them cannot end a
		// field.
		Application.OpenURL("mailto:?subject=" + NEscapeURL(Subject) + "&body=" + NEscapeURL(Body));
	}

	public static void SendText(string Body)
	{
		Application.OpenURL("sms:?body=" + NEscapeURL(Body));
	}

	public virtual void ShareTwitter(string Text)
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + NEscapeURL(Text));
	}

	public virtual void ShareFacebook(string Url)
	{
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + NEscapeURL(Url));
	}

	public virtual void FirstAd()
	{
		Advertisement.ShowInterstitial(null);
	}

	public virtual IEnumerator RunVideo()
	{
		bool Done = false;
		bool Finished = false;
		// The callback only sets flags; the loop below polls them each frame and passes the
		// callback's result on.
		Advertisement.ShowRewardedVideo(delegate (bool Result) { Done = true; Finished = Result; });
		while (!Done)
		{
			yield return null;
		}
		game.CompletedRewardedVideo(Finished);
	}

	/// <summary>
	/// Receives the crew progress form from the game and posts it to the server.
	/// </summary>
	public virtual void CrewAdvance(WWWForm Form)
	{
		StartCoroutine(PostCrewAdvance(Form));
	}

	IEnumerator PostCrewAdvance(WWWForm Form)
	{
		WWW Call = new WWW("https://game-server.example/System/" + App.SystemName + "/CrewAdvance.php", Form);
		yield return Call;
		// Only a failure is passed back; a successful post runs nothing further.
		if (!string.IsNullOrEmpty(Call.error))
		{
			game.CrewAdvanceFailed(Call.error);
		}
	}

	#endregion
}
