/*
 * Declares the state of a Unity MonoBehaviour, split across partial class declarations, as fields
 * only, with no methods. The public fields are serialized by Unity and filled from the Inspector
 * with scene UI elements, audio sources, lights, materials, shaders and prefabs. The private
 * fields are not serialized, so each starts from its C# default or from the initializer written
 * here. The three static fields are shared by every instance rather than stored per component.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

[System.Serializable]
public partial class Game : MonoBehaviour { 

	/// <summary>
	/// Unity never serializes static fields, so this has no Inspector value and stays null until
	/// code assigns it; every Game instance sees the same value.
	/// </summary>
	[System.NonSerialized]
	public static Menus Menu;
	/// <summary>
	/// Static like Menu: one shared value across all instances, null until assigned at runtime.
	/// </summary>
	[System.NonSerialized]
	public static Guns Gun;

	/// <summary>
	/// Public fields such as this one are serialized, so their values come from the scene or
	/// prefab; one left unassigned in the Inspector is null at runtime and throws when
	/// dereferenced.
	/// </summary>
	public Button LaunchButton;
	/// <summary>
	/// Public arrays take their length and elements from the Inspector, so any index used on them
	/// must stay below the length set there.
	/// </summary>
	public Light[] MonkeyLights;
	/// <summary>
	/// Private and not marked SerializeField, so Unity stores nothing for it; it starts as the
	/// default Color with all four channels zero until code assigns it.
	/// </summary>
	Color MonkeyLightsDefaultColor;
	public Transform WorldPlanet;
	public Text[] MonkeyNames;
	public GameObject OppStunHolder;
	public AudioClip DestructSong;
	public AudioClip[] BattleSongs;
	public AudioSource MenuMusic;
	public AudioSource BattleMusic;
	public AudioSource BingSource;
	public AudioSource SwitchSource;
	public AudioSource EarthquakeSource;
	public AudioSource ExplosionSource;
	public AudioSource RecordScratchSource;
	public AudioSource CrateOpenSource;
	public AudioSource CrateHarpSource;
	public AudioSource GongSource;
	public AudioSource TapSource;
	public AudioSource TasedSource;
	public AudioSource TypewriterSource;
	public AudioSource BeepLowSource;
	public AudioSource BeepHighSource;
	public AudioSource LostSource;
	public AudioSource OpponentGunSource;
	public AudioSource CashRegisterSource;
	public AudioSource IncrementerSource;
	public AudioSource DingSource;
	public AudioSource WonSource;
	public GameObject[] MonkeyShadows;
	public Material MonkeyProPack;
	public Transform GameOverSkybox;
	public Transform InGameSkybox;
	public GameObject TempCube;
	public Material EyeXMat;
	public Transform ButtonItself;
	public GameObject[] MonkeyGunObjects;
	public Light GunLight;
	public Transform ButtonObject;
	/// <summary>
	/// A private array is null, not empty, until code allocates it, so reading its Length before
	/// that throws.
	/// </summary>
	Mesh[] BadgeMeshes;
	public GameObject BackgroundDetailsMenu;
	public GameObject MatchmakingMenu;
	public Text MatchmakingDesc;
	public GameObject IngameMenu;
	public GameObject InGamePresetChat;
	public GameObject InGameCustomChat;
	public InputField InGameCustomChatBox;
	public Image InGameStun;
	public RectTransform InGamePlus;
	public ScrollRect ChatScroll;
	public Text ChatText;
	public Button[] ChatButtons;
	public GameObject ChatDrawerClosed;
	public GameObject ChatDrawerOpen;
	public Button TheButton;
	public Text[] PlayerModels;
	public GameObject LoginMenu;
	public Image AlarmFlash;
	public Text GameOverDesc;
	public Text GameOverEarnings;
	public GameObject GameOverGoldBadge;
	public GameObject LoadingMenu;
	public GameObject LogsMenu;
	public Text[] LogsText;
	public GameObject RecordsMenu;
	public Text[] RecordsText;
	public Button[] RecordsButtons;
	public GameObject ArtifactsMenu;
	public Text ArtifactSoloBackdropName;
	public Text ArtifactSoloBackdropOwners;
	public GameObject ArtifactSoloBackdrop;
	public GameObject ArtifactsSoloContinue;
	public GameObject ArtifactsSoloBack;
	public GameObject ArtifactsTapText;
	public GameObject Artifact3DPanel;
	public Text ArtifactsFormula;
	public Text ArtifactsPower;
	public Transform ArtifactPanel;
	public Transform ExcavateCrate;
	public GameObject CharacterMenu;
	public Button CharacterUnlockButton;
	public Text CharacterUnlockButtonValue;
	public Button CharacterChooseButton;
	public Transform CharacterModelHolder;
	/// <summary>
	/// Like the other private arrays in this block, this stays null until filled at runtime;
	/// nothing here forces the name, stat and cost arrays to share a length.
	/// </summary>
	string[] CharacterNames;
	float[] CharacterStats;
	public Text CharacterName;
	int[] CharacterUnlockCosts;
	public Transform CharacterStatBar;
	public Text CharacterStatValue;
	public GameObject ChoosePlanetMenu;
	public Planet ChoosePlanetPlanet;
	public GameObject CrateMenu;
	public Text CrateDescription;
	public GameObject CrateOpenText;
	public GameObject CrateOpenIcon;
	public GameObject CrewMenu;
	//CrewMenu elems
	public GameObject CrewBoardsMenu;
	public GameObject CrewBoardsWeeklyBanner;
	public Text[] CrewBoardsWeeklyPrizeAmounts; //center banner, main banner, brd0 label, brd1 label, brd2 label
	public GameObject CrewBoardsCareerBanner;
	public Text CrewBoardsConquestEnds;
	public Sprite CrewBoardsWeeklyBox;
	public Sprite CrewBoardsCareerBox;
	//out
	public GameObject CrewOutMenu;
	public Button[] CrewOutTabs;
	public GameObject CrewChooseIconMenu;
	public GameObject CrewChooseIconButton;
	//out paths
	public GameObject CrewCreateMenu;
	public InputField CrewCreateName;
	public Text CrewCreateNameError;
	public InputField CrewCreateTag;
	public Text CrewCreateTagError;
	public InputField CrewCreateMotto;
	public Toggle CrewCreatePrivacy;
	public Button CrewCreateIcon;
	public Text	CrewCreateIconTag;
	public Image CrewCreateIconImage;
	public Button CrewCreateButton;
	public Text CrewCreateRequirement;
	//in
	public GameObject CrewInMenu;
	public Button[] CrewInTabs;
	//in paths
	public GameObject CrewJoinMenu;
	public GameObject CrewJoinRow;
	public RectTransform CrewJoinPurchaseCenter;
	public RectTransform CrewJoinPurchaseCenterMessageMask;

	public GameObject CrewChatMenu;
	public InputField CrewChatInput;
	public GameObject CrewChatMessageObject;

	public GameObject CrewLoadingWheel;
	public GameObject CrewMottoMenu;
	public Toggle CrewMottoPrivacy;
	public InputField CrewMottoSubmitBox;
	public GameObject CrewKickMenu;
	public GameObject CrewRow;
	public Text CrewLockedValue;
	public Button CrewSearchButton;
	public Button CrewSearchCancelButton;
	public InputField CrewSearchInput;
	public Sprite CrewNoIcon;
	//our crew paths
	public GameObject CrewMineMenu;
	public GameObject CrewMineMembersRow;
	public Button CrewMineKickButton;
	public Button CrewMineMottoButton;
	public Text CrewMineTag;
	public Text CrewMineName;
	public Text CrewMineDescription;
	public Text CrewMineMembersValue;
	public Text CrewMineInviteCodeValue;
	public Image CrewMineIcon;
	public Text CrewMineCareer;
	public Text CrewMineWeekly;
	public Text CrewMineProductionValue;
	public Text CrewMineProductionFormula;
	public RectTransform CrewMineMessageParent;
	public Text CrewMineMessage;
	public Text CrewMineMessage2;
	public GameObject DestinationMenu;
	public Planet DestinationPlanet;
	public Text DestinationPlanetMissionText;
	public Text DestinationPlanetForeignText;
	public Text DestinationPlanetForeignDistanceText;
	public GameObject GainedLevelMenu;
	public GameObject GainedLevelEnglish;
	public Text GainedLevelEnglishTitle;
	public Image GainedLevelBadge;
	public GameObject GainedLevelForeign;
	public Text GainedLevelDiamondValue;
	public GameObject GameOverMenu;
	public GameObject GameOverBoxBottom;
	public GameObject GameOverContinue;
	public GameObject GameOverVideo;
	public GameObject GameOverVideoButtons;
	public Text GameOverVideoDiamondsBefore;
	public Text GameOverVideoDiamondsAfter;
	public Text GameOverVideoWeeklyBefore;
	public Text GameOverVideoWeeklyAfter;
	public Text GameOverDiamonds;
	public Text GameOverDiamondsCrewBonus;
	public Text GameOverDistance;
	public Text GameOverWeekly;
	public Text GameOverWeeklyArtifactBonus;
	public Image GameOverRankBadgePrevious;
	public Image GameOverRankBadgeNext;
	public Text GameOverRankTitlePrevious;
	public Text GameOverRankTitleNext;
	public Text GameOverXP;
	public Text GameOverXPProgress;
	public RectTransform GameOverXPFill;
	public Text[] GameOverPlayerNames;
	public Text[] GameOverPlayerDiamonds;
	public Text[] GameOverPlayerStuns;
	public GameObject GunMenu;
	public GameObject GunNone;
	public Button GunUnlockButton;
	public Text GunUnlockButtonValue;
	public Button GunChooseButton;
	public Transform GunModelHolder;
	public Text GunName;
	public Transform GunStatBar0;
	public Text GunStatValue0;
	public Transform GunStatBar1;
	public Text GunStatValue1;
	/// <summary>
	/// Null until assigned at runtime, like GunUnlockCosts, GunStats0 and GunStats1 below.
	/// </summary>
	string[] GunNames;
	int[] GunUnlockCosts;
	float[] GunStats0;
	float[] GunStats1;
	public GameObject GunsMenu;
	public GameObject InGamePlanet;
	public RectTransform InGameChatbox;
	public RectTransform InGameChatboxText;
	public Button InGameToolButton;
	public Image InGameToolGunIcon;
	public Image InGameToolFingerIcon;
	public RectTransform InGameToolArrowIcon;
	public Transform InGameChatButtonParent;
	public Image InGameReloadingWheel;
	public Text InGameReloadingText;
	public Image InGameStunWheel;
	public Text InGameStunText;
	public Image InGameTouchRing;
	public GameObject InGameRewardIndicator;
	/// <summary>
	/// Private array separate from the public InGameRewardIndicator above; it is not serialized, so
	/// it exists only once code creates it.
	/// </summary>
	GameObject[] InGameRewardIndicators;
	public RectTransform InGameShip;
	public Text InGameDiamonds;
	public Text InGameDistance;
	public RectTransform InGameProgressBar;
	public GameObject MainMenu;
	public GameObject MainStoreBanner;
	public GameObject PopupMenu;
	public Sprite[] RankBadges;
	public Text ScoreWeekly;
	public Text ScoreCareer;
	public Text ScoreDiamonds;
	public Text ScoreArtifacts;
	public Text ScoreRankValue;
	public Image ScoreBadge;
	public RectTransform ScoreRankFill;
	public GameObject SettingsMenu;
	public Button SettingsGyroscope;
	public Image SettingsGyroscopeImage;
	public Text SettingsGyroscopeText;
	public Sprite SettingsGyroscopeSprite;
	public Sprite SettingsSwipeSprite;
	public Button SettingsVibration;
	public GameObject SettingsVibrationCancel;
	public GameObject SettingsMusicCancel;
	public GameObject SettingsSoundsCancel;
	public Text SettingsMoreGameText;
	public Text SettingsFriendCode;
	public GameObject SpaceMadnessMenu;
	public Image SpaceMadnessBackground;
	public Transform SpaceMadnessMonkey;
	public Transform SpaceMadnessText1;
	public Transform SpaceMadnessText2;
	public GameObject StoreMenu;
	public Text StoreSaleHeaderText;
	public Text[] StoreIAPCosts;
	public Text[] StoreIAPTitles;
	public Text StoreIAPProPackBonus;
	public Button StoreDoubler;
	public Button StoreRate;
	public Button StoreTwitter;
	public Button StoreFacebook;
	public Text StoreDiamondsCounter;
	public Text StoreRestoreText;
	public Button StoreRestoreButton;
	public GameObject VignetteMenu;
	public GameObject WhiteMenu;
	/// <summary>
	/// Float fields without an initializer start at 0.
	/// </summary>
	float InGamePlusOriginalPosition;
	public GameObject[] MenusToHide;
	public Camera UICamera;
	public Light UIMonkeyLight;
	SpaceMonkey[] SpaceMonkeys;
	/// <summary>
	/// Static and unserialized like Menu and Gun, so it is shared across instances and null until
	/// set.
	/// </summary>
	[System.NonSerialized]
	public static NDraw nDraw;

	/// <summary>
	/// Null until assigned; indexing it before then throws a NullReferenceException.
	/// </summary>
	string[] RankNames;
	Transform OriginalParent;
	Vector3 OriginalScale;
	Vector3 OriginalPosition;
	int ArtifactSoloIndex;
	Artifact[] Artifacts;
	ClanArtifact[] ClanArtifactCache;
	bool RotatingArtifacts;
	/// <summary>
	/// Private lists like this one start as null rather than empty, so calling Add or reading Count
	/// before the list is constructed throws.
	/// </summary>
	List<GameObject> ArtifactPrefabs;
	public Shader ArtifactShinyShader;
	public Shader ArtifactDiffuseShader;
	public Shader ArtifactSolidShader;
	public Cubemap ArtifactCubeMap;

	//awake elems
	Vector2 StartingPosition;
	string StartingArtifact = "";

	/// <summary>
	/// The five lists in this block are separate objects; nothing in the declarations keeps their
	/// counts equal, so any code that indexes them together has to keep them in step itself.
	/// </summary>
	List<Button> ArtifactButtons;
	List<GameObject> ArtifactUIObjects;
	List<RectTransform> ArtifactPanels;
	List<Image> ArtifactStars;
	List<string> ArtifactNames;
	/// <summary>
	/// The explicit false matches the default a bool gets anyway.
	/// </summary>
	bool allFake = false;
	
	/// <summary>
	/// Null until allocated; its elements would be default Quaternions with all components zero,
	/// which is not Quaternion.identity.
	/// </summary>
	Quaternion[] LookQuats;
	/// <summary>
	/// Five names at indexes 0 to 4, so index 0 is "Sanity Badge" and index 4 is "Admiral Badge";
	/// an index of 5 or more throws IndexOutOfRangeException.
	/// </summary>
	string[] MedalNames = new string[]{"Sanity Badge", "Novice Badge", "Veteran Badge", "Captain Badge", "Admiral Badge"};

	//ingame
	bool traveling;
	float countdownTime;

	bool gameIsGold;

	int curPlayers;

	int firstPushTime;
	string firstPushName;
	/// <summary>
	/// Starts at -1 instead of the default 0, so code that compares it with 0 or above can tell
	/// that it has not been set yet.
	/// </summary>
	float timeCount = -1;
	float fredTimer;
	/// <summary>
	/// Public, so a value saved in the scene or prefab replaces this false initializer when the
	/// component loads.
	/// </summary>
	public bool firstLoadDone = false;
	/// <summary>
	/// Private and not serialized, so this initializer is the starting value for every instance and
	/// cannot be changed from the Inspector.
	/// </summary>
	Vector3 InGameButtonPosition = new Vector3(64, -5, 9);
	float DistanceAwayFromButton = -1.1f;
	float InGameRotation;
	int YourIndex;
	Vector3 YourInGamePosition;
	/// <summary>
	/// A Quaternion field with no initializer is all zeros, not identity, and Unity treats that as
	/// an invalid rotation until code assigns a real one.
	/// </summary>
	Quaternion YourInGameRotation;
	float GameStartTime;
	int TasedPlayer;
	float PopupDelay = 0.5f;
	int SaleTimeRemaining;
	/// <summary>
	/// Starts as an all-zero Quaternion, like YourInGameRotation, until code assigns it.
	/// </summary>
	Quaternion UIMonkeyLightRotation;
	public GameObject[] Monkeys;
	Quaternion LastLook;
	bool touchingChat;
	/// <summary>
	/// Private with an initializer, so every instance starts with exactly this value; changing the
	/// starting value means editing this line.
	/// </summary>
	float kTravelTime = 300f;
	float kScreenWidth = 710;
	/// <summary>
	/// Starts at -1 rather than 0, so the initial value is not a valid array index.
	/// </summary>
	int touchedX = -1;
	bool UsingGun;
	float GunsLowered;
	float GunsLoweredPosition;
	float GunsLoweredTime;
	int PlayerLeftIndex;
	int PlayerRightIndex;
	Vector3 YourTrueRot;
	/// <summary>
	/// These three arrays are null until allocated; once allocated, each element starts as an
	/// all-zero Quaternion rather than identity.
	/// </summary>
	Quaternion[] PreviousHeadRotations;
	Quaternion[] PreviousArmRotations;
	Quaternion[] PreviousForearmRotations;
	Vector2 Twitch;
	bool ChatBeingScrolled;
	bool ChatExpandedGlobal;
	float ChatNarrowSize = 188;
	/// <summary>
	/// Null until allocated; kNumLines below sets no length for it by itself.
	/// </summary>
	string[] chatLines;
	int kNumLines = 4;
	float PreviousContentBounds;
	/// <summary>
	/// Public, so a value serialized in the scene overrides this empty initializer on load.
	/// </summary>
	public string customChat = "";
	bool IsPushingButton;
	int PressesWithoutDestruct;
	bool IsGameOver;
	SpaceMonkey[] GameOverMonkeys;
	float alarmFadeMod = 2f;
	bool YouPushedIt;
	bool GameOverOfferVideo;
	bool GameOverWatchedVideo;
	bool WonLastGame;
	int GameOverPayoutDiamonds;
	int GameOverPayoutWeeklyValue;
	bool ShowLevelUp;
	float InGameShipOffset = 0.05f;
	float LYVisibleScalar = 20;
	float[] RewardPositions;
	int[] RewardValues;
	int MissionDiamondsCollected;
	float MissionProgress;
	/// <summary>
	/// These three private values and CrewReq below are fixed by their initializers, since Unity
	/// serializes none of them.
	/// </summary>
	int CrewBonusPercentage = 1;
	int CrewPietyRequirement = 50;
	int CrewMembersLimit = 20;
	int CrewMembers;
	RectTransform CrewMineMessageRect;
	RectTransform CrewMineMessageRect2;
	List<Sprite> CrewIcons;
	string CrewSuffix;
	Crew YourCrew;
	/// <summary>
	/// Crew lists such as this one and SearchedCrews, ListedCrews, UnfilledCrews and TopCrews are
	/// null until constructed, so adding to one or counting it first throws.
	/// </summary>
	List<Crew> ParsedUnfilledCrew;
	int CrewReq = 250;
	int CrewCategory;
	int InCrewCategory;
	/// <summary>
	/// Starts at 60 instead of 0; LastConquestBoardUpdate and LastCareerBoardUpdate below start at
	/// 60 too, and LastCrewChatUpdate starts at 999.
	/// </summary>
	int TimeSinceLastCrewButton = 60;
	bool SeenCrewAdvanceWarningThisSession;
	int ReReportWeekly;
	int ReReportCareer;
	bool ViewingSearchResults;
	List<Crew> SearchedCrews;
	List<Crew> ListedCrews;
	List<Crew> UnfilledCrews;
	bool NeedToSubtractCost;
	Text InCrewYourCareer;
	Text InCrewYourWeekly;
	int LastCrewChatUpdate = 999;
	/// <summary>
	/// The message objects, players and messages are kept in three separate lists, and nothing in
	/// these declarations keeps their counts equal.
	/// </summary>
	List<Text> CrewChatMessageObjects;
	List<string> CrewChatPlayers;
	List<string> CrewChatMessages;
	int CrewChatLastMessageID;
	int LastConquestBoardUpdate = 60;
	int LastCareerBoardUpdate = 60;
	List<Crew> TopCrews;
	int BoardToShow;
	int LastConquestRank;
	int LastCareerRank;
	List<Crew> LastConquestMessage;
	List<Crew> LastCareerMessage;
	int ConquestSecondsRemaining;
	bool CrewNameApproved;
	bool CrewTagApproved;
	/// <summary>
	/// Defaults to 0, which is a valid first index for a non-empty list such as CrewIcons.
	/// </summary>
	int CrewCreateIconIndex;
	/// <summary>
	/// The kick, board, join and member arrays below are private and null until built at runtime,
	/// so their lengths are whatever the code that creates them chooses.
	/// </summary>
	Button[] CrewKickButtons;
	Text[] CrewKickButtonTexts;
	GameObject[] CrewBoardsRows;
	Text[] CrewBoardsNumbers;
	Text[] CrewBoardsNames;
	Text[] CrewBoardsValues;
	Image[] CrewBoardsValueBoxes;
	Image[] CrewBoardsIcons;
	Text[] CrewBoardsTags;
	GameObject[] JoinCrewRows;
	Text[] JoinCrewTops;
	Text[] JoinCrewTops2;
	Text[] JoinCrewNames;
	Image[] JoinCrewIcons;
	Text[] JoinCrewMembers;
	Text[] JoinCrewCareer;
	Text[] JoinCrewWeekly;
	Text[] JoinCrewTags;
	Image[] CrewMineMemberRows;
	Text[] CrewMineMembersNames;
	Text[] CrewMineMembersWeekly;
	Text[] CrewMineMembersCareer;
	float CharacterAndGunRotation;
	int CharacterVisible;
	/// <summary>
	/// Private references like this one and GunModel are null until code assigns an object; Unity
	/// does not fill them from the Inspector.
	/// </summary>
	GameObject CharacterModel;
	int GunVisible;
	GameObject GunModel;
}
