/*
 * Game-flow coroutines for the Game component, written as hand-rolled generator enumerators whose
 * MoveNext switches on _state to resume where the previous frame left off. The self-destruct
 * sequence drives the camera, button and lights frame by frame and then starts GameOver. The
 * launch countdown hands off to the travel loop, which starts reward payouts as mission progress
 * passes each reward position and starts TimeEnded once progress reaches 1. The crew coroutines
 * post to the server, wait on the WWW request, then parse its text and switch the crew menus.
 * Every enumerator reaches all game state through its stored self reference to the owning Game.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Text.RegularExpressions;

using Boo.Lang.Runtime;

public partial class Game : MonoBehaviour
{
	internal sealed partial class DestructGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
	{
		internal sealed partial class DestructEnumerator : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, System.Collections.IEnumerator
		{
			/// <summary>
			/// Unnumbered or initial states fall through the switch to the setup block below. Each
			/// numbered case resumes one phase, first advancing the shared timer at that phase's
			/// speed, so a phase lasts 1/speed seconds.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					// State 1 is the finished state, so further MoveNext calls keep returning
					// false.
					case 1:
						return false;
					case 2:
						return FaceButton();
					case 3:
						// At 1.5 per second the zoom phase lasts about 0.67 seconds.
						timer += Time.deltaTime * 1.5f;
						return ZoomToButton();
					case 4:
						timer += Time.deltaTime * 4f;
						return PushButtonDown();
					case 5:
						timer += Time.deltaTime * 3f;
						return ReleaseButton();
					case 6:
						timer += Time.deltaTime * 3f;
						return HoldOnButton();
					case 7:
						timer += Time.deltaTime * 5f;
						return TurnToMonkey();
					case 8:
						return StartSelfDestruct();
					case 9:
						// At 0.3 per second the self-destruct phase lasts about 3.3 seconds of
						// shaking before GameOver starts.
						timer += Time.deltaTime * 0.3f;
						return SelfDestruct();
				}
				// First-call setup: stops the countdown, button pushing and travel, and marks the
				// game ended before the camera sequence begins. The menu fade is yielded so that
				// state 2 (FaceButton) runs only after that fade finishes.
				self.StopCoroutine("StartCountdown");
				self.StopPushingButton();
				Guns.AllowFireReload = false;
				self.traveling = false;
				Menus.GameEnded = true;
				self.touchingChat = false;
				self.ResetChatButtons();
				self.StartCoroutine_Auto(self.DetuneBattleMusic());
				return Yield(2, self.StartCoroutine_Auto(Game.Menu.Fade(0.5f, 1f)));
			}

			/// <summary>
			/// Runs once: it shows every monkey name at full opacity, hides the gun and in-game
			/// menus, then places the camera just above the button and turns the button to share
			/// the camera's yaw toward the player's model. It steps the camera back one unit and
			/// looks down at the button before handing straight to the zoom phase with the timer at
			/// zero.
			/// </summary>
			private bool FaceButton()
			{
				for (index = 0; index < self.MonkeyNames.Length; index++)
				{
					alpha = 1;
					color = self.MonkeyNames[index].color;
					color.a = alpha;
					self.MonkeyNames[index].color = color;
					self.MonkeyNames[index].gameObject.SetActive(true);
				}
				self.VignetteMenu.SetActive(true);
				self.StartCoroutine_Auto(Game.Menu.Fade(0f, 2f));
				camera = self.GetComponent<Camera>();
				self.SpaceMonkeys[Menus.YourIndex].Model.SetActive(true);
				self.GunsMenu.SetActive(false);
				self.IngameMenu.SetActive(false);
				Guns.Unequip();
				self.transform.position = self.ButtonItself.transform.position + new Vector3(0, 0.16f, 0);
				// Looking at the model's x and z at the camera's own height keeps this turn
				// horizontal, so yaw holds only the heading.
				self.transform.LookAt(new Vector3(self.SpaceMonkeys[playerIndex].Model.transform.position.x, self.transform.position.y, self.SpaceMonkeys[playerIndex].Model.transform.position.z));
				yaw = self.transform.eulerAngles.y;
				buttonAngles = self.ButtonObject.transform.eulerAngles;
				buttonAngles.y = yaw;
				self.ButtonObject.transform.eulerAngles = buttonAngles;
				// Translate moves in local space, so this backs the camera one unit away from the
				// direction it now faces.
				self.transform.Translate(new Vector3(0, 0, -1));
				cameraHeight = self.ButtonItself.transform.position.y + 0.16f;
				cameraPosition = self.transform.localPosition;
				cameraPosition.y = cameraHeight;
				self.transform.localPosition = cameraPosition;
				self.transform.LookAt(self.ButtonItself.transform.position - new Vector3(0, 0.25f, 0));
				timer = 0;
				return ZoomToButton();
			}

			private bool ZoomToButton()
			{
				// Each frame below 1 narrows the field of view from 65 to 60 and resumes here in
				// state 3; at 1 the button's resting height is recorded for the push and release
				// phases.
				if (timer < 1f)
				{
					camera.fieldOfView = Mathf.Lerp(65f, 60f, timer);
					return YieldDefault(3);
				}
				playedSwitch = false;
				buttonY = self.ButtonItself.localPosition.y;
				timer = 0;
				return PushButtonDown();
			}

			private bool PushButtonDown()
			{
				if (timer < 1f)
				{
					// At speed 4 the push takes 0.25 seconds, and the switch sound plays once when
					// timer crosses 0.3, about 0.075 seconds in; playedSwitch keeps it from
					// repeating each frame.
					if (!playedSwitch && timer >= 0.3f)
					{
						playedSwitch = true;
						Menus.PlaySound(self.SwitchSource);
					}
					camera.fieldOfView = Mathf.Lerp(60f, 58f, timer);
					// The button sinks 0.33 units below the height recorded in ZoomToButton, so
					// the release phase can lerp exactly back to it.
					pushY = Mathf.Lerp(buttonY, buttonY - 0.33f, timer);
					pushPosition = self.ButtonItself.localPosition;
					pushPosition.y = pushY;
					self.ButtonItself.localPosition = pushPosition;
					return YieldDefault(4);
				}
				timer = 0;
				return ReleaseButton();
			}

			private bool ReleaseButton()
			{
				if (timer < 1f)
				{
					camera.fieldOfView = Mathf.Lerp(58f, 56f, timer);
					releaseY = Mathf.Lerp(buttonY - 0.33f, buttonY, timer);
					releasePosition = self.ButtonItself.localPosition;
					releasePosition.y = releaseY;
					self.ButtonItself.localPosition = releasePosition;
					return YieldDefault(5);
				}
				timer = 0;
				return HoldOnButton();
			}

			private bool HoldOnButton()
			{
				if (timer < 1f)
				{
					camera.fieldOfView = Mathf.Lerp(56f, 54f, timer);
					return YieldDefault(6);
				}
				// The target rotation is found by looking at the player's head and reading the
				// result, then the original rotation is restored so TurnToMonkey can blend between
				// the two.
				fromRotation = self.transform.rotation;
				self.transform.LookAt(self.SpaceMonkeys[playerIndex].Head.position + new Vector3(0, 0.3f, 0));
				toRotation = self.transform.rotation;
				self.transform.rotation = fromRotation;
				timer = 0;
				return TurnToMonkey();
			}

			private bool TurnToMonkey()
			{
				if (timer < 1f)
				{
					camera.fieldOfView = Mathf.Lerp(54f, 60f, timer);
					// Lerping from the current rotation each frame with a factor of timer*1.3
					// eases in and reaches the target before timer hits 1.
					self.transform.rotation = Quaternion.Lerp(self.transform.rotation, toRotation, timer * 1.3f);
					return YieldDefault(7);
				}
				Menus.PlaySound(self.BingSource);
				// After the turn a sound plays and the coroutine waits 0.6 seconds before resuming
				// in state 8.
				return Yield(8, new WaitForSeconds(0.6f));
			}

			private bool StartSelfDestruct()
			{
				// Captures the starting position and angles that SelfDestruct offsets each frame,
				// and resets the per-run flags so the explosion sound can play once.
				self.StartCoroutine_Auto(Game.Menu.FadeColor(0.5f, Color.red, 0.15f));
				Menus.PlaySound(self.EarthquakeSource);
				fromPosition = self.transform.position;
				flashTimer = 0;
				playedExplosion = false;
				shakePhase = default(Vector2);
				fromAngles = self.transform.eulerAngles;
				timer = 0;
				return SelfDestruct();
			}

			private bool SelfDestruct()
			{
				if (timer < 1f)
				{
					flashTimer += Time.deltaTime;
					// flashTimer wraps back to zero every 0.07 seconds.
					if (!(flashTimer < 0.07f))
					{
						flashTimer = 0;
					}
					// The explosion sound plays once, when timer passes 0.5, roughly 1.7 seconds
					// into this phase.
					if (!(timer < 0.5f) && !playedExplosion)
					{
						Menus.PlaySound(self.ExplosionSource);
						playedExplosion = true;
					}
					for (index = 0; index < self.MonkeyLights.Length; index++)
					{
						// Abs of sin(timer*20) pulses every monkey light between its default
						// colour and red several times over the phase.
						self.MonkeyLights[index].color = Color.Lerp(self.MonkeyLightsDefaultColor, Color.red, Mathf.Abs(Mathf.Sin(timer * 20)));
					}
					// Only 60 percent of the way to a point 0.3 above the player's head is
					// covered, since the factor is timer*0.6 and timer stops below 1.
					self.transform.position = Vector3.Lerp(fromPosition, self.SpaceMonkeys[playerIndex].Head.position + new Vector3(0, 0.3f, 0), timer * 0.6f);
					shakePhase.x = shakePhase.x + 1.2f * Time.deltaTime * 50f * timer;
					shakePhase.y = shakePhase.y + 0.8f * Time.deltaTime * 50f * timer;
					// Both shake phases speed up and the amplitude grows with timer, so the shake
					// starts at zero and becomes stronger toward the explosion.
					shake = new Vector2(Mathf.Sin(shakePhase.x) * 0.5f * timer, Mathf.Sin(shakePhase.y) * 1f) * 5f * timer;
					self.transform.eulerAngles = fromAngles + new Vector3(shake.x, shake.y, 0);
					camera.fieldOfView = Mathf.Lerp(60f, 90f, timer);
					return YieldDefault(9);
				}
				self.EarthquakeSource.Stop();
				if (!Menus.MuteMusic)
				{
					self.BattleMusic.clip = self.DestructSong;
					self.BattleMusic.Play();
					self.BattleMusic.pitch = 1f;
				}
				// The sequence ends here: the destruct song replaces battle music unless music is
				// muted, and GameOver starts with the player's index.
				self.StartCoroutine_Auto(self.GameOver(playerIndex));
				YieldDefault(1);
				return false;
			}
		}
	}

	[Serializable]
	internal sealed class GameOverGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		/// <summary>
		/// Index of the player passed in by the caller, copied into each enumerator that
		/// GetEnumerator creates.
		/// </summary>
		internal int pusherIndex;

		internal Game self;

		public GameOverGenerator(int PusherIndex, Game self_)
		{
			pusherIndex = PusherIndex;
			self = self_;
		}

		/// <summary>
		/// Each enumeration gets a fresh enumerator carrying the same constructor arguments, so
		/// runs never share progress.
		/// </summary>
		public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new GameOverEnumerator(pusherIndex, self);
		}

		[Serializable]
		internal sealed class GameOverEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			/// <summary>
			/// Per-run working fields for the game-over sequence; they live on the enumerator so
			/// values persist across yields.
			/// </summary>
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

			public GameOverEnumerator(int PusherIndex, Game self_)
			{
				pusherIndex = PusherIndex;
				self = self_;
			}
		}
	}

	[Serializable]
	internal sealed class GameOverXPBarGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		/// <summary>
		/// Bar fractions before and after the match, whether a level was gained, and the XP earned,
		/// all copied into each enumerator.
		/// </summary>
		internal float previousProgress;

		internal float newProgress;

		internal bool gainedLevel;

		internal int xpEarned;

		internal Game self;

		public GameOverXPBarGenerator(float PreviousProgress, float NewProgress, bool GainedLevel, int XPEarned, Game self_)
		{
			previousProgress = PreviousProgress;
			newProgress = NewProgress;
			gainedLevel = GainedLevel;
			xpEarned = XPEarned;
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new GameOverXPBarEnumerator(previousProgress, newProgress, gainedLevel, xpEarned, self);
		}

		[Serializable]
		internal sealed class GameOverXPBarEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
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

			public GameOverXPBarEnumerator(float PreviousProgress, float NewProgress, bool GainedLevel, int XPEarned, Game self_)
			{
				previousProgress = PreviousProgress;
				newProgress = NewProgress;
				gainedLevel = GainedLevel;
				xpEarned = XPEarned;
				self = self_;
			}

			/// <summary>
			/// On the first call the labels show the current level's XP and "+ 0 XP". The coroutine
			/// then waits 0.5 seconds, starts the incrementer sound in state 2, and animates in
			/// state 3 at 0.4 per second, taking 2.5 seconds.
			/// </summary>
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
				// Shows XP inside the current level over XP needed to finish it; for example, 1250
				// total, 1000 at level start and 500 to complete gives "250 / 500 XP".
				self.GameOverXPProgress.text = string.Concat(string.Concat(string.Concat((Game.Menu.Experience() - Game.Menu.TotalExperienceAtLevel(Game.Menu.Level())).ToString(), " / "), Game.Menu.ExperienceForCompletingLevel(Game.Menu.Level()).ToString()), " XP");
				self.GameOverXP.text = "+ 0 XP";
				// After a level-up the bar fills from empty, because previousProgress measured the
				// old level.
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

			/// <summary>
			/// While t is below 1, the fill scale, the earned counter and the in-level XP all lerp
			/// from zero together. At 1 the sound swaps to a ding and the labels are set to exact
			/// values, so rounding cannot leave them short.
			/// </summary>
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
	internal sealed class StartCountdownGenerator : Boo.Lang.GenericGenerator<object>
	{
		internal Game self;

		public StartCountdownGenerator(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new StartCountdownEnumerator(self);
		}

		[Serializable]
		internal sealed class StartCountdownEnumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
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

			public StartCountdownEnumerator(Game self_)
			{
				self = self_;
			}

			/// <summary>
			/// The first call zeroes the distance and diamond labels and enters Countdown at once.
			/// State 2 resumes the countdown and state 3 resumes travel, each once per frame.
			/// </summary>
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
				// Whole seconds before and after subtracting deltaTime are compared to find
				// crossings; for example, 3.02 minus 0.05 gives 2.97, so 3 differs from 2 and a
				// beep plays with chat "COUNTDOWN: 3".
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
				// Reached when the countdown is at or below zero. It clamps the time, announces
				// launch, sends the message, enables the button, and allocates one reward flag per
				// reward position before travel begins.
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
				// The match length is chosen between the tuned minimum and maximum time using the
				// random seed, so progress gains deltaTime divided by that many seconds each
				// frame.
				self.MissionProgress = self.MissionProgress + Time.deltaTime / Mathf.Lerp(Menus.Tune("MatchMinimumTime"), Menus.Tune("MatchMaximumTime"), self.TriangleWave(Mathf.Abs(Menus.RandomSeed) + 95));
				RectTransform track = self.InGameRewardIndicators[0].transform.parent.gameObject.GetComponent<RectTransform>();
				// Maps progress onto the track with its centre as zero: width 400 at progress 0.25
				// gives x = 100 - 200 = -100.
				shipX = self.MissionProgress * track.rect.width - track.rect.width / 2;
				shipPosition = self.InGameShip.localPosition;
				shipPosition.x = shipX;
				self.InGameShip.localPosition = shipPosition;
				// The remaining bar shrinks as 1 - progress and is clamped so it never turns
				// negative.
				remaining = Mathf.Clamp(1f - self.MissionProgress, 0f, 99999f);
				barScale = self.InGameProgressBar.localScale;
				barScale.x = remaining;
				self.InGameProgressBar.localScale = barScale;
				// Distance is progress times the visible scalar, rounded to hundredths: progress
				// 0.5 and scalar 3 gives "1.50".
				self.InGameDistance.text = (Mathf.Round(self.MissionProgress * self.LYVisibleScalar * 100) * 0.01f).ToString("F2");
				// The planet grows with the square of progress, reaching scale 25 at arrival; at
				// progress 0.5 it is 6.25.
				self.WorldPlanet.localScale = Vector3.one * self.MissionProgress * self.MissionProgress * 25f;
				// Each reward position pays out once: its flag is set before AddRewards starts,
				// and its indicator is hidden.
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
				// When progress reaches 1 it is clamped, TimeEnded starts, and this coroutine ends
				// without yielding again.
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
	internal sealed class AddRewardsGenerator : Boo.Lang.GenericGenerator<WaitForSeconds>
	{
		internal int index;

		internal Game self;

		public AddRewardsGenerator(int Index, Game self_)
		{
			index = Index;
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator()
		{
			return new AddRewardsEnumerator(index, self);
		}

		[Serializable]
		internal sealed class AddRewardsEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
		{
			internal int count;

			internal float startY;

			internal Vector3 plusPosition;

			internal int index;

			internal Game self;

			public AddRewardsEnumerator(int Index, Game self_)
			{
				index = Index;
				self = self_;
			}

			/// <summary>
			/// The setup resets the "+" label to its original height, shows the reward value, and
			/// starts MovePlus. The coroutine then adds one diamond, resuming in state 2 after each
			/// 0.2-second wait.
			/// </summary>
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
				// Adds diamonds one at a time until count reaches the reward value, so a reward of
				// 5 takes about one second. Stopping the cash-register sound before playing it
				// restarts it for each diamond.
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
	internal sealed class CheckCrewGenerator : Boo.Lang.GenericGenerator<WWW>
	{
		internal Game self;

		public CheckCrewGenerator(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WWW> GetEnumerator()
		{
			return new CheckCrewEnumerator(self);
		}

		[Serializable]
		internal sealed class CheckCrewEnumerator : Boo.Lang.GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
		{
			internal WWWForm form;

			internal WWW request;

			internal string[] parts;

			internal Game self;

			public CheckCrewEnumerator(Game self_)
			{
				self = self_;
			}

			/// <summary>
			/// State 2 runs after the request completes; any other entry first hides the crew row
			/// and rate-limits, ending at once if fewer than 60 units have passed since the last
			/// crew check.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
					case 1:
						return false;
					case 2:
						if (string.IsNullOrEmpty(request.error))
						{
							// The reply is colon-separated; the first field picks the outcome and
							// fewer than two fields counts as a format error.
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
				// The device ID is posted so the server can look up this player's crew; the
				// coroutine resumes in state 2 once the WWW finishes.
				form = new WWWForm();
				form.AddField("DeviceID", Settings.DeviceID);
				request = new WWW(RuntimeServices.op_Addition(RuntimeServices.op_Addition("https://game-server.example/System/", App.SystemName), "/CrewCheck.php"), form);
				return Yield(2, request);
			}
		}
	}

	[Serializable]
	internal sealed class CrewUnfilledGenerator : Boo.Lang.GenericGenerator<WWW>
	{
		internal Game self;

		public CrewUnfilledGenerator(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WWW> GetEnumerator()
		{
			return new CrewUnfilledEnumerator(self);
		}

		[Serializable]
		internal sealed class CrewUnfilledEnumerator : Boo.Lang.GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
		{
			internal WWW request;

			internal Game self;

			public CrewUnfilledEnumerator(Game self_)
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
						// An empty reply means no joinable crews: a popup is shown, search is
						// disabled and the out-of-crew menu returns. Otherwise a successful
						// ParseUnfilled lists ParsedUnfilledCrew, and a failed parse is a format
						// error.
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
	internal sealed class SearchCrewGenerator : Boo.Lang.GenericGenerator<WWW>
	{
		internal Game self;

		public SearchCrewGenerator(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<WWW> GetEnumerator()
		{
			return new SearchCrewEnumerator(self);
		}

		[Serializable]
		internal sealed class SearchCrewEnumerator : Boo.Lang.GenericGeneratorEnumerator<WWW>, System.Collections.IEnumerator
		{
			internal string inviteCode;

			internal WWWForm form;

			internal WWW request;

			internal Game self;

			public SearchCrewEnumerator(Game self_)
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
						// A reply of "0" means the invite code matched nothing, so the list falls
						// back to UnfilledCrews. A successful parse lists the matches with the
						// flag set to true, unlike the unfilled listing.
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
				// The search button is disabled before posting the typed invite code, and the
				// coroutine resumes in state 2 once the request completes.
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
	internal sealed partial class CrewTopsScrollGenerator : Boo.Lang.GenericGenerator<object>
	{
		internal Game self;

		public CrewTopsScrollGenerator(Game self_)
		{
			self = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new CrewTopsScrollEnumerator(self);
		}
	}
}
