// The host's part: builds the blank scene the scripts expect, as the engine's scene file would, with blank placeholders for the art.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene from the scripts' own public fields: each field names an object, Make finds or
/// creates it by that name in one registry, and the name alone decides where it hangs. Later calls
/// with the same name add components to the same object, so field wiring, routed buttons and
/// Structures all meet on shared objects.
/// </summary>
public static class Scene
{
	// Objects the scripts route or press by a name other than the field that holds them.
	static readonly Dictionary<string, string> Renamed = new Dictionary<string, string>
	{
		["LaunchButton"] = "MainPlay", ["CharacterUnlockButton"] = "CharacterUnlock", ["CharacterChooseButton"] = "CharacterChoose",
		["GunUnlockButton"] = "GunUnlock", ["GunChooseButton"] = "GunChoose", ["StoreDoubler"] = "StoreIAPDoubler",
		["StoreRestoreButton"] = "StoreRestore", ["InGameToolButton"] = "InGameTool", ["CrewSearchButton"] = "CrewJoinSearchButton",
		["CrewSearchCancelButton"] = "CrewJoinSearchCancel", ["CrewMineKickButton"] = "CrewMineKick", ["CrewMineMottoButton"] = "CrewMineMotto",
		["DrawColorPickerButton"] = "DrawColorPicker",
	};

	// Array fields: how many elements the scripts index, and the element names they route.
	static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>
	{
		["Monkeys"] = 22, ["MonkeyGunObjects"] = 6, ["MonkeyLights"] = 3, ["MonkeyNames"] = 3, ["MonkeyShadows"] = 3, ["ChatButtons"] = 20,
		["RecordsText"] = 3, ["LogsText"] = 3, ["RecordsButtons"] = 4, ["CrewOutTabs"] = 2, ["CrewInTabs"] = 4, ["CrewBoardsWeeklyPrizeAmounts"] = 5,
		["RankBadges"] = 34, ["StoreIAPCosts"] = 5, ["StoreIAPTitles"] = 5, ["GameOverPlayerNames"] = 3, ["GameOverPlayerDiamonds"] = 3,
		["GameOverPlayerStuns"] = 3, ["PlayerModels"] = 3, ["BattleSongs"] = 2, ["DrawColors"] = 4, ["WeaponModels"] = 5, ["FireSounds"] = 5,
	};
	/// <summary>
	/// Element names for RecordsButtons by index, four of them to match its size in Sizes.
	/// </summary>
	static readonly string[] RecordTabs = { "RecordsToday", "RecordsWeek", "RecordsAlltime", "RecordsGold" };

	// Buttons that only exist as names in the scripts' routing.
	static readonly string[] Buttons =
	{
		"MainCharacter", "MainGun", "MainStore", "MainCrew", "MainSettings", "MainRecords", "MainLogs", "MainArtifacts",
		"CharacterNext", "CharacterPrevious", "CharacterBack", "CharacterBadge", "GunNext", "GunPrevious", "GunBack",
		"StoreBack", "StoreIAP0", "StoreIAP1", "StoreIAP2", "StoreIAP3", "StoreIAP4", "GameOverVideoWatch", "GameOverVideoCancel",
		"GainedLevelContinue", "CrateOpen", "SettingsBack", "SettingsLeaderboards", "SettingsAchievements", "SettingsPlayerName",
		"SettingsPlanetName", "SettingsMusic", "SettingsSounds", "SettingsHelp", "InGameCustomChatButton", "InGameCustomChatSend",
		"InGameCustomChatCancel", "ChoosePlanetGenerate", "ChoosePlanetSubmit", "CrewBack", "CrewMineLeave", "CrewMineInviteEmail",
		"CrewMineInviteText", "CrewMineInviteTweet", "CrewMineInviteShare", "CrewChatSend", "CrewMottoSubmit", "ArtifactsBack",
		"DrawDone", "DrawEraser", "DrawSizerSmall", "DrawSizerLarge", "ColorPickerMenu", "DrawColorPicker",
	};

	// Where an object hangs when its name does not start with its menu's name (the longest matching prefix wins).
	static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
	{
		["CrewJoinMenu"] = "CrewOutMenu", ["CrewCreateMenu"] = "CrewOutMenu", ["CrewChooseIconMenu"] = "CrewCreateMenu",
		["CrewMineMenu"] = "CrewInMenu", ["CrewBoardsMenu"] = "CrewInMenu", ["CrewChatMenu"] = "CrewInMenu", ["CrewKickMenu"] = "CrewInMenu",
		["CrewMottoMenu"] = "CrewInMenu", ["CrewSearchInput"] = "CrewJoinMenu", ["CrewJoinSearchButton"] = "CrewJoinMenu",
		["CrewJoinSearchCancel"] = "CrewJoinMenu", ["CrewRow"] = "CrewBoardsMenu", ["ColorMenu"] = "DrawMenu", ["GridHorizontal"] = "DrawMenu",
		["GridVertical"] = "DrawMenu", ["GunsMenu"] = "IngameMenu", ["TheButton"] = "IngameMenu", ["InGameRewardIndicator"] = "InGameRewardBar",
		["InGameRewardBar"] = "IngameMenu", ["Artifact3DPanel"] = "ArtifactPanel", ["ArtifactPanel"] = "ArtifactsMenu",
		["StoreSaleHeaderText"] = "StoreSaleHeader", ["CrateDescription"] = "CrateTextBox",
		["GameOverVideoDiamonds"] = "GameOverVideo", ["GameOverVideoWeekly"] = "GameOverVideo", ["GameOverVideoWatch"] = "GameOverVideoButtons", ["GameOverVideoCancel"] = "GameOverVideoButtons",
		["InGameCustomChatButton"] = "InGamePresetChat", ["InGameCustomChatSend"] = "InGameCustomChat", ["InGameCustomChatCancel"] = "InGameCustomChat",
		["InGameCustomChatBox"] = "InGameCustomChat", ["ExcavateCrate"] = "CrateStage", ["TheButtonCollider"] = "ButtonItself",
		["ButtonItself"] = "ButtonObject", ["Weapon"] = "GunCamera", ["Score"] = "MainMenu", ["Chat"] = "IngameMenu", ["InGame"] = "IngameMenu",
		["InGameStunText"] = "InGameStunWheel", ["InGameReloadingText"] = "InGameReloadingWheel",
		["CrewBoardsWeeklyPrizeAmounts"] = "CrewBoardsWeeklyBanner", ["CrewBoardsConquestEnds"] = "CrewBoardsWeeklyBanner",
	};
	/// <summary>
	/// The label of each chat button by index; Structures reads one line per ChatButtons element,
	/// so there must be at least as many lines as that size.
	/// </summary>
	static readonly string[] ChatLines =
	{
		"Talk", "Plan", "React", "Warn", "Hello!", "Let's fly", "Nice!", "Watch out!", "Hi crew", "Stay calm", "Ha ha", "Don't!",
		"Good luck", "Steady...", "Oops", "Stop that!", "Bye!", "Almost there", "Sorry", "Help!",
	};
	/// <summary>
	/// A component of one of these types makes its object a world object with a plain Transform,
	/// whatever its name.
	/// </summary>
	static readonly HashSet<Type> ThreeD = new HashSet<Type> { typeof(AudioSource), typeof(Light), typeof(Camera), typeof(ParticleSystem) };
	// World objects (no RectTransform) besides cameras, lights, sounds and particles.
	static readonly string[] World = { "MonkeyGun", "MonkeyShadows", "GameOverSkybox", "InGameSkybox", "TempCube", "ButtonObject", "ButtonItself",
		"TheButtonCollider", "OppStunHolder", "CrateStage", "ExcavateCrate", "WorldPlanet", "GunCamera", "Weapon", "Audio" };

	/// <summary>
	/// Every shared object by name; Make returns an existing entry instead of creating another,
	/// while objects made with shared false stay out, so names such as "Label" can repeat.
	/// </summary>
	static Dictionary<string, GameObject> Objects;
	/// <summary>
	/// Fallback parent for UI objects that match no menu.
	/// </summary>
	static GameObject Canvas;

	/// <summary>
	/// Builds the scene on a reset engine and starts it. Returns the "Camera" object with Game,
	/// Menus, NDraw, Guns and Gyro.
	/// </summary>
	public static GameObject Build()
	{
		// A fresh registry, so objects from an earlier build are never reused.
		Objects = new Dictionary<string, GameObject>();
		GameObject host = new GameObject("Camera");
		host.AddComponent<Camera>();
		host.AddComponent<AudioSource>();
		host.AddComponent<AudioListener>();
		// Fields are filled in this order, so the first script naming an object creates it and
		// later ones only add components.
		MonoBehaviour[] scripts = { host.AddComponent<Game>(), host.AddComponent<Menus>(), host.AddComponent<NDraw>(), host.AddComponent<Guns>(), host.AddComponent<Gyro>() };
		host.transform.position = new Vector3(0, 1, -10);
		// Made before any field because ParentOf falls back to this transform; "UICanvas" is the
		// one name ParentOf answers before reading Canvas, which is still null during this call.
		Canvas = Make("UICanvas", typeof(Canvas));
		foreach (MonoBehaviour script in scripts)
			foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				Fill(script, field);
		// A name already made by a field gets its Button added to that same object.
		foreach (string name in Buttons)
			Make(name, typeof(Button));
		// The more-games buttons are named after titles only the routing itself spells out.
		foreach (string name in RoutedNames(typeof(Game), "ButtonWasPressed").Where(n => n.StartsWith("SettingsMore")))
			Make(name, typeof(Button));
		// MainBack is made twice, unshared, once under each of these menus; both menus must
		// already exist from the fields, or the lookup throws.
		foreach (string menu in new[] { "RecordsMenu", "LogsMenu" })
			Make("MainBack", typeof(Button), Objects[menu].transform, false);
		// Runs after every field is filled, since it reads the game's arrays and fields.
		Structures(host.GetComponent<Game>());
		// The same menu rule as Program.IsMenu, plus the artifact backdrop, which is hidden along
		// with them.
		GameObject[] menus = Objects.Values.Where(o => (o.name.EndsWith("Menu") && !o.GetComponent<Button>()) || o.name == "ArtifactSoloBackdrop").ToArray();
		foreach (GameObject hidden in menus.Concat(new[] { "CrewLoadingWheel", "FadeImage", "FadeLightImage", "AlarmFlash", "InGameStun" }.Select(n => Objects[n])))
			hidden.SetActive(false);
		// The screens LoadGame hides: the top-level menus, whose own code sets their inner menus.
		host.GetComponent<Game>().MenusToHide = menus.Where(o => o.transform.parent == Canvas.transform && o.name != "PopupMenu" && o.name != "TextInputMenu").ToArray();
		for (int i = 0; i < 8; i++)
			Headless.RegisterResource("CrewIcon" + i, Blank<Sprite>("CrewIcon" + i));
		Game game = host.GetComponent<Game>();
		// Each edit of these fields calls the matching check on Game; the listener ignores the new
		// text itself.
		Objects["CrewCreateName"].GetComponent<InputField>().onValueChanged.AddListener(delegate { game.CrewCheckName(); });
		Objects["CrewCreateTag"].GetComponent<InputField>().onValueChanged.AddListener(delegate { game.CrewCheckTag(); });
		Objects["CrewSearchInput"].GetComponent<InputField>().onValueChanged.AddListener(delegate { game.CrewCheckSearchCode(); });
		Headless.BeginScene();
		return host;
	}

	/// <summary>
	/// Arrays of engine objects get one element per index when Sizes knows the field:
	/// MonkeyGunObjects, sized 6, gets MonkeyGun0 to MonkeyGun5. Arrays missing from Sizes and
	/// fields of other types are left as they were.
	/// </summary>
	static void Fill(MonoBehaviour script, FieldInfo field)
	{
		Type type = field.FieldType;
		if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()) && Sizes.ContainsKey(field.Name))
		{
			Array items = Array.CreateInstance(type.GetElementType(), Sizes[field.Name]);
			for (int i = 0; i < items.Length; i++)
				items.SetValue(Resolve(ElementName(field.Name, i), type.GetElementType()), i);
			field.SetValue(script, items);
		}
		else if (!type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type))
			field.SetValue(script, Resolve(Renamed.TryGetValue(field.Name, out string name) ? name : field.Name, type));
	}

	/// <summary>
	/// Most arrays use the field name plus the index; WeaponModels counts from one, so index 0 is
	/// "Weapon1", which the World prefix "Weapon" makes a world object hung under GunCamera.
	/// </summary>
	static string ElementName(string field, int index)
	{
		switch (field)
		{
			case "RecordsButtons": return RecordTabs[index];
			case "ChatButtons": return "ChatButton" + index;
			case "CrewOutTabs": return "CrewOutTab" + index;
			case "CrewInTabs": return "CrewInTab" + index;
			case "DrawColors": return "DrawColor" + index;
			case "Monkeys": return "Monkey" + index;
			case "MonkeyGunObjects": return "MonkeyGun" + index;
			case "WeaponModels": return "Weapon" + (index + 1);
			default: return field + index;
		}
	}

	/// <summary>
	/// Assets such as sprites or clips become blank instances outside the scene and the registry, a
	/// new one per call; components and GameObjects go through Make.
	/// </summary>
	static object Resolve(string name, Type type)
	{
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
			return Blank(type, name);
		GameObject item = Make(name, type == typeof(GameObject) ? null : type);
		// Transform and RectTransform fields get the object's transform, since Make never adds
		// those as components.
		return type == typeof(GameObject) ? item : type == typeof(Transform) || type == typeof(RectTransform) ? item.transform : (object)item.GetComponent(type);
	}

	static T Blank<T>(string name) where T : UnityEngine.Object => (T)Blank(typeof(T), name);

	/// <summary>
	/// The asset type needs a public parameterless constructor; the name set is the one the field
	/// or resource asked for.
	/// </summary>
	static UnityEngine.Object Blank(Type type, string name)
	{
		UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
		asset.name = name;
		return asset;
	}

	/// <summary>
	/// Finds or makes the object with this name under its menu (by name prefix), with the component.
	/// UI objects get a RectTransform; world objects hang from the scene root.
	/// </summary>
	static GameObject Make(string name, Type component, Transform parent = null, bool shared = true)
	{
		// Unshared calls always make a new object; shared ones reuse the registered object of that
		// name.
		if (!shared || !Objects.TryGetValue(name, out GameObject item))
		{
			// "Monkey" followed by a digit catches the seat models "Monkey0" to "Monkey21" but not
			// "MonkeyNames0"; the World prefixes and the 3D components cover the rest.
			bool world = World.Any(w => name.StartsWith(w)) || (name.StartsWith("Monkey") && char.IsDigit(name[6])) || (component != null && ThreeD.Contains(component));
			// An explicit parent always wins over the naming rules.
			parent = parent ?? ParentOf(name, world);
			item = world ? new GameObject(name) : new GameObject(name, typeof(RectTransform));
			if (parent != null)
				item.transform.SetParent(parent, false);
			if (shared)
				Objects[name] = item;
			if (item.transform is RectTransform rect)
				rect.sizeDelta = new Vector2(100, 30);
		}
		// Only a missing component is added, so repeated calls stack different components, as
		// InGamePlus gets both a Text and a Gradienta.
		if (component != null && component != typeof(Transform) && component != typeof(RectTransform) && item.GetComponent(component) == null)
			item.AddComponent(component);
		return item;
	}

	/// <summary>
	/// First match wins: the Parents table, then the scene root or "Audio" for world objects, then
	/// the longest menu prefix, else the canvas.
	/// </summary>
	static Transform ParentOf(string name, bool world)
	{
		// The longest matching key wins: "InGameCustomChatSend" matches both "InGame" and its own
		// key and hangs under InGameCustomChat, which matches only "InGame" and so hangs under
		// IngameMenu.
		string parent = Parents.Keys.Where(name.StartsWith).OrderByDescending(p => p.Length).Select(p => Parents[p]).FirstOrDefault();
		if (parent != null)
			return Make(parent, null).transform;
		// World objects outside the table hang at the root, except names ending in "Source", which
		// go under "Audio".
		if (world || name == "UICanvas")
			return name.EndsWith("Source") ? Make("Audio", null).transform : null;
		// A menu's prefix is its name without "Menu", matched case-sensitively: "CrewJoinRow"
		// matches CrewMenu and CrewJoinMenu and hangs under the longer CrewJoinMenu, while
		// "InGame..." names never match IngameMenu, so the table's "InGame" entry is what places
		// them there.
		string menu = Objects.Keys.Concat(MenuNames).Where(m => m.EndsWith("Menu") && m != name && name.StartsWith(m.Substring(0, m.Length - 4)))
			.OrderByDescending(m => m.Length).FirstOrDefault();
		return menu != null ? Make(menu, null).transform : Canvas.transform;
	}

	// Menus the prefix rule may hang objects under before their own field has been filled.
	static readonly string[] MenuNames =
	{
		"MainMenu", "CharacterMenu", "GunMenu", "StoreMenu", "SettingsMenu", "GameOverMenu", "GainedLevelMenu", "CrateMenu", "ArtifactsMenu",
		"RecordsMenu", "LogsMenu", "CrewMenu", "CrewOutMenu", "CrewInMenu", "CrewJoinMenu", "CrewCreateMenu", "CrewMineMenu", "CrewBoardsMenu",
		"CrewChatMenu", "CrewMottoMenu", "CrewKickMenu", "CrewChooseIconMenu", "IngameMenu", "DestinationMenu", "ChoosePlanetMenu",
		"SpaceMadnessMenu", "MatchmakingMenu", "PopupMenu", "TextInputMenu", "DrawMenu", "ColorMenu",
	};

	/// <summary>
	/// The few structures the scripts look up by name, index or layer.
	/// </summary>
	static void Structures(Game game)
	{
		// Each seat model template gets a collider and the bone chain SeatMonkey walks with Find,
		// built by Path under the same names.
		for (int i = 0; i < game.Monkeys.Length; i++)
		{
			GameObject monkey = game.Monkeys[i];
			monkey.AddComponent<SphereCollider>().center = new Vector3(0, 1.2f, 0);
			Transform chest = Path(monkey.transform, "rig/root/ORG-hips/ORG-spine/ORG-chest");
			Path(chest, "Badge").gameObject.AddComponent<MeshFilter>();
			Path(chest, "ORG-neck/ORG-head").localPosition = new Vector3(0, 0.3f, 0);
			foreach (string side in new[] { "R", "L" })
				Path(chest, "ORG-shoulder." + side + "/ORG-upper_arm." + side + "/ORG-forearm." + side);
			// Templates stay hidden; SeatMonkey activates its own copy.
			monkey.SetActive(false);
		}
		// Index 0 is skipped: SeatMonkey instantiates a gun only for a Gun above 0 and reads its
		// spark and flare through GetComponentInChildren.
		for (int i = 1; i < game.MonkeyGunObjects.Length; i++)
		{
			Path(game.MonkeyGunObjects[i].transform, "Spark").gameObject.AddComponent<ParticleSystem>();
			Path(game.MonkeyGunObjects[i].transform, "Flare").gameObject.AddComponent<LensFlare>();
		}
		foreach (GameObject gun in game.MonkeyGunObjects)
			gun.SetActive(false);
		for (int i = 0; i < game.ChatButtons.Length; i++)
		{
			((RectTransform)game.ChatButtons[i].transform).sizeDelta = new Vector2(160, 67);
			Make("Label", typeof(Text), game.ChatButtons[i].transform, false).GetComponent<Text>().text = ChatLines[i];
			// The rows beyond the first four open with their chat button.
			game.ChatButtons[i].gameObject.SetActive(i < 4);
		}
		game.InGameCustomChat.SetActive(false);
		// Six unregistered artifact roots at the scene root; each relic sits on layer 28, apart
		// from the seat layers 20 to 22 that SeatMonkey uses, and its "Part" has a renderer with a
		// material and a collider.
		for (int i = 0; i < 6; i++)
		{
			Transform root = new GameObject("Artifact" + i).transform;
			Transform relic = Path(root, "Relic" + i);
			relic.gameObject.layer = 28;
			Path(root, "Stand");
			GameObject part = Path(relic, "Part").gameObject;
			part.AddComponent<MeshRenderer>().material = new Material();
			part.AddComponent<SphereCollider>();
		}
		game.Artifact3DPanel.AddComponent<Button>();
		Make("Star", typeof(Image), game.Artifact3DPanel.transform, false);
		Make("ArtifactSoloBackdrop", typeof(Button));
		// These four must already be registered from the script fields, or the lookup throws; once
		// moved under the backdrop, hiding the backdrop hides them too.
		foreach (string name in new[] { "ArtifactsSoloContinue", "ArtifactsSoloBack", "ArtifactSoloBackdropName", "ArtifactSoloBackdropOwners" })
			Objects[name].transform.SetParent(Objects["ArtifactSoloBackdrop"].transform, false);
		// Adds a Button to each, on the registered object where a field already made it.
		foreach (string name in new[] { "ArtifactsSoloContinue", "ArtifactsSoloBack", "GameOverContinue", "DrawBack", "CrewJoinRow", "CrewChooseIconButton" })
			Make(name, typeof(Button));
		game.Artifact3DPanel.SetActive(false);
		Make("CrewChooseIconButton", typeof(Image));
		// Unshared children, so every row template has its own "Name" and the same child names
		// repeat across rows.
		foreach (string child in new[] { "Top", "Top2", "Name", "Members", "Career", "Weekly", "Tag" })
			Make(child, typeof(Text), game.CrewJoinRow.transform, false);
		Make("Icon", typeof(Image), game.CrewJoinRow.transform, false);
		((RectTransform)game.CrewJoinRow.transform).sizeDelta = new Vector2(600, 80);
		foreach (string child in new[] { "Number", "Name", "Value", "Tag" })
			Make(child, typeof(Text), game.CrewRow.transform, false);
		Make("ValueBox", typeof(Image), game.CrewRow.transform, false);
		Make("Icon", typeof(Image), game.CrewRow.transform, false);
		Make("CrewMineMembersRow", typeof(Image));
		foreach (string child in new[] { "Name", "Weekly", "Career" })
			Make(child, typeof(Text), game.CrewMineMembersRow.transform, false);
		GameObject kick = Make("KickButton", typeof(Button), game.CrewKickMenu.transform, false);
		Make("Label", typeof(Text), kick.transform, false);
		Make("CrewChatMessageObject", typeof(Text));
		Make("InGamePlus", typeof(Text));
		Make("InGamePlus", typeof(Gradienta));
		// WorldPlanet is a world object by its World prefix, yet gets an Image like the UI
		// planets.
		foreach (string name in new[] { "InGameChatbox", "InGamePlanet", "WorldPlanet", "DestinationPlanet", "ChoosePlanetPlanet" })
			Make(name, typeof(Image));
		((RectTransform)Objects["InGameRewardBar"].transform).sizeDelta = new Vector2(600, 20);
		((RectTransform)Objects["CrewMineMessageParent"].transform).sizeDelta = new Vector2(400, 30);
		// The self destruct button stands on a console between the seats, up to eye height.
		BoxCollider console = Make("TheButtonCollider", typeof(BoxCollider)).GetComponent<BoxCollider>();
		// With center 1.5 and height 3, the box spans local heights 0 to 3.
		console.center = new Vector3(0, 1.5f, 0);
		console.size = new Vector3(0.6f, 3, 0.6f);
		Objects["ButtonObject"].transform.position = new Vector3(64, -5, 9);
		NDraw draw = game.GetComponent<NDraw>();
		Make("ColorPicker", typeof(Button), draw.ColorHolder.transform, false).AddComponent<Image>();
		draw.ColorHolder.AddComponent<GridLayoutGroup>();
		foreach (GameObject grid in new[] { draw.GridHorizontal, draw.GridVertical })
		{
			grid.AddComponent<GridLayoutGroup>();
			((RectTransform)grid.transform).sizeDelta = new Vector2(480, 480);
			Make("Line", typeof(Image), grid.transform, false);
		}
		// Screen.width / 2 is integer division, so a width of 1081 centres the space at x 540.
		draw.DrawSpace.rectTransform.sizeDelta = new Vector2(480, 480);
		draw.DrawSpace.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		foreach (Image swatch in draw.DrawColors)
			swatch.gameObject.AddComponent<Button>();
	}

	/// <summary>
	/// Walks a slash path one name at a time, making any missing child, so a second call with the
	/// same path returns the same transform.
	/// </summary>
	static Transform Path(Transform from, string path)
	{
		foreach (string name in path.Split('/'))
		{
			Transform next = from.Find(name);
			if (next == null)
			{
				next = new GameObject(name).transform;
				next.SetParent(from, false);
			}
			from = next;
		}
		return from;
	}

	/// <summary>
	/// The string literals a routing method compares against, read from its compiled body.
	/// </summary>
	static IEnumerable<string> RoutedNames(Type type, string method)
	{
		// Looks up the public method by name and reads the raw bytes of its body; nothing is read
		// until Build enumerates the result.
		MethodInfo routing = type.GetMethod(method);
		byte[] code = routing.GetMethodBody().GetILAsByteArray();
		// Each position holding both marker bytes four apart is a candidate, and the four bytes
		// after the first marker are read as the token to resolve.
		for (int i = 0; i + 4 < code.Length; i++)
			if (code[i] == 0x72 && code[i + 4] == 0x70)
			{
				string text = null;
				// Byte matches that are not real string tokens make ResolveString throw an
				// ArgumentException and are skipped.
				try { text = routing.Module.ResolveString(BitConverter.ToInt32(code, i + 1)); } catch (ArgumentException) { }
				if (text != null)
					yield return text;
			}
	}
}
