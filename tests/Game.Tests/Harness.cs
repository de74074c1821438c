using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AdsService;
using SocialService;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own server stand-in on a free loopback port, a temporary PlayerPrefs file and
/// the start program's scene on a fresh engine; input goes in by name as the start program's does.
/// </summary>
public abstract class GameTest : IDisposable
{
	public const string PlanetString = "253,,0.1x0.4x0.6,0.4x0.1x1.0,1.0x0.5x0.3,,1,,1,,0.36,0.45,,0.99";
	protected readonly GameServer.Server Server;
	protected string Prefs = Path.GetTempFileName();
	protected string Device = "device-a";
	protected string PlayerName = "Zorg";
	readonly System.Collections.Generic.Dictionary<string, string> DevicePrefs = new System.Collections.Generic.Dictionary<string, string>();
	protected GameObject Host;
	readonly System.Globalization.CultureInfo Culture = System.Globalization.CultureInfo.CurrentCulture;

	protected GameTest()
	{
		int port = FreePort();
		Server = new GameServer.Server("http://127.0.0.1:" + port + "/");
		Server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("PLAYERPREFS", Prefs);
	}

	protected static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	protected Game Game => Host.GetComponent<Game>();
	protected Menus Menu => Host.GetComponent<Menus>();

	/// <summary>
	/// Launches the game. A returning player has finished the tutorial and seen the one-time popups;
	/// saved values set in setup are there from the start.
	/// </summary>
	protected void Launch(bool returning = true, Action setup = null)
	{
		Headless.Reset();
		GameCenterPlugin.Reset();
		Advertisement.Reset();
		StoreController.Reset();
		// A launch is a new process: the palette NDraw keeps in a static is built again.
		NDraw.kColors = null;
		SystemInfo.deviceUniqueIdentifier = Device;
		UnityEngine.Random.InitState(7);
		if (returning && !PlayerPrefs.HasKey("LaunchedBefore"))
		{
			foreach (string seen in new[] { "LaunchedBefore", "SeenTutorial", "MissionedBefore", "SeenCrewTutorial", "SeenArtifactsTutorial", "SeenGunTutorial", "SeenDrawTutorial" })
				PlayerPrefs.SetInt(seen, 1);
			PlayerPrefs.SetString("GameCenterName", ",,");
			PlayerPrefs.SetString("PlayerName", PlayerName);
			PlayerPrefs.SetString("YourPlanetName", "Zorgon");
			PlayerPrefs.SetString("YourPlanet", PlanetString);
		}
		setup?.Invoke();
		Host = Scene.Build();
		Wait(1);
	}

	/// <summary>
	/// Quits (saving) and launches again on the same device.
	/// </summary>
	protected void Relaunch()
	{
		Headless.Quit();
		Launch();
	}

	/// <summary>
	/// Quits and launches the game as a returning player on a device, each device with its own saved data.
	/// </summary>
	protected void Use(string device, string playerName)
	{
		Headless.Quit();
		DevicePrefs[Device] = Prefs;
		Device = device;
		PlayerName = playerName;
		if (!DevicePrefs.TryGetValue(device, out Prefs))
			Prefs = Path.GetTempFileName();
		Environment.SetEnvironmentVariable("PLAYERPREFS", Prefs);
		Launch();
	}

	protected void Press(string name)
	{
		Assert.True(Headless.Press(name), "cannot press " + name);
		Headless.RunFrames(2);
	}

	protected void Type(string field, string text)
	{
		Assert.True(Headless.Type(field, text), "cannot type into " + field);
		Headless.RunFrames(2);
	}

	protected static void Wait(float seconds) => Headless.Run(seconds);

	protected static void Touch(float x, float y, TouchPhase phase)
	{
		Input.SetTouches(new Touch { position = new Vector2(x, y), phase = phase });
		Headless.RunFrames(2);
	}

	/// <summary>
	/// Runs the game until the condition holds, for at most the given game time.
	/// </summary>
	protected static void Until(Func<bool> condition, float seconds)
	{
		for (float waited = 0; !condition(); waited += Headless.FrameTime)
		{
			Assert.True(waited < seconds, "timed out");
			Headless.Step();
		}
	}

	protected static GameObject Find(string name) =>
		Headless.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).LastOrDefault(o => o.name == name);

	protected static string Text(string name) => Find(name).GetComponent<Text>().text;

	protected static string Text(string name, string parent) => Find(parent).transform.Find(name).GetComponent<Text>().text;

	protected static bool Shown(string name) => Find(name).activeInHierarchy;

	protected static string Popup() => Shown("PopupMenu") ? Text("PopupText") : null;

	/// <summary>
	/// Waits out the popup's delay and dismisses it with OK (or the given button).
	/// </summary>
	protected void Dismiss(string button = "PopupOK")
	{
		Wait(1);
		Press(button);
	}

	/// <summary>
	/// From the main menu to the first seconds of travel.
	/// </summary>
	protected void Fly()
	{
		Press("MainPlay");
		Wait(25);
		Assert.True(Shown("IngameMenu"));
	}

	public void Dispose()
	{
		Server.Dispose();
		System.Globalization.CultureInfo.CurrentCulture = Culture;
		foreach (string file in DevicePrefs.Values.Append(Prefs))
			File.Delete(file);
		Assert.Empty(Headless.Errors);
	}
}
