// Stand-in for the game's server: in-memory state (crews, members, chat, records, logs, stats) and the endpoint handlers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public sealed class ServerState
	{
		const int Limit = 20;
		const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		sealed class Device { public int Id; public string Secret, Name = "", GCStat; public bool HasStats; public int Gold, Xp, Level; public List<Flight> Flights = new List<Flight>(); public Crew Crew; }
		sealed class Flight { public Device Who; public long Start; public int Distance; public bool Abandoned; }
		sealed class Member { public Device Dev; public string Name; public int Weekly, Career; public long Week; }
		sealed class Message { public int Id; public string Name, Text; }
		sealed class Crew
		{
			public int Id, Icon; public string Name, Code, Tag, Motto, Founded; public bool Private; public Member Captain;
			public List<Member> Members = new List<Member>(); public List<Message> Chat = new List<Message>();
		}

		readonly object gate = new object();
		readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();
		readonly List<Crew> crews = new List<Crew>();
		readonly List<Flight> flights = new List<Flight>();
		int lastDevice, lastCrew, lastMessage;

		/// <summary>The last sign-in report a device sent (GCStat.php), for a host to read.</summary>
		public string SignInReport(string deviceId)
		{
			lock (gate) return devices.TryGetValue(deviceId, out Device d) ? d.GCStat : null;
		}

		/// <summary>Answers one request; null when the endpoint is not served (the front end replies 404).</summary>
		public string Handle(string endpoint, IDictionary<string, string> fields)
		{
			string F(string k) => fields != null && fields.TryGetValue(k, out var v) && v != null ? v : "";
			int N(string k) => int.TryParse(F(k).Trim(), NumberStyles.Integer, Inv, out var n) ? n : 0;
			lock (gate)
			{
				Device d = endpoint == "CrewUnfilled.php" || endpoint == "CrewSearch.php" ? null : DeviceFor(F("DeviceID"));
				Crew c = crews.Find(x => x.Id == N("CrewID"));
				switch (endpoint)
				{
					case "CrewCheck.php":
						return d.Crew != null ? "1:" + Yours(d) + ":" + d.Secret : "-1:" + d.Secret;
					case "CrewUnfilled.php":
						return string.Join("~", crews.Where(x => !x.Private && x.Members.Count < Limit).OrderByDescending(x => x.Id).Take(10).Select(Entry));
					case "CrewSearch.php":
						c = crews.Find(x => Same(x.Code, F("InviteCode").Trim()));
						return c == null ? "0" : Entry(c);
					case "CrewJoin.php":
						if (c == null || (d.Crew != c && c.Private && !Same(c.Code, F("InviteCode").Trim()))) return "-1";
						if (d.Crew != c)
						{
							if (c.Members.Count >= Limit) return "-2";
							Leave(d);
							Join(d, c, Safe(F("PlayerName")));
						}
						return "1:" + Yours(d);
					case "CrewCreate.php":
						Leave(d);
						c = new Crew { Id = ++lastCrew, Name = Safe(F("CrewName")), Tag = Safe(F("CrewTag")), Motto = Safe(F("CrewMotto")), Icon = N("CrewIcon"),
							Private = F("CrewPrivacy") == "1", Code = NewCode(), Founded = DateTime.UtcNow.ToString("yyyy-MM-dd", Inv) };
						crews.Add(c);
						Join(d, c, Safe(F("PlayerName")));
						return "1:" + Yours(d);
					case "CrewLeave.php":
						Leave(d);
						return "1";
					case "CrewKick.php":
						if (c == null || c.Captain.Dev != d) return "-1";
						Member kicked = c.Members.Find(m => m.Dev.Id == N("KickNum"));
						if (kicked == null || kicked == c.Captain) return "-2";
						Leave(kicked.Dev);
						return Yours(d);
					case "CrewMottoP.php":
						if (c == null || c.Captain.Dev != d) return "-1";
						c.Motto = Safe(F("CrewMotto"));
						c.Private = F("CrewPrivacy") == "1";
						return "1";
					case "SendMessage.php":
					case "GetMessages.php":
						if (d.Crew == null) return "-1:" + d.Secret;
						List<Message> chat = d.Crew.Chat;
						if (endpoint == "SendMessage.php")
						{
							chat.Add(new Message { Id = ++lastMessage, Name = Safe(F("PlayerName")), Text = Safe(F("Message")) });
							if (chat.Count > 50) chat.RemoveAt(0);
						}
						int after = N("LastMID");
						string lines = string.Join(";", chat.Where(m => m.Id > after).Select(m => m.Name + "," + m.Text));
						return "1:" + (chat.Count > 0 ? chat[chat.Count - 1].Id : after) + ":" + lines + ":" + d.Secret;
					case "CrewBoards.php":
						bool career = F("IsCareer") == "1";
						List<Crew> order = crews.OrderByDescending(x => career ? CareerOf(x) : WeeklyOf(x)).ThenBy(x => x.Id).ToList();
						int rank = d.Crew == null ? -1 : order.IndexOf(d.Crew);
						string At(int i) => rank >= 0 && i >= 0 && i < order.Count ? Entry(order[i]) : "0";
						string top = string.Join("~", Enumerable.Range(0, 10).Select(i => i < order.Count ? Entry(order[i]) : "0"));
						return string.Join("`", top, At(rank) + "~" + At(rank - 1) + "~" + At(rank + 1), (rank + 1).ToString(Inv), "0", "0");
					case "CrewAdvance.php":
						int progress = N("Progress"), distance = Math.Abs(N("MissionProgress"));
						string name = Safe(F("PlayerName"));
						if (name != "") d.Name = name;
						if (d.Crew != null)
						{
							Member me = MemberOf(d);
							if (me.Week != WeekStart().Ticks) { me.Weekly = 0; me.Week = WeekStart().Ticks; }
							me.Weekly += progress;
							me.Career += progress + N("Progress2");
							if (name != "") me.Name = name;
						}
						Flight f = new Flight { Who = d, Start = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Distance = distance, Abandoned = distance < 100 };
						d.Flights.Add(f);
						flights.Add(f);
						d.HasStats = true;
						d.Gold += progress;
						d.Xp += distance;
						d.Level += 1;
						return "1";
					case "Records.php":
						return Records(d, N("Mode"));
					case "Logs.php":
						return "1" + string.Concat(Enumerable.Reverse(d.Flights).Select(x => ":" + x.Start + "," + (x.Start + x.Distance) + "," + (x.Abandoned ? "1" : "0")));
					case "NameCheck.php":
						string wanted = Safe(F("Name"));
						if (wanted != "" && devices.Values.Any(x => x != d && x.Name != "" && Same(Unescape(x.Name), Unescape(wanted)))) return "Deny_Name";
						if (wanted != "") d.Name = wanted;
						return "Allow_Name";
					case "GCStat.php":
						d.GCStat = F("GCStat");
						return "1";
					case "checkStats.php":
						return d.HasStats ? "1:" + d.Gold + ":" + d.Xp + ":" + d.Level : "0";
					case "grg.php":
						d.Gold = 0;
						return "1";
					default:
						return null;
				}
			}
		}

		string Records(Device d, int mode)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			List<(Device Who, long Start, long End)> rows;
			if (mode == 3)
				rows = devices.Values.Where(x => x.Flights.Count > 0).Select(x => (x, x.Flights[0].Start, x.Flights[0].Start + x.Gold))
					.OrderByDescending(r => r.Item3 - r.Item2).ThenBy(r => r.Item2).ToList();
			else
			{
				long from = mode == 0 ? now - now % 86400 : mode == 1 ? now - 7 * 86400 : long.MinValue;
				rows = flights.Where(x => x.Start >= from).OrderByDescending(x => x.Distance).ThenBy(x => x.Start)
					.Select(x => (x.Who, x.Start, x.Start + x.Distance)).ToList();
			}
			string Row((Device Who, long Start, long End) r) =>
				new string(Unescape(r.Who.Name).Where(ch => ch != ',' && ch != ';' && ch != ':').ToArray()) + "," + r.Start + "," + r.End;
			string top = string.Join(";", rows.Take(10).Select(Row));
			int at = rows.FindIndex(r => r.Who == d);
			if (at < 0) return "1:" + top + "::1";
			int first = Math.Max(0, at - 1);
			return "1:" + top + ":" + string.Join(";", rows.Skip(first).Take(at + 2 - first).Select(Row)) + ":" + (first + 1);
		}

		Device DeviceFor(string key)
		{
			if (!devices.TryGetValue(key, out Device d))
				devices[key] = d = new Device { Id = ++lastDevice, Secret = RandomNumberGenerator.GetString("abcdefghijklmnopqrstuvwxyz" + Letters, 16) };
			return d;
		}

		string NewCode()
		{
			string code;
			do code = RandomNumberGenerator.GetString(Letters, 8); while (crews.Any(x => x.Code == code));
			return code;
		}

		void Join(Device d, Crew c, string name)
		{
			Member m = new Member { Dev = d, Name = name, Week = WeekStart().Ticks };
			c.Members.Add(m);
			if (c.Captain == null) c.Captain = m;
			d.Crew = c;
		}

		void Leave(Device d)
		{
			Crew c = d.Crew;
			if (c == null) return;
			Member m = MemberOf(d);
			int at = c.Members.IndexOf(m);
			c.Members.RemoveAt(at);
			d.Crew = null;
			if (c.Members.Count == 0) crews.Remove(c);
			else if (c.Captain == m) c.Captain = c.Members[at % c.Members.Count];
		}

		static Member MemberOf(Device d) => d.Crew.Members.Find(m => m.Dev == d);
		static int WeeklyOf(Member m) => m.Week == WeekStart().Ticks ? m.Weekly : 0;
		static int WeeklyOf(Crew c) => c.Members.Sum(WeeklyOf);
		static int CareerOf(Crew c) => c.Members.Sum(m => m.Career);
		static string Flag(bool b) => b ? "1" : "0";
		static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		static string Unescape(string s) { try { return Uri.UnescapeDataString(s); } catch (Exception) { return s; } }

		/// <summary>Monday 00:00 UTC of the current conquest week.</summary>
		static DateTime WeekStart()
		{
			DateTime today = DateTime.UtcNow.Date;
			return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
		}

		/// <summary>Values arrive escaped; any separator that still arrives raw is percent-encoded so replies stay parseable.</summary>
		static string Safe(string s)
		{
			StringBuilder b = new StringBuilder();
			foreach (char ch in s) b.Append(":,;~^`\r\n".IndexOf(ch) >= 0 ? "%" + ((int)ch).ToString("X2", Inv) : ch.ToString());
			return b.ToString();
		}

		/// <summary>A crew in the list format (ParseUnfilled).</summary>
		static string Entry(Crew c) => string.Join(";", c.Captain.Name, c.Name, c.Members.Count, c.Icon, c.Tag, c.Motto, c.Id, Flag(c.Private),
			WeeklyOf(c) + "," + CareerOf(c));

		/// <summary>The device's crew in the "your crew" format (ParseYourCrew).</summary>
		static string Yours(Device d)
		{
			Crew c = d.Crew;
			string members = string.Join("^", c.Members.Select(m => m.Dev.Id + "," + m.Name + "," + WeeklyOf(m) + "," + m.Career));
			int secondsLeft = (int)(WeekStart().AddDays(7) - DateTime.UtcNow).TotalSeconds;
			return string.Join(";", c.Id, c.Name, c.Members.IndexOf(MemberOf(d)), c.Members.IndexOf(c.Captain), members, c.Code, c.Members.Count,
				c.Icon, c.Tag, c.Motto, Flag(c.Private), c.Founded, secondsLeft);
		}
	}
}
