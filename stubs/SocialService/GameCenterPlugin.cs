// Stand-in for the platform's sign-in, matchmaking, peer-message, leaderboard and achievement service (headless).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SocialService
{
	// The local player is signed in at once under LocalAlias. A match request fills the other seats with
	// stand-in opponents whose records use the game's own player record format. Messages the game sends are
	// recorded; a host hands in a peer's message with Receive, delivered like the service does: SendMessage
	// to the object and method the game names in its sends ("Camera", "SpaceGameCenter").
	public static class GameCenterPlugin
	{
		public static string LocalAlias = "Pilot";
		public static bool Authenticated;
		public static readonly List<string> Sent = new List<string>();
		public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
		public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
		public static int LeaderboardsShown;
		public static int AchievementsShown;
		static string ReceiverObject = "Camera";
		static string ReceiverMethod = "SpaceGameCenter";
		static Action<string> Disconnected;

		public static void Reset()
		{
			LocalAlias = "Pilot";
			Authenticated = false;
			Sent.Clear();
			Scores.Clear();
			Achievements.Clear();
			LeaderboardsShown = 0;
			AchievementsShown = 0;
			Disconnected = null;
		}

		public static bool Authenticate()
		{
			Authenticated = true;
			return true;
		}

		public static void FindMatch(int minPlayers, int maxPlayers, Action<string> found, Action<string> connected, Action<string> disconnected)
		{
			Disconnected = disconnected;
			found("GCID0");
			string[] keys = { "aaa", "bbb", "ccc" };
			for (int seat = 1; seat < maxPlayers; seat++)
				connected(OpponentRecord(keys[seat - 1]));
		}

		// "version,level,name,seed,key,gcid," then ",,,"-separated character, gun, badge, pro pack, planet name, planet.
		static string OpponentRecord(string key)
		{
			var flag = new string[144];
			for (int i = 0; i < flag.Length; i++)
				flag[i] = UnityEngine.Random.value < 0.3f ? UnityEngine.Random.Range(0, 144).ToString() : "-1";
			return "1,0,Player" + UnityEngine.Random.Range(23, 80) + "," + UnityEngine.Random.Range(-1000, 1000) + "," + key + "," + key + "1,,,,"
				+ UnityEngine.Random.Range(0, 22) + ",,," + UnityEngine.Random.Range(1, 6) + ",,," + string.Join(",", flag) + ",,,False,,,Planet"
				+ UnityEngine.Random.Range(1, 99) + ",,," + PlanetString();
		}

		static string PlanetString()
		{
			var colors = new string[3];
			for (int i = 0; i < colors.Length; i++)
				colors[i] = Channel() + "x" + Channel() + "x" + Channel();
			string clouds = UnityEngine.Random.value < 0.5f ? "0" : Fraction(0.25f, 0.75f) + "," + Fraction(0.25f, 0.75f);
			return UnityEngine.Random.Range(0, 1000) + ",," + string.Join(",", colors) + ",," + UnityEngine.Random.Range(0, 2) + ",," + UnityEngine.Random.Range(0, 2)
				+ ",," + clouds + ",," + (UnityEngine.Random.value < 0.8f ? Fraction(0.9f, 1f) : "0");
		}

		static string Channel()
		{
			return UnityEngine.Random.value.ToString("F1", CultureInfo.InvariantCulture);
		}

		static string Fraction(float min, float max)
		{
			return UnityEngine.Random.Range(min, max).ToString("F2", CultureInfo.InvariantCulture);
		}

		public static void Send(string objectName, string method, string message, bool reliable)
		{
			ReceiverObject = objectName;
			ReceiverMethod = method;
			Sent.Add(message);
		}

		public static void Receive(string message)
		{
			GameObject receiver = GameObject.Find(ReceiverObject);
			if (receiver != null)
				receiver.SendMessage(ReceiverMethod, message);
		}

		public static void Disconnect(string gcid)
		{
			if (Disconnected != null)
				Disconnected(gcid);
		}

		public static void ReportScore(string board, long value)
		{
			Scores[board] = value;
		}

		public static void ReportAchievement(string id, double percent)
		{
			Achievements[id] = percent;
		}

		public static void ShowLeaderboards()
		{
			LeaderboardsShown++;
		}

		public static void ShowAchievements()
		{
			AchievementsShown++;
		}
	}
}
