/*
 * Encodes and decodes the colon-separated multiplayer messages and applies their effects. Outgoing
 * messages start with a numeric type and the sender's Menus.MyKey and go through SendSMessage to
 * Menus.GameCenterSend. Incoming ones arrive at SpaceGameCenter, which dispatches on the type to
 * chat, look-direction, weapon, push and shot handling. Local shots (GunsFiredRayHit) and reported
 * shots (ShootGunOpponent) both start StunPlayer, which runs a timed stun with UI and chat
 * feedback. SpaceMonkeys, MonkeyShadows and MonkeyLights are indexed in step with
 * Menus.OnlinePlayers, and saved lives, currency, experience and gun stats are read and updated
 * through Saver and Menu.
 */
using System;
using Boo.Lang.Runtime;

public partial class Game : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Serializes a planet into one string whose top-level fields are separated by ",,": seed,
	/// colors, type, oceans, clouds and city. Colors are "rxgxb" with one decimal and are joined by
	/// single commas, and the clouds field holds "density,transparency", so only the doubled comma
	/// marks a field boundary. Example: seed 42, colors (1,0.5,0) and (0.2,0.2,0.2), type 3, no
	/// oceans, no clouds and city density 0.5 give "42,,1.0x0.5x0.0,0.2x0.2x0.2,,1,,0,,0,,0.50".
	/// </summary>
	public virtual string PlanetToString(Planet Plan)
	{
		var text = Plan.Seed.ToString();
		text = RuntimeServices.op_Addition(text, ",,");
		int index = 0;
		while (index < Plan.Colors.Length)
		{
			if (index != 0)
			{
				text = RuntimeServices.op_Addition(text, ",");
			}
			text = RuntimeServices.op_Addition(text, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Plan.Colors[index].r.ToString("F1", System.Globalization.CultureInfo.InvariantCulture), "x"), Plan.Colors[index].g.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)), "x"), Plan.Colors[index].b.ToString("F1", System.Globalization.CultureInfo.InvariantCulture)));
			index++;
		}
		text = RuntimeServices.op_Addition(text, ",,");
		// Any nonzero type is written as "1", so the string keeps only whether the type is zero.
		if (Plan.PlanetType == 0)
		{
			text = RuntimeServices.op_Addition(text, "0");
		}
		else
		{
			text = RuntimeServices.op_Addition(text, "1");
		}
		text = RuntimeServices.op_Addition(text, ",,");
		if (!Plan.Oceans)
		{
			text = RuntimeServices.op_Addition(text, "0");
		}
		else
		{
			text = RuntimeServices.op_Addition(text, "1");
		}
		text = RuntimeServices.op_Addition(text, ",,");
		if (!Plan.Clouds)
		{
			text = RuntimeServices.op_Addition(text, "0");
		}
		else
		{
			text = RuntimeServices.op_Addition(text, RuntimeServices.op_Addition(RuntimeServices.op_Addition(Plan.CloudDensity.ToString(System.Globalization.CultureInfo.InvariantCulture), ","), Plan.CloudTransparency.ToString(System.Globalization.CultureInfo.InvariantCulture)));
		}
		text = RuntimeServices.op_Addition(text, ",,");
		if (!Plan.City)
		{
			text = RuntimeServices.op_Addition(text, "0");
		}
		else
		{
			text = RuntimeServices.op_Addition(text, Plan.CityDensity.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
		}
		return text;
	}

	/// <summary>
	/// Parses "x,y,z,w" as built by SendLookInfo into a quaternion. A string shorter than four
	/// characters, or one with fewer than four comma parts, gives identity. Extra parts are
	/// ignored, and a non-numeric part makes float.Parse throw a FormatException.
	/// </summary>
	public virtual UnityEngine.Quaternion LookString(string lookStr)
	{
		UnityEngine.Quaternion result;
		if (lookStr.Length < 4)
		{
			result = UnityEngine.Quaternion.identity;
		}
		else
		{
			string[] parts = lookStr.Split(",".ToCharArray());
			if (parts.Length >= 4)
			{
				float x = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
				float y = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
				float z = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
				float w = float.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture);
				result = new UnityEngine.Quaternion(x, y, z, w);
			}
			else
			{
				result = UnityEngine.Quaternion.identity;
			}
		}
		return result;
	}

	/// <summary>
	/// Sends type 3 reliably. Only the chat button index travels, and each receiver shows the label
	/// of its own button with that index.
	/// </summary>
	public virtual void SendPrebuilt(int chatNum)
	{
		SendSMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("3:", Menus.MyKey), ":"), chatNum), true);
	}

	/// <summary>
	/// Sends type 4 reliably as "4:key:text"; SpaceGameCenter reads only the third colon-separated
	/// field of it.
	/// </summary>
	public virtual void SendCustom(string customMsg)
	{
		SendSMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("4:", Menus.MyKey), ":"), customMsg), true);
	}

	/// <summary>
	/// Coroutine that every 0.2 seconds computes the local look direction relative to a yaw-only
	/// base. It broadcasts the direction as type 5 when it has moved more than 5 degrees since the
	/// last send, or on the first pass. Sends are unreliable, and the last sent value is kept in
	/// the LastLook field.
	/// </summary>
	public virtual System.Collections.IEnumerator SendLookInfo()
	{
		var FirstFrame = true;
		while (true)
		{
			UnityEngine.Quaternion MyLookDirection = default(UnityEngine.Quaternion);
			// The rotation is set to identity and turned about world Y by Gyro.DefaultYRotation to
			// get the base, then restored, so the object's rotation is unchanged by this step.
			UnityEngine.Quaternion PrevRot = transform.rotation;
			transform.rotation = UnityEngine.Quaternion.identity;
			transform.Rotate(new UnityEngine.Vector3(0, ((Gyro)GetComponent(typeof(Gyro))).DefaultYRotation, 0), UnityEngine.Space.World);
			UnityEngine.Quaternion NewBase = transform.rotation;
			transform.rotation = PrevRot;
			MyLookDirection = UnityEngine.Quaternion.Inverse(NewBase) * transform.rotation;
			// RotateTowards caps the rotation at 70 degrees from the base before it is made
			// relative to the base, so a look 100 degrees away is sent as 70 degrees in the same
			// direction.
			MyLookDirection = UnityEngine.Quaternion.Inverse(NewBase) * UnityEngine.Quaternion.RotateTowards(NewBase, transform.rotation, 70);
			if (UnityEngine.Quaternion.Angle(LastLook, MyLookDirection) > 5 || FirstFrame)
			{
				LastLook = MyLookDirection;
				// The components are joined by commas, which keeps the whole quaternion inside one
				// colon-separated field (parts[3] on receipt).
				string lookDir = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(MyLookDirection.x.ToString(System.Globalization.CultureInfo.InvariantCulture), ","), MyLookDirection.y.ToString(System.Globalization.CultureInfo.InvariantCulture)), ","), MyLookDirection.z.ToString(System.Globalization.CultureInfo.InvariantCulture)), ","), MyLookDirection.w.ToString(System.Globalization.CultureInfo.InvariantCulture));
				SendSMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("5:", Menus.MyKey), ":"), Menus.NEscapeURL(Menus.PlayerName)), ":"), lookDir), false);
				// With allFake set, the same message is fed into the local SpaceGameCenter under
				// the keys "aaa" and "bbb", so any online players with those keys get this look
				// direction locally.
				if (allFake)
				{
					SpaceGameCenter(
						RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("5:", "aaa"), ":"), Menus.NEscapeURL(Menus.PlayerName)), ":"), lookDir));
					SpaceGameCenter(
						RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("5:", "bbb"), ":"), Menus.NEscapeURL(Menus.PlayerName)), ":"), lookDir));
				}
				FirstFrame = false;
			}
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Hides the model and shadow of each online player whose GCID matches and posts a colored chat
	/// line. The loop does not stop at the first match, and slots without a Model are skipped.
	/// </summary>
	public virtual void MultiplayerPlayerDisconnected(string GCID)
	{
		for (int i = 0; i < Menus.OnlinePlayers.Count; i++)
		{
			if (Menus.OnlinePlayers[i].GCID == GCID && SpaceMonkeys[i].Model)
			{
				SpaceMonkeys[i].Model.SetActive(false);
				MonkeyShadows[i].SetActive(false);
				if (Settings.Language == "English")
				{
					AddChat(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("<color=#", SpaceMonkeys[i].ChatColor), ">"), Menus.OnlinePlayers[i].Name), "</color> disconnected"));
				}
				else
				{
					AddChat(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("<color=#", SpaceMonkeys[i].ChatColor), ">"), Menus.OnlinePlayers[i].Name), ":</color> "), Loc.L("OpponentDisconnected")));
				}
			}
		}
	}

	/// <summary>
	/// Every outgoing message in this code passes through here; reliable is true for chat and shots
	/// and false for look updates.
	/// </summary>
	public virtual void SendSMessage(string msgStr, bool reliable)
	{
		Menus.GameCenterSend("Camera", "SpaceGameCenter", msgStr, reliable);
	}

	/// <summary>
	/// Dispatches an incoming "type:..." message. A null or empty message and a non-integer type
	/// are ignored, and each branch checks its own minimum field count, so short messages fall
	/// through silently. Type 2 zeroes countdownTime, 3 and 4 are chat, 5 is look, 6 is push, 7 is
	/// weapon drawn and 8 is a shot.
	/// </summary>
	public virtual void SpaceGameCenter(string msg)
	{
		if (msg == null || msg.Length < 1)
		{
			return;
		}
		string[] parts = msg.Split(":".ToCharArray());
		int type;
		if (!int.TryParse(parts[0], out type))
		{
			return;
		}
		if (type == 2)
		{
			countdownTime = 0;
		}
		else if ((type == 3 || type == 4) && parts.Length >= 3)
		{
			var text = parts[2];
			int senderIndex = Menus.OnlineKeyToIndex(parts[1]);
			// The sender key must map to a valid index in both OnlinePlayers and SpaceMonkeys
			// before any chat is posted.
			if (senderIndex < 0 || senderIndex >= Menus.OnlinePlayers.Count || senderIndex >= SpaceMonkeys.Length)
			{
				return;
			}
			if (type == 3)
			{
				int chatNum;
				if (!int.TryParse(text, out chatNum))
				{
					return;
				}
				// An out-of-range chat number drops the message. Otherwise the text comes from the
				// Label of the local ChatButtons entry and is shown in upper case.
				if (chatNum >= 0 && chatNum < ChatButtons.Length)
				{
					UnityEngine.UI.Text label = (UnityEngine.UI.Text)ChatButtons[chatNum].gameObject.transform.Find("Label").GetComponent(typeof(UnityEngine.UI.Text));
					text = label.text;
				}
				else
				{
					return;
				}
				AddChat(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("<color=#", SpaceMonkeys[Menus.OnlineKeyToIndex(parts[1])].ChatColor), ">"), Menus.OnlinePlayers[Menus.OnlineKeyToIndex(parts[1])].Name), ":</color> "), text.ToUpper()));
			}
			else
			{
				// Custom text passes through Menus.NUnEscapeURL and then Menus.Profanity before it
				// is shown.
				AddChat(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("<color=#", SpaceMonkeys[Menus.OnlineKeyToIndex(parts[1])].ChatColor), ">"), Menus.OnlinePlayers[Menus.OnlineKeyToIndex(parts[1])].Name), ":</color> "), Menus.Profanity(Menus.NUnEscapeURL(text))));
			}
		}
		else if (type == 5 && parts.Length >= 4)
		{
			// The layout is "5:key:name:look". The name at parts[2] is not read here; the key
			// alone selects the player.
			var key = parts[1];
			var look = parts[3];
			int index = 0;
			while (index < Menus.OnlinePlayers.Count)
			{
				if (Menus.OnlinePlayers[index].Key == key)
				{
					SpaceMonkeys[index].LookDirection = LookString(look);
					break;
				}
				index++;
			}
		}
		else if (type == 6 && parts.Length >= 3)
		{
			var key = parts[1];
			float pushTime;
			if (!float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out pushTime))
			{
				return;
			}
			// If no player has the key, pusherIndex stays 0.
			var pusherIndex = 0;
			for (int i = 0; i < Menus.OnlinePlayers.Count; i++)
			{
				if (Menus.OnlinePlayers[i].Key == key)
				{
					pusherIndex = i;
					break;
				}
			}
			if (traveling)
			{
				// The push time is truncated toward zero, so 3.9 becomes 3. Destruct starts only
				// while traveling; otherwise the message has no effect.
				firstPushTime = (int)pushTime;
				StartCoroutine(Destruct(pusherIndex));
			}
		}
		else if (type == 7 && parts.Length >= 3)
		{
			var key = parts[1];
			bool drawn;
			// bool.TryParse accepts "True" or "False" in any letter case; any other text drops the
			// message.
			if (!bool.TryParse(parts[2], out drawn))
			{
				return;
			}
			int index = 0;
			while (index < Menus.OnlinePlayers.Count)
			{
				if (Menus.OnlinePlayers[index].Key == key)
				{
					SpaceMonkeys[index].WeaponDrawn = drawn;
					break;
				}
				index++;
			}
		}
		else if (type == 8 && parts.Length >= 4)
		{
			var shooterKey = parts[1];
			var shooteeKey = parts[2];
			// The hit point is "x,y,z" as built by GunsFiredRayHit. Fewer than three parts, or any
			// non-numeric part, drops the message.
			var hit = System.Text.RegularExpressions.Regex.Split(parts[3], ",");
			float hitX;
			float hitY;
			float hitZ;
			if (hit.Length < 3 || !float.TryParse(hit[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hitX) || !float.TryParse(hit[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hitY) || !float.TryParse(hit[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hitZ))
			{
				return;
			}
			// An unknown shooter key falls back to index 0. A shootee that is not found, such as
			// the empty key sent on a miss, stays -1 and means no one is stunned. Because of the
			// else-if, a player matching the shooter key is never taken as the shootee.
			var shooterIndex = 0;
			var shooteeIndex = -1;
			for (int i = 0; i < Menus.OnlinePlayers.Count; i++)
			{
				if (Menus.OnlinePlayers[i].Key == shooterKey)
				{
					shooterIndex = i;
				}
				else if (Menus.OnlinePlayers[i].Key == shooteeKey)
				{
					shooteeIndex = i;
				}
			}
			StartCoroutine(ShootGunOpponent(shooterIndex, shooteeIndex, new UnityEngine.Vector3(hitX, hitY, hitZ)));
		}
	}

	/// <summary>
	/// Replays a remote player's shot: it restarts the muzzle particle, shows a spark at the hit
	/// point, plays the fire sound, stuns the target if there is one and fades the gun flare. It
	/// returns at once when the shooter has no GunParticle.
	/// </summary>
	public virtual System.Collections.IEnumerator ShootGunOpponent(int ShooterIndex, int ShooteeIndex, UnityEngine.Vector3 HitPoint)
	{
		if (!SpaceMonkeys[ShooterIndex].GunParticle)
		{
			yield break;
		}
		SpaceMonkeys[ShooterIndex].GunParticle.Stop();
		SpaceMonkeys[ShooterIndex].GunParticle.Clear();
		SpaceMonkeys[ShooterIndex].GunParticle.Play();
		Gun.ExecuteSpark(HitPoint, UnityEngine.Vector3.zero);
		if (!Menus.MuteSounds)
		{
			// The weapon is chosen by the second element of the shooter's Prefix minus one, and
			// the sound plays halfway between the shooter's model and this object.
			UnityEngine.AudioSource.PlayClipAtPoint(Gun.Weapons[int.Parse(Menus.OnlinePlayers[ShooterIndex].Prefix[1])-1].Fire, UnityEngine.Vector3.Lerp(SpaceMonkeys[ShooterIndex].Model.transform.position, transform.position, 0.5f), 1.0f);
		}
		if (ShooteeIndex != -1)
		{
			// TheShooterArrayIndex ends equal to ShooterIndex when that is below
			// OnlinePlayers.Count, and 0 otherwise. The stun starts only for a ShooteeIndex in
			// that same range.
			int TheShooterArrayIndex = 0;
			for (int i = 0; i < Menus.OnlinePlayers.Count; i++)
			{
				if (i == ShooterIndex)
				{
					TheShooterArrayIndex = i;
				}
			}
			for (int j = 0; j < Menus.OnlinePlayers.Count; j++)
			{
				if (j == ShooteeIndex)
				{
					StartCoroutine_Auto(StunPlayer(j, TheShooterArrayIndex));
				}
			}
		}
		SpaceMonkeys[ShooterIndex].GunFlare.gameObject.SetActive(true);
		var t = 0.0f;
		// t grows by three times the frame time, so the flare fades from full to zero in about a
		// third of a second.
		while (t < 1.0f)
		{
			SpaceMonkeys[ShooterIndex].GunFlare.brightness = UnityEngine.Mathf.Lerp(1f, 0f, t);
			yield return null;
			t += UnityEngine.Time.deltaTime * 3;
		}
		SpaceMonkeys[ShooterIndex].GunFlare.gameObject.SetActive(false);
	}

	public virtual int Lives()
	{
		return Saver.GetInt("Lives");
	}

	/// <summary>
	/// Adds or removes saved lives and saves at once. A removal larger than the current count is
	/// refused and returns false with nothing changed: with 2 lives, -3 fails while -2 succeeds and
	/// leaves 0.
	/// </summary>
	public virtual bool AddLives(int amt)
	{
		var lives = Saver.GetInt("Lives");
		bool result;
		if (amt < 0 && amt * -1 > lives)
		{
			result = false;
		}
		else
		{
			lives += amt;
			Saver.Set("Lives", lives);
			Saver.Save();
			result = true;
		}
		return result;
	}

	public virtual int Currency()
	{
		return Saver.GetInt("Currency");
	}

	/// <summary>
	/// The new total is clamped at zero, so 5 plus -8 stores 0. Both diamond labels are updated
	/// before saving.
	/// </summary>
	public virtual void AddCurrency(int Amount)
	{
		int val = (int)UnityEngine.Mathf.Clamp(Saver.GetInt("Currency") + Amount, 0, float.PositiveInfinity);
		Saver.SetInt("Currency", val);
		ScoreDiamonds.text = val.ToString();
		StoreDiamondsCounter.text = ScoreDiamonds.text;
		Saver.Save();
	}

	/// <summary>
	/// After experience is added, the rank number, the badge and the x scale of the progress fill
	/// are refreshed from Menu.Level and Menu.Progress.
	/// </summary>
	public virtual void AddXP(int Change)
	{
		Menu.AddExperience(Change);
		ScoreRankValue.text = Menu.Level().ToString();
		ScoreBadge.sprite = GetRankBadge(Menu.Level());
		UnityEngine.Vector3 localScale = ScoreRankFill.localScale;
		localScale.x = Menu.Progress();
		ScoreRankFill.localScale = localScale;
	}

	/// <summary>
	/// Clamps the level into the array, so with ten names level 25 gives the last name and a
	/// negative level gives the first.
	/// </summary>
	public virtual string GetRankName(int Level)
	{
		return RankNames[UnityEngine.Mathf.Clamp(Level, 0, RankNames.Length - 1)].ToUpper();
	}

	public virtual UnityEngine.Sprite GetRankBadge(int Level)
	{
		return RankBadges[UnityEngine.Mathf.Clamp(Level, 0, RankBadges.Length - 1)];
	}

	/// <summary>
	/// Handles a local shot by reporting the hit as type 8, stunning a hit opponent locally and
	/// then running the reload countdown UI. Layers 20, 21 and 22 stand for OnlinePlayers entries
	/// 0, 1 and 2. Any other layer, or no collider, sends an empty shootee key.
	/// </summary>
	public virtual System.Collections.IEnumerator GunsFiredRayHit(UnityEngine.RaycastHit BulletHit)
	{
		string PointToString = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(BulletHit.point.x.ToString("F2", System.Globalization.CultureInfo.InvariantCulture), ","), BulletHit.point.y.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)), ","), BulletHit.point.z.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
		if (BulletHit.collider != null)
		{
			if (BulletHit.collider.gameObject.layer == 20)
			{
				StartCoroutine_Auto(StunPlayer(0, Menus.YourIndex));
				SendSMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("8:", Menus.MyKey), ":"), Menus.OnlinePlayers[0].Key), ":"), PointToString), true);
			}
			else if (BulletHit.collider.gameObject.layer == 21)
			{
				StartCoroutine_Auto(StunPlayer(1, Menus.YourIndex));
				SendSMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("8:", Menus.MyKey), ":"), Menus.OnlinePlayers[1].Key), ":"), PointToString), true);
			}
			else if (BulletHit.collider.gameObject.layer == 22)
			{
				StartCoroutine_Auto(StunPlayer(2, Menus.YourIndex));
				SendSMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("8:", Menus.MyKey), ":"), Menus.OnlinePlayers[2].Key), ":"), PointToString), true);
			}
			else
			{
				SendSMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("8:", Menus.MyKey), ":"), string.Empty), ":"), PointToString), true);
			}
		}
		else
		{
			SendSMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("8:", Menus.MyKey), ":"), string.Empty), ":"), PointToString), true);
		}
		// GunReloadTime is a whole number of seconds. The label shows the seconds left rounded up
		// while the wheel fills from 0 to 1, and a time of 0 skips the loop.
		var RLTime = GunReloadTime(Saver.GetInt("CurrentGun"));
		var t = 0.0f;
		while (t < RLTime)
		{
			InGameReloadingText.text = UnityEngine.Mathf.Ceil(RLTime - t).ToString();
			InGameReloadingWheel.fillAmount = UnityEngine.Mathf.Lerp(0f, 1f, t / RLTime);
			yield return null;
			t += UnityEngine.Time.deltaTime;
		}
		InGameReloadingWheel.fillAmount = 1;
		// The gun reloads through Guns.Reload only if the player is still traveling when the
		// countdown ends.
		if (traveling)
		{
			StartCoroutine_Auto(((Guns)GetComponent(typeof(Guns))).Reload());
		}
	}

	/// <summary>
	/// Stun seconds are the tuned base plus the gun's first stat times the tuned scalar, rounded:
	/// base 2, scalar 4 and stat 0.5 give 4.
	/// </summary>
	public virtual int GunStunTime(int GunIndex)
	{
		return (int)UnityEngine.Mathf.Round(Menus.Tune("TuneGunStunBase") + GunStats0[GunIndex] * Menus.Tune("TuneGunStunScalar"));
	}

	/// <summary>
	/// Uses 1 minus the gun's second stat, so a higher stat means a shorter reload: base 1, scalar
	/// 5 and stat 0.8 give 1 + 0.2 * 5 = 2.
	/// </summary>
	public virtual int GunReloadTime(int GunIndex)
	{
		return (int)UnityEngine.Mathf.Round(Menus.Tune("TuneGunCooldownBase") + (1 - GunStats1[GunIndex]) * Menus.Tune("TuneGunCooldownScalar"));
	}

	/// <summary>
	/// Character 0 with the pro pack gets the stat 1; every other case reads CharacterStats.
	/// </summary>
	public virtual float GetCharacterStats(int CharacterIndex, bool HasProPack)
	{
		float result;
		if (CharacterIndex == 0 && HasProPack)
		{
			result = 1;
		}
		else
		{
			result = CharacterStats[CharacterIndex];
		}
		return result;
	}

	/// <summary>
	/// Mathf.Lerp clamps the stat to 0..1, so a stat of 0 yields factor 1 and a stat of 1 yields
	/// TuneRecoveryMax. StunPlayer multiplies the stun time by this factor.
	/// </summary>
	public virtual float CharacterRecoveryFactor(int CharacterIndex, bool HasProPack)
	{
		return UnityEngine.Mathf.Lerp(1f, Menus.Tune("TuneRecoveryMax"), GetCharacterStats(CharacterIndex, HasProPack));
	}

	/// <summary>
	/// Runs one stun of ShooteeIndex by ShooterIndex. It marks the monkey stunned, scores the local
	/// player's part and shows the overlay or badge with sound. Then it posts a chat line, animates
	/// for the stun time and restores the state.
	/// </summary>
	public virtual System.Collections.IEnumerator StunPlayer(int ShooteeIndex, int ShooterIndex)
	{
		UnityEngine.GameObject NewHolder = null;
		SpaceMonkeys[ShooteeIndex].Stunned = true;
		// Stun time is the shooter gun's stun seconds times the shootee character's recovery
		// factor, so 4 seconds times 1.5 gives 6.
		var StunTime = this.GunStunTime(int.Parse(Menus.OnlinePlayers[ShooterIndex].Prefix[1])) * this.CharacterRecoveryFactor(int.Parse(Menus.OnlinePlayers[ShooteeIndex].Prefix[1]), SpaceMonkeys[ShooteeIndex].HasProPack);
		if (ShooterIndex == Menus.YourIndex)
		{
			Menus.Score("tases");
			// TasedPlayer keeps the first player the local player stunned; stunning a different
			// player later grants the taseAll achievement.
			if (TasedPlayer == -1)
			{
				TasedPlayer = ShooteeIndex;
			}
			else if (TasedPlayer != ShooteeIndex)
			{
				Menu.Achievement("taseAll", 100);
			}
		}
		if (ShooteeIndex == Menus.YourIndex)
		{
			Menus.Score("tased");
			InGameStun.gameObject.SetActive(true);
			if(Guns.UseVibration)
			{
				UnityEngine.Handheld.Vibrate();
			}
			Menus.PlaySound(TasedSource);
		}
		else
		{
			AssignBadge(SpaceMonkeys[ShooteeIndex].Model, ShooteeIndex, true);
			if (!Menus.MuteSounds)
			{
				NewHolder = UnityEngine.Object.Instantiate(OppStunHolder);
				NewHolder.transform.position =
					UnityEngine.Vector3.Lerp(SpaceMonkeys[ShooteeIndex].Model.transform.position, transform.position, 0.5f);
				NewHolder.SetActive (true);
			}
		}
		string ShooteeName = null;
		// "you" and "You" replace names only in English. Other languages show both names joined by
		// an arrow.
		if (ShooteeIndex == Menus.YourIndex && Settings.Language == "English")
		{
			ShooteeName = "you";
		}
		else
		{
			ShooteeName = Menus.OnlinePlayers[ShooteeIndex].Name;
		}
		string ShooterName = null;
		if (ShooterIndex == Menus.YourIndex && Settings.Language == "English")
		{
			ShooterName = "You";
		}
		else
		{
			ShooterName = Menus.OnlinePlayers[ShooterIndex].Name;
		}
		if (Settings.Language == "English")
		{
			AddChat(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("<color=#", SpaceMonkeys[ShooterIndex].ChatColor), ">"), ShooterName), "</color> stunned "), "<color=#"), SpaceMonkeys[ShooteeIndex].ChatColor), ">"), ShooteeName), "</color>"));
		}
		else
		{
			AddChat(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("<color=#", SpaceMonkeys[ShooterIndex].ChatColor), ">"), ShooterName), "</color> -> "), "<color=#"), SpaceMonkeys[ShooteeIndex].ChatColor), ">"), ShooteeName), "</color>"));
		}
		++SpaceMonkeys[ShooteeIndex].StunCounter;
		var Counter = 0.0f;
		var i = 0.0f;
		// The local player's wheel fills and the overlay alpha pulses between 0 and 0.3 following
		// |sin(10 t)|, while an opponent's light pulses toward blue. The pulses stop once
		// Menus.GameEnded is set, but the timer keeps running.
		while (i < StunTime)
		{
			if (ShooteeIndex == Menus.YourIndex)
			{
				InGameStunText.text = UnityEngine.Mathf.Ceil(StunTime - i).ToString();
				InGameStunWheel.fillAmount = UnityEngine.Mathf.Lerp(0f, 1f, i / StunTime);
			}
			Counter += UnityEngine.Time.deltaTime;
			if (!Menus.GameEnded)
			{
				if (ShooteeIndex == Menus.YourIndex)
				{
					UnityEngine.Color color = InGameStun.color;
					color.a = UnityEngine.Mathf.Lerp(0f, 0.3f, UnityEngine.Mathf.Abs(UnityEngine.Mathf.Sin(Counter * 10)));
					InGameStun.color = color;
				}
				else
				{
					MonkeyLights[ShooteeIndex].color = UnityEngine.Color.Lerp(MonkeyLightsDefaultColor, new UnityEngine.Color(0f, 0.7f, 1f), UnityEngine.Mathf.Abs(UnityEngine.Mathf.Sin(Counter * 10)));
				}
			}
			yield return null;
			i += UnityEngine.Time.deltaTime;
		}
		if (!Menus.GameEnded)
		{
			MonkeyLights[ShooteeIndex].color = MonkeyLightsDefaultColor;
		}
		InGameStunWheel.fillAmount = 1;
		SpaceMonkeys[ShooteeIndex].Stunned = false;
		// Afterwards the local player's sound and overlay are turned off, or an opponent's badge
		// is reassigned as not stunned unless IsGameOver. The spawned sound holder, if any, is
		// then destroyed.
		if (ShooteeIndex == Menus.YourIndex)
		{
			TasedSource.Stop();
			InGameStun.gameObject.SetActive(false);
		}
		else if (!IsGameOver)
		{
			AssignBadge(SpaceMonkeys[ShooteeIndex].Model, ShooteeIndex, false);
		}
		if (NewHolder)
		{
			UnityEngine.Object.Destroy(NewHolder);
		}
	}

	/// <summary>
	/// Only a positive choice opens the rating through Menu.Rate.
	/// </summary>
	public virtual void RatePopup(bool Choice)
	{
		if (Choice)
		{
			Menu.Rate();
		}
	}
}
