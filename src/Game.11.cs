using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Text.RegularExpressions;

using Boo.Lang.Runtime;

public partial class Game : MonoBehaviour
{
	internal sealed partial class bs : Boo.Lang.GenericGenerator<YieldInstruction>
	{
		internal sealed partial class bt : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
		{
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						return FaceButton();
					case 3:
						sc += Time.deltaTime * 1.5f;
						return ZoomToButton();
					case 4:
						sc += Time.deltaTime * 4f;
						return PushButtonDown();
					case 5:
						sc += Time.deltaTime * 3f;
						return ReleaseButton();
					case 6:
						sc += Time.deltaTime * 3f;
						return HoldOnButton();
					case 7:
						sc += Time.deltaTime * 5f;
						return TurnToMonkey();
					case 8:
						return StartSelfDestruct();
					case 9:
						sc += Time.deltaTime * 0.3f;
						return SelfDestruct();
				}
				sy.StopCoroutine("StartCountdown");
				sy.StopPushingButton();
				Guns.AllowFireReload = false;
				sy.traveling = false;
				Menus.GameEnded = true;
				sy.touchingChat = false;
				sy.ResetChatButtons();
				sy.StartCoroutine_Auto(sy.DetuneBattleMusic());
				return Yield(2, sy.StartCoroutine_Auto(Game.Menu.Fade(0.5f, 1f)));
			}

			private bool FaceButton()
			{
				for (sa = 0; sa < sy.MonkeyNames.Length; sa++)
				{
					sn = 1;
					so = sy.MonkeyNames[sa].color;
					so.a = sn;
					sy.MonkeyNames[sa].color = so;
					sy.MonkeyNames[sa].gameObject.SetActive(true);
				}
				sy.VignetteMenu.SetActive(true);
				sy.StartCoroutine_Auto(Game.Menu.Fade(0f, 2f));
				sb = sy.GetComponent<Camera>();
				sy.SpaceMonkeys[Menus.YourIndex].Model.SetActive(true);
				sy.GunsMenu.SetActive(false);
				sy.IngameMenu.SetActive(false);
				Guns.Unequip();
				sy.transform.position = sy.ButtonItself.transform.position + new Vector3(0, 0.16f, 0);
				sy.transform.LookAt(new Vector3(sy.SpaceMonkeys[sx].Model.transform.position.x, sy.transform.position.y, sy.SpaceMonkeys[sx].Model.transform.position.z));
				sp = sy.transform.eulerAngles.y;
				sq = sy.ButtonObject.transform.eulerAngles;
				sq.y = sp;
				sy.ButtonObject.transform.eulerAngles = sq;
				sy.transform.Translate(new Vector3(0, 0, -1));
				sr = sy.ButtonItself.transform.position.y + 0.16f;
				ss = sy.transform.localPosition;
				ss.y = sr;
				sy.transform.localPosition = ss;
				sy.transform.LookAt(sy.ButtonItself.transform.position - new Vector3(0, 0.25f, 0));
				sc = 0;
				return ZoomToButton();
			}

			private bool ZoomToButton()
			{
				if (sc < 1f)
				{
					sb.fieldOfView = Mathf.Lerp(65f, 60f, sc);
					return YieldDefault(3);
				}
				sd = false;
				se = sy.ButtonItself.localPosition.y;
				sc = 0;
				return PushButtonDown();
			}

			private bool PushButtonDown()
			{
				if (sc < 1f)
				{
					if (!sd && sc >= 0.3f)
					{
						sd = true;
						Menus.PlaySound(sy.SwitchSource);
					}
					sb.fieldOfView = Mathf.Lerp(60f, 58f, sc);
					st = Mathf.Lerp(se, se - 0.33f, sc);
					su = sy.ButtonItself.localPosition;
					su.y = st;
					sy.ButtonItself.localPosition = su;
					return YieldDefault(4);
				}
				sc = 0;
				return ReleaseButton();
			}

			private bool ReleaseButton()
			{
				if (sc < 1f)
				{
					sb.fieldOfView = Mathf.Lerp(58f, 56f, sc);
					sv = Mathf.Lerp(se - 0.33f, se, sc);
					sw = sy.ButtonItself.localPosition;
					sw.y = sv;
					sy.ButtonItself.localPosition = sw;
					return YieldDefault(5);
				}
				sc = 0;
				return HoldOnButton();
			}

			private bool HoldOnButton()
			{
				if (sc < 1f)
				{
					sb.fieldOfView = Mathf.Lerp(56f, 54f, sc);
					return YieldDefault(6);
				}
				sf = sy.transform.rotation;
				sy.transform.LookAt(sy.SpaceMonkeys[sx].Head.position + new Vector3(0, 0.3f, 0));
				sg = sy.transform.rotation;
				sy.transform.rotation = sf;
				sc = 0;
				return TurnToMonkey();
			}

			private bool TurnToMonkey()
			{
				if (sc < 1f)
				{
					sb.fieldOfView = Mathf.Lerp(54f, 60f, sc);
					sy.transform.rotation = Quaternion.Lerp(sy.transform.rotation, sg, sc * 1.3f);
					return YieldDefault(7);
				}
				Menus.PlaySound(sy.BingSource);
				return Yield(8, new WaitForSeconds(0.6f));
			}

			private bool StartSelfDestruct()
			{
				sy.StartCoroutine_Auto(Game.Menu.FadeColor(0.5f, Color.red, 0.15f));
				Menus.PlaySound(sy.EarthquakeSource);
				sh = sy.transform.position;
				si = 0;
				sj = false;
				sk = default(Vector2);
				sl = sy.transform.eulerAngles;
				sc = 0;
				return SelfDestruct();
			}

			private bool SelfDestruct()
			{
				if (sc < 1f)
				{
					si += Time.deltaTime;
					if (!(si < 0.07f))
					{
						si = 0;
					}
					if (!(sc < 0.5f) && !sj)
					{
						Menus.PlaySound(sy.ExplosionSource);
						sj = true;
					}
					for (sa = 0; sa < sy.MonkeyLights.Length; sa++)
					{
						sy.MonkeyLights[sa].color = Color.Lerp(sy.MonkeyLightsDefaultColor, Color.red, Mathf.Abs(Mathf.Sin(sc * 20)));
					}
					sy.transform.position = Vector3.Lerp(sh, sy.SpaceMonkeys[sx].Head.position + new Vector3(0, 0.3f, 0), sc * 0.6f);
					sk.x = sk.x + 1.2f * Time.deltaTime * 50f * sc;
					sk.y = sk.y + 0.8f * Time.deltaTime * 50f * sc;
					sm = new Vector2(Mathf.Sin(sk.x) * 0.5f * sc, Mathf.Sin(sk.y) * 1f) * 5f * sc;
					sy.transform.eulerAngles = sl + new Vector3(sm.x, sm.y, 0);
					sb.fieldOfView = Mathf.Lerp(60f, 90f, sc);
					return YieldDefault(9);
				}
				sy.EarthquakeSource.Stop();
				if (!Menus.MuteMusic)
				{
					sy.BattleMusic.clip = sy.DestructSong;
					sy.BattleMusic.Play();
					sy.BattleMusic.pitch = 1f;
				}
				sy.StartCoroutine_Auto(sy.GameOver(sx));
				YieldDefault(1);
				return false;
			}
		}
	}

	[Serializable]
	internal sealed class bu : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal int pusherIndex;

		internal Game self;

		public bu(int PusherIndex, Game self_)
		{
			pusherIndex = PusherIndex;
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new bv(pusherIndex, self);
		}

		[Serializable]
		internal sealed class bv : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal int index;

			internal Material[] materials;

			internal int materialIndex;

			internal float timer;

			internal int step;

			internal float progress;

			internal int firstIndex;

			internal int secondIndex;

			internal int thirdIndex;

			internal Vector3 firstPosition;

			internal int fourthIndex;

			internal Vector3 secondPosition;

			internal int fifthIndex;

			internal Vector3 thirdPosition;

			internal int pusherIndex;

			internal Game self;

			public bv(int PusherIndex, Game self_)
			{
				pusherIndex = PusherIndex;
				self = self_;
			}
		}
	}

	[Serializable]
	internal sealed class bw : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal float previousProgress;

		internal float newProgress;

		internal bool gainedLevel;

		internal int xpEarned;

		internal Game self;

		public bw(float PreviousProgress, float NewProgress, bool GainedLevel, int XPEarned, Game self_)
		{
			previousProgress = PreviousProgress;
			newProgress = NewProgress;
			gainedLevel = GainedLevel;
			xpEarned = XPEarned;
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new bx(previousProgress, newProgress, gainedLevel, xpEarned, self);
		}

		[Serializable]
		internal sealed class bx : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal float fromFill;

			internal float toFill;

			internal float t;

			internal float fill;

			internal Vector3 fillScale;

			internal float previousProgress;

			internal float newProgress;

			internal bool gainedLevel;

			internal int xpEarned;

			internal Game self;

			public bx(float PreviousProgress, float NewProgress, bool GainedLevel, int XPEarned, Game self_)
			{
				previousProgress = PreviousProgress;
				newProgress = NewProgress;
				gainedLevel = GainedLevel;
				xpEarned = XPEarned;
				self = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						Menus.PlaySound(self.IncrementerSource);
						t = 0;
						return CountUp();
					case 3:
						t += Time.deltaTime * 0.4f;
						return CountUp();
				}
				self.GameOverXPProgress.text = string.Concat(string.Concat(string.Concat((Game.Menu.Experience() - Game.Menu.TotalExperienceAtLevel(Game.Menu.Level())).ToString(), " / "), Game.Menu.ExperienceForCompletingLevel(Game.Menu.Level()).ToString()), " XP");
				self.GameOverXP.text = "+ 0 XP";
				if (gainedLevel)
				{
					fromFill = 0;
				}
				else
				{
					fromFill = previousProgress;
				}
				toFill = newProgress;
				return Yield(2, new WaitForSeconds(0.5f));
			}

			private bool CountUp()
			{
				if (t < 1f)
				{
					fill = Mathf.Lerp(fromFill, toFill, t);
					fillScale = self.GameOverXPFill.localScale;
					fillScale.x = fill;
					self.GameOverXPFill.localScale = fillScale;
					self.GameOverXP.text = string.Concat(string.Concat("+", Mathf.Round(Mathf.Lerp(0f, xpEarned, t)).ToString()), " XP");
					self.GameOverXPProgress.text = string.Concat(string.Concat(string.Concat(Mathf.Round(Mathf.Lerp(0f, Game.Menu.Experience() - Game.Menu.TotalExperienceAtLevel(Game.Menu.Level()), t)).ToString(), " / "), Game.Menu.ExperienceForCompletingLevel(Game.Menu.Level()).ToString()), " XP");
					return YieldDefault(3);
				}
				self.IncrementerSource.Stop();
				Menus.PlaySound(self.DingSource);
				self.GameOverXP.text = string.Concat(string.Concat("+", xpEarned.ToString()), " XP");
				self.GameOverXPProgress.text = string.Concat(string.Concat(string.Concat((Game.Menu.Experience() - Game.Menu.TotalExperienceAtLevel(Game.Menu.Level())).ToString(), " / "), Game.Menu.ExperienceForCompletingLevel(Game.Menu.Level()).ToString()), " XP");
				YieldDefault(1);
				return false;
			}
		}
	}

	[Serializable]
	internal sealed class cb : Boo.Lang.GenericGenerator<object>
	{
		internal Game self;

		public cb(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new cc(self);
		}

		[Serializable]
		internal sealed class cc : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{
			internal int previousSecond;

			internal int currentSecond;

			internal bool[] rewardsGiven;

			internal int rewardIndex;

			internal float shipX;

			internal Vector3 shipPosition;

			internal float remaining;

			internal Vector3 barScale;

			internal Game self;

			public cc(Game self_)
			{
				self = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						return Countdown();
					case 3:
						return Travel();
				}
				self.InGameDistance.text = "0.00";
				self.InGameDiamonds.text = "0";
				return Countdown();
			}

			private bool Countdown()
			{
				if (self.countdownTime > 0)
				{
					previousSecond = (int)self.countdownTime;
					self.countdownTime = self.countdownTime - Time.deltaTime;
					currentSecond = (int)self.countdownTime;
					if (self.countdownTime > 0)
					{
						if (previousSecond != currentSecond)
						{
							Menus.PlaySound(self.BeepLowSource);
							if (Settings.Language == "English")
							{
								self.AddChat(RuntimeServices.op_Addition("COUNTDOWN: ", previousSecond));
							}
							else
							{
								self.AddChat(previousSecond.ToString());
							}
						}
						return YieldDefault(2);
					}
				}
				self.countdownTime = 0;
				Menus.PlaySound(self.BeepHighSource);
				if (Settings.Language == "English")
				{
					self.AddChat("BLAST OFF!!!");
				}
				self.SendSMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition("2:", Menus.MyKey), ":0"), true);
				self.traveling = true;
				self.TheButton.interactable = true;
				self.timeCount = 0;
				rewardsGiven = new bool[self.RewardPositions.Length];
				return Travel();
			}

			private bool Travel()
			{
				self.MissionProgress = self.MissionProgress + Time.deltaTime / Mathf.Lerp(Menus.Tune("MatchMinimumTime"), Menus.Tune("MatchMaximumTime"), self.TriangleWave(Mathf.Abs(Menus.RandomSeed) + 95));
				RectTransform track = self.InGameRewardIndicators[0].transform.parent.gameObject.GetComponent<RectTransform>();
				shipX = self.MissionProgress * track.rect.width - track.rect.width / 2;
				shipPosition = self.InGameShip.localPosition;
				shipPosition.x = shipX;
				self.InGameShip.localPosition = shipPosition;
				remaining = Mathf.Clamp(1f - self.MissionProgress, 0f, 99999f);
				barScale = self.InGameProgressBar.localScale;
				barScale.x = remaining;
				self.InGameProgressBar.localScale = barScale;
				self.InGameDistance.text = (Mathf.Round(self.MissionProgress * self.LYVisibleScalar * 100) * 0.01f).ToString("F2");
				self.WorldPlanet.localScale = Vector3.one * self.MissionProgress * self.MissionProgress * 25f;
				for (rewardIndex = 0; rewardIndex < self.RewardPositions.Length; rewardIndex++)
				{
					if (rewardsGiven[rewardIndex])
					{
						continue;
					}
					if (self.MissionProgress < self.RewardPositions[rewardIndex])
					{
						continue;
					}
					rewardsGiven[rewardIndex] = true;
					self.StartCoroutine_Auto(self.AddRewards(rewardIndex));
					self.InGameRewardIndicators[rewardIndex].SetActive(false);
				}
				if (!(self.MissionProgress < 1f))
				{
					self.MissionProgress = 1f;
					self.StartCoroutine_Auto(self.TimeEnded());
					return false;
				}
				return YieldDefault(3);
			}
		}
	}

	[Serializable]
	internal sealed class cd : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal int index;

		internal Game self;

		public cd(int Index, Game self_)
		{
			index = Index;
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new ce(index, self);
		}

		[Serializable]
		internal sealed class ce : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal int count;

			internal float startY;

			internal Vector3 plusPosition;

			internal int index;

			internal Game self;

			public ce(int Index, Game self_)
			{
				index = Index;
				self = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						count++;
						return AddDiamonds();
				}
				startY = self.InGamePlusOriginalPosition;
				plusPosition = self.InGamePlus.localPosition;
				plusPosition.y = startY;
				self.InGamePlus.localPosition = plusPosition;
				self.InGamePlus.GetComponent<Text>().text = "+" + self.RewardValues[index];
				self.StartCoroutine_Auto(self.MovePlus());
				count = 0;
				return AddDiamonds();
			}

			private bool AddDiamonds()
			{
				if (count < self.RewardValues[index])
				{
					self.MissionDiamondsCollected = self.MissionDiamondsCollected + 1;
					self.CashRegisterSource.Stop();
					Menus.PlaySound(self.CashRegisterSource);
					self.InGameDiamonds.text = self.MissionDiamondsCollected.ToString();
					return Yield(2, new WaitForSeconds(0.2f));
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	[Serializable]
	internal sealed class cj : Boo.Lang.GenericGenerator<WWW>
	{
		internal Game self;

		public cj(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WWW> GetEnumerator()
		{
			return new ck(self);
		}

		[Serializable]
		internal sealed class ck : Boo.Lang.GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
		{
			internal WWWForm form;

			internal WWW request;

			internal string[] parts;

			internal Game self;

			public ck(Game self_)
			{
				self = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						if (string.IsNullOrEmpty(request.error))
						{
							parts = Regex.Split(request.text, ":");
							if (parts.Length < 2)
							{
								self.CrewFormatError("01");
							}
							else
							{
								Saver.Set("Secret", parts[1]);
								if (parts[0] == "0")
								{
									self.CrewFormatError("A1");
								}
								else if (parts[0] == "00")
								{
									self.CrewFormatError("A2");
								}
								else if (parts[0] == "-1")
								{
									self.CrewChatLastMessageID = 0;
									Saver.Set("CrewID", 0);
									Saver.Set("CrewMembers", 0);
									Saver.Set("Secret", parts[1]);
									Saver.Save();
									self.StartCoroutine_Auto(self.CrewUnfilled());
								}
								else if (parts[0] == "1" && self.ParseYourCrew(parts[1]))
								{
									Saver.Set("Secret", parts[2]);
									self.InCrew();
								}
								else
								{
									self.CrewFormatError("1");
								}
							}
						}
						else
						{
							self.CrewConnectionError();
						}
						YieldDefault(1);
						return false;
				}
				self.CrewRow.SetActive(false);
				if (self.TimeSinceLastCrewButton < 60)
				{
					YieldDefault(1);
					return false;
				}
				self.TimeSinceLastCrewButton = 0;
				self.CrewLoadingWheel.SetActive(true);
				self.CrewOutMenu.SetActive(false);
				self.CrewInMenu.SetActive(false);
				form = new WWWForm();
				form.AddField("DeviceID", Settings.DeviceID);
				request = new WWW(RuntimeServices.op_Addition(RuntimeServices.op_Addition("https://game-server.example/System/", App.SystemName), "/CrewCheck.php"), form);
				return Yield(2, request);
			}
		}
	}

	[Serializable]
	internal sealed class cl : Boo.Lang.GenericGenerator<WWW>
	{
		internal Game self;

		public cl(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WWW> GetEnumerator()
		{
			return new cm(self);
		}

		[Serializable]
		internal sealed class cm : Boo.Lang.GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
		{
			internal WWW request;

			internal Game self;

			public cm(Game self_)
			{
				self = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						if (string.IsNullOrEmpty(request.error))
						{
							if (request.text == string.Empty)
							{
								Game.Menu.Popup("No available teams. Create your own!");
								self.CrewSearchButton.interactable = false;
								self.CrewSearchCancelButton.interactable = false;
								self.CrewSearchInput.text = string.Empty;
								self.CrewLoadingWheel.SetActive(false);
								self.CrewOutMenu.SetActive(true);
							}
							else if (self.ParseUnfilled(request.text))
							{
								self.CrewSearchButton.interactable = false;
								self.CrewSearchCancelButton.interactable = false;
								self.CrewSearchInput.text = string.Empty;
								self.ListJoinableCrews(self.ParsedUnfilledCrew, false);
							}
							else
							{
								self.CrewFormatError("0");
							}
						}
						else
						{
							self.CrewConnectionError();
						}
						YieldDefault(1);
						return false;
				}
				request = new WWW(RuntimeServices.op_Addition(RuntimeServices.op_Addition("https://game-server.example/System/", App.SystemName), "/CrewUnfilled.php"));
				return Yield(2, request);
			}
		}
	}

	[Serializable]
	internal sealed class cn : Boo.Lang.GenericGenerator<WWW>
	{
		internal Game self;

		public cn(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WWW> GetEnumerator()
		{
			return new co(self);
		}

		[Serializable]
		internal sealed class co : Boo.Lang.GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
		{
			internal string inviteCode;

			internal WWWForm form;

			internal WWW request;

			internal Game self;

			public co(Game self_)
			{
				self = self_;
			}

			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						if (string.IsNullOrEmpty(request.error))
						{
							if (request.text == "0")
							{
								Game.Menu.Popup(Loc.L("NoCode"));
								self.CrewSearchButton.interactable = false;
								self.ListJoinableCrews(self.UnfilledCrews, false);
							}
							else if (self.ParseUnfilled(request.text))
							{
								self.CrewSearchButton.interactable = false;
								self.ListJoinableCrews(self.ParsedUnfilledCrew, true);
							}
							else
							{
								self.CrewFormatError("2");
							}
						}
						else
						{
							self.CrewConnectionError();
						}
						YieldDefault(1);
						return false;
				}
				self.CrewOutMenu.SetActive(false);
				self.CrewLoadingWheel.SetActive(true);
				self.CrewSearchButton.interactable = false;
				inviteCode = self.CrewSearchInput.text;
				form = new WWWForm();
				form.AddField("InviteCode", inviteCode);
				request = new WWW(RuntimeServices.op_Addition(RuntimeServices.op_Addition("https://game-server.example/System/", App.SystemName), "/CrewSearch.php"), form);
				return Yield(2, request);
			}
		}
	}

	[Serializable]
	internal sealed partial class cp : Boo.Lang.GenericGenerator<object>
	{
		internal Game self;

		public cp(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new CrewTopsScrollEnumerator(self);
		}
	}
}
