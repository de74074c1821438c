/*
 * Runs the front end of Game. Launch checks sign-in and ban state, reports a one-time status, then
 * opens matchmaking. BlastNameCheck cleans up a stored social name and asks the server whether it
 * may become the player name. The tutorial methods form a chain in which each popup's callback
 * opens the next step. Coroutines drive the intro camera, the store sale countdown and the planet
 * and menu animations. Badges pass between Saver ("flag_Draw"), nDraw and BadgeMeshes, and planets
 * are either rolled at random or parsed from a ",,"-separated record. Saver keys carry state
 * between steps; for example, "ExperiencedMadness", set in Tutorial7, flips the sign of what
 * SendGCReport posts.
 */
using System;
using System.Collections.Generic;
using Stellar_Sprites;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections;
using System.Text.RegularExpressions;

public partial class Game : MonoBehaviour
{
	/// <summary>
	/// Entry point for online play. It does nothing beyond a popup unless the player is
	/// authenticated or the game runs in the editor, and it clears the online player list first so
	/// entries from an earlier session do not remain.
	/// </summary>
	public virtual void Launch()
	{
		Menus.OnlinePlayers.Clear();
		if (Menus.GameCenterAuthenticated() || Application.isEditor)
		{
			// A ban flag in memory or in Saver blocks launching entirely and shows only the error
			// popup.
			if (Menus.Banned || Saver.GetBoolean("Banned"))
			{
				Menu.Popup("Error 12A");
			}
			else
			{
				// The "GameCenterReport" key limits status reports: an empty value sends report 1
				// and stores "1", and a stored "0" sends report 2 and stores "2". Any other value
				// sends nothing, so each report goes out once per stored state.
				if (Saver.Get("GameCenterReport") == "")
				{
					Saver.Set("GameCenterReport", "1");
					SendGCReport(1);
				}
				else
				{
					if (Saver.Get("GameCenterReport") == "0")
					{
						Saver.Set("GameCenterReport", "2");
						SendGCReport(2);
					}
				}
				Menu.GameCenterInviteFriend(1, 3, 3);
				// With allFake set, a found match and two connected players are simulated. Each
				// player is fed as a hand-built record to Menu.GameCenterPlayerConnected. The
				// player's GCID is then overwritten on the entry just appended, which relies on
				// that call adding to the end of Menus.OnlinePlayers.
				if (allFake)
				{
					StartCoroutine(Menu.GameCenterMatchmakerFoundMatch("GCID0"));
					Menu.GameCenterPlayerConnected(1 + "," + "0," + "Player" + UnityEngine.Random.Range(23, 80) + "," + UnityEngine.Random.Range(-1000, 1000) + "," + "aaa" + "," + "GCID1" + ",,,," + "21" + ",,," + UnityEngine.Random.Range(0,MonkeyGunObjects.Length) + ",,," + "18,18,18,18,18,18,18,18,18,18,18,18,18,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,18,18,-1,-1,-1,6,6,-1,-1,-1,-1,-1,18,18,-1,-1,-1,6,6,-1,-1,-1,-1,-1,18,18,-1,18,-1,6,78,-1,-1,-1,-1,-1,18,18,18,18,-1,78,0,0,54,126,6,-1,18,18,18,18,-1,78,0,0,78,126,6,-1,18,18,18,18,-1,-1,78,78,90,126,6,-1,18,18,18,18,-1,90,90,90,90,6,6,-1,18,18,18,18,18,-1,-1,-1,-1,-1,-1,-1,18,18,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,18,18,18,18,18,18,18,18,18,18,18,18,18" + ",,," + Saver.GetBoolean("ProPack") + ",,," + "PlanetAAA" + ",,," + "253,,0.1x0.4x0.6,0.4x0.1x1.0,1.0x0.5x0.3,,1,,1,,0.3582382,0.4524481,,0.99");
					Menus.OnlinePlayers[(Menus.OnlinePlayers.Count - 1)].GCID = "aaa1";
					Menu.GameCenterPlayerConnected(1 + "," + "0," + "Player" + UnityEngine.Random.Range(23, 80) + "," + UnityEngine.Random.Range(-1000, 1000) + "," + "bbb" + "," + "GCID2" + ",,,," + UnityEngine.Random.Range(0,Monkeys.Length) + ",,," + UnityEngine.Random.Range(0,MonkeyGunObjects.Length) + ",,," + "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,90,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,90,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,90,90,-1,-1,-1,-1,-1,-1,-1,-1,90,90,78,78,90,90,-1,-1,-1,-1,-1,-1,-1,90,78,78,90,-1,-1,-1,-1,-1,-1,-1,-1,-1,90,90,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,90,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,90,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1" + ",,," + Saver.GetBoolean("ProPack") + ",,," + "PlanetBBBB" + ",,," + "253,,0.1x0.4x0.6,0.4x0.1x1.0,1.0x0.5x0.3,,1,,1,,0.3582382,0.4524481,,0.99");
					Menus.OnlinePlayers[(Menus.OnlinePlayers.Count - 1)].GCID = "bbb1";
				}
			}
		}
		else
		{
			Menu.NotLoggedInToSocialPopup();
		}
	}

	/// <summary>
	/// Locks LaunchButton for four seconds and then unlocks it. The Message argument is not read.
	/// </summary>
	public virtual IEnumerator GameCenterMatchmakerFoundMatch( string Message )
	{
		LaunchButton.interactable = false;
		yield return new WaitForSeconds(4f);
		LaunchButton.interactable = true;
	}

	/// <summary>
	/// Shifts the report number by 100 and negates it if the player accepted the offer in
	/// Tutorial7. For example, 1 becomes 101, or -101 after "ExperiencedMadness". The result is
	/// posted as a form with the device ID to the GCStat script under App.SystemName.
	/// </summary>
	public virtual void SendGCReport( int TheNum )
	{
		TheNum += 100;
		if ( Saver.GetBoolean( "ExperiencedMadness" ) )
		{
			TheNum = -TheNum;
		}
		string TheString = Settings.DeviceID;
		string Stat = TheNum.ToString();
		WWWForm Form = new WWWForm();
		Form.AddField( "DeviceID", TheString );
		Form.AddField( "GCStat", TheNum.ToString() );
		WWW Download = new WWW( "https://evbebex.example/System/" + App.SystemName + "/GCStat.php", Form );
	}

	/// <summary>
	/// Always loads game 1, whatever Mode is passed.
	/// </summary>
	public virtual void BeginGame( int Mode )
	{
		StartCoroutine( Menu.LoadGame( 1 ) );
	}

	/// <summary>
	/// Name validation coroutine. It increments Menu.NeedGCWindow on entry and decrements it on
	/// each exit path. It polls once per frame until "GameCenterName" holds something, and the ",,"
	/// value acts as the finished marker that ends the loop.
	/// </summary>
	public virtual IEnumerator BlastNameCheck()
	{
		string TheString;
		Menu.NeedGCWindow++;
		while ( true )
		{
			if ( Saver.Get( "GameCenterName" ) == string.Empty )
			{
				yield return null;
			}
			else
			{
				if ( Saver.Get( "GameCenterName" ) == ",," )
				{
					Menu.NeedGCWindow--;
					break;
				}
				// The live name from Menu is preferred, and the stored value is used only when
				// Menu.GCName is null.
				TheString = Menu.GCName;
				if ( TheString == null )
				{
					TheString = Saver.Get( "GameCenterName" );
				}
				// Names ending in "_s" (any case) are rejected: the planet name becomes the player
				// name and the marker is stored.
				if ( TheString.EndsWithIgnoreCase( "_s" ) )
				{
					Menus.SetPlayerName( Saver.Get( "YourPlanetName" ) );
					Saver.Set( "GameCenterName", ",," );
					Debug.Log( "BLACKLIST NAME FOUND! Invalid : " + Saver.Get( "GameCenterName" ) );
					Menu.NeedGCWindow--;
					yield break;
				}
				// Strips one trailing underscore, so "Neo_" becomes "Neo".
				if ( TheString.EndsWith( "_" ) )
				{
					TheString = new Assets.Scripts.SystemObject._string( TheString ).Substring( 0, TheString.Length - 1 );
				}
				if ( TheString.StartsWith( "_" ) )
				{
					TheString = new Assets.Scripts.SystemObject._string( TheString ).Substring( 1, TheString.Length );
				}
				// If any underscore-separated part has a different length as
				// Assets.Scripts.SystemObject._string than as a plain string, the name is rebuilt
				// with every part after the first lowercased. For example, "Ab_Cd_Ef" becomes
				// "Ab_cd_ef". The check stops at the first such part.
				if ( TheString.Contains( "_" ) )
				{
					string[] TheArr = TheString.Split( new char[]
					{
						'_'
					});
					int index = 0;
					while ( index < TheArr.Length )
					{
						if ( new Assets.Scripts.SystemObject._string( TheArr[index] ).Length != TheArr[index].Length )
						{
							bool firstOne = true;
							TheString = string.Empty;
							int partIndex = 0;
							while ( partIndex < TheArr.Length )
							{
								string s = TheArr[partIndex];
								if ( firstOne )
								{
									firstOne = false;
								}
								else
								{
									s = s.ToLower();
								}
								if ( TheString.Length > 0 )
								{
									TheString += "_";
								}
								TheString += s;
								partIndex++;
							}
							break;
						}
						index++;
					}
				}
				// Names shorter than three characters after trimming fall back to the planet name.
				if ( TheString.Length < 3 )
				{
					Menu.NeedGCWindow--;
					Menus.SetPlayerName( Saver.Get( "YourPlanetName" ) );
					Saver.Set( "GameCenterName", ",," );
					Debug.Log( "Short Name! : " + Saver.Get( "GameCenterName" ) );
					yield break;
				}
				// A name containing any of these reserved substrings, compared in lowercase, is
				// dropped. Unlike the other rejections, this one does not set the player name.
				if ( TheString.ToLower().Contains( "tobias" ) || TheString.ToLower().Contains( "devteam" ) || TheString.ToLower().Contains( "velmor" ) || TheString.ToLower().Contains( "velmór" ) || TheString.ToLower().Contains( "hollis" ) || TheString.ToLower().Contains( "ferwick" ) )
				{
					Menu.NeedGCWindow--;
					Saver.Set( "GameCenterName",  ",," );
					Debug.Log( "Reserved Name! : " + Saver.Get( "GameCenterName" ) );
					yield break;
				}
				// This compares the raw stored value, not the cleaned TheString. A length mismatch
				// under _string falls back to the planet name without writing the marker.
				if ( new Assets.Scripts.SystemObject._string( Saver.Get( "GameCenterName" ) ).Length != Saver.Get( "GameCenterName" ).Length )
				{
					Menu.NeedGCWindow--;
					Menus.SetPlayerName( Saver.Get( "YourPlanetName" ) );
					yield break;
				}
				// The name is stored together with the DeviceID before the server request. The server
				// is asked about the name itself, and an allowed name becomes the player name.
				Saver.Set( "GameCenterName", TheString + "," + Settings.DeviceID );
				// The request is made in place through Download.Text, which returns a TextAsset.
				// Only the substring "Allow_Name" in its text counts as approval, and anything
				// else falls back to the planet name.
				TextAsset Response = Download.Text( "https://evbebex.example/System/" + App.SystemName + "/NameCheck.php?Mode=AllowName&DeviceID=" + Settings.DeviceID + "&Name=" + Menus.NEscapeURL( TheString ), null, null );
				if ( Response.text.Contains( "Allow_Name" ) )
				{
					Menu.NeedGCWindow--;
					Menus.SetPlayerName( TheString );
				}
				else
				{
					Menu.NeedGCWindow--;
					Menus.SetPlayerName( Saver.Get( "YourPlanetName" ) );
				}
				// Writing the marker makes the next loop pass take the ",," branch and leave the
				// coroutine.
				Saver.Set( "GameCenterName", ",," );
			}
		}
	}

	/// <summary>
	/// Stops the menu music and picks a random battle song when any exist. The clip and pitch are
	/// set even when music is muted; only Play is skipped.
	/// </summary>
	public virtual void PlaySong()
	{
		MenuMusic.Stop();
		if ( BattleSongs.Length > 0 )
		{
			BattleMusic.clip = BattleSongs[ UnityEngine.Random.Range( 0, BattleSongs.Length ) ];
		}
		BattleMusic.pitch = 1f;
		if ( !Menus.MuteMusic )
		{
			BattleMusic.Play();
		}
	}

	/// <summary>
	/// Traced values: x = π/2 gives 1, x = π gives 0 and x = 3π/2 gives 1, rising and falling
	/// linearly in between. C#'s % keeps the sign of its left operand, so for x below π/2 the
	/// remainder is negative, and x = 0 yields 2.
	/// </summary>
	public virtual float TriangleWave( float x )
	{
		return Mathf.Abs(-1f + Mathf.Abs(-2f + (2f * x / 3.14159274f - 1f) % 4f));
	}

	/// <summary>
	/// Spins the destination planet about z at one degree per second, starting from identity
	/// rotation, and ends on its own once DestinationMenu is hidden.
	/// </summary>
	public virtual IEnumerator RotateDestinationPlanet()
	{
		this.DestinationPlanet.transform.rotation = Quaternion.identity;
		while ( DestinationMenu.activeSelf )
		{
			this.DestinationPlanet.transform.Rotate(new Vector3(0f, 0f, Time.deltaTime));
			yield return null;
		}
	}

	/// <summary>
	/// Plays the walking intro only once per App lifetime, because WalkingCameraIntroFade sets
	/// App.cameraIntroPlayed.
	/// </summary>
	public virtual IEnumerator CameraIntro()
	{
		if ( !App.cameraIntroPlayed )
		{
			yield return StartCoroutine( this.WalkingCameraIntroFade() );
		}
	}

	public virtual IEnumerator WalkingCameraIntroFade()
	{
		// Clones this object's transform at the "_SCRIPTS" object's pose, then strips every child
		// except "Camera". Destroy is deferred to the end of the frame, so removing children does
		// not disturb the foreach.
		Transform duplicateFirstPersonController = UnityEngine.Object.Instantiate(this.transform, GameObject.Find("_SCRIPTS").transform.position, GameObject.Find("_SCRIPTS").transform.rotation);
		duplicateFirstPersonController.name = "walkingCamera";
		foreach ( Transform child in duplicateFirstPersonController )
		{
			if ( child.name != "Camera" )
			{
				UnityEngine.Object.Destroy( child.gameObject );
			}
		}
		duplicateFirstPersonController.Find( "Camera" ).GetComponent<Camera>().enabled = true;
		duplicateFirstPersonController.Find( "Camera" ).GetComponent<Camera>().transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		this.GetComponent<AudioSource>().enabled = false;
		// Holds for three seconds of frame time plus one extra frame before audio and camera
		// control are handed over.
		float counter = 0f;
		while ( counter < 3f )
		{
			counter += Time.deltaTime;
			yield return null;
		}
		yield return null;
		// Removes this object's AudioListener, starts the sway loop, fades the menu in over one
		// second and flags the intro as played.
		UnityEngine.Object.Destroy( this.GetComponent<AudioListener>() );
		this.StartCoroutine( Walk() );
		App.menu.Fade( false, 1f );
		App.cameraIntroPlayed = true;
		this.GetComponent<AudioSource>().enabled = true;
		yield return new WaitForSeconds( 1f );
		// After one more second this component and its AudioSource are destroyed. Unity stops the
		// coroutines a MonoBehaviour started when it is destroyed.
		UnityEngine.Object.Destroy( this.GetComponent<AudioSource>() );
		UnityEngine.Object.Destroy( this );
	}

	/// <summary>
	/// Depth-first: the parent is set before its children, down the whole hierarchy.
	/// </summary>
	public virtual void SetLayerRecursively( GameObject obj, int newLayer )
	{
		obj.layer = newLayer;
		foreach ( Transform child in obj.transform )
		{
			this.SetLayerRecursively( child.gameObject, newLayer );
		}
	}

	/// <summary>
	/// Fixes the camera at a set position with a random skybox roll, then sways forever. The two
	/// sine phases advance at 1.2 and 0.8 radians per second, so pitch stays within -2.8 ± 0.25
	/// degrees and yaw within 74.5 ± 0.5.
	/// </summary>
	public virtual IEnumerator Walk()
	{
		Vector2 CameraSway = new Vector2();
		this.transform.position = new Vector3(65.4f, -3.3f, 2.72f);
		this.InGameSkybox.Rotate(new Vector3(UnityEngine.Random.Range(0f, 360f), 0f, 0f));
		while ( true )
		{
			CameraSway.x += 1.2f * Time.deltaTime * 1f;
			CameraSway.y += 0.8f * Time.deltaTime * 1f;
			Vector2 CameraSwayUsable = new Vector2(Mathf.Sin(CameraSway.x) * 0.5f, Mathf.Sin(CameraSway.y) * 1f) * 0.5f;
			this.transform.eulerAngles = new Vector3(-2.8f + CameraSwayUsable.x, 74.5f + CameraSwayUsable.y, 0f);
			yield return null;
		}
	}

	/// <summary>
	/// With no saved drawing, a default grid is loaded in which every "X" gets the same index. The
	/// integer Random.Range excludes its upper bound, so with ColorGridSize 8 the index is 4 + 8k
	/// for k from 1 to 7, that is 12 to 60.
	/// </summary>
	public virtual void ShowDraw()
	{
		if ( Saver.Get( "flag_Draw" ) == string.Empty )
		{
			string[] newFlagString = new string[1];
			newFlagString[0] = "-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,X,X,-1,-1,-1,-1,-1,-1,-1,-1,-1,X,0,0,X,-1,-1,-1,-1,-1,-1,-1,-1,X,0,0,X,-1,-1,-1,-1,-1,-1,-1,-1,-1,X,X,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1";
			newFlagString[0] = newFlagString[0].Replace( "X", ((nDraw.ColorGridSize / 2) + (nDraw.ColorGridSize * UnityEngine.Random.Range( 1, nDraw.ColorGridSize )) ).ToString() );
			nDraw.LoadDraw( newFlagString[0] );
		}
		else
		{
			nDraw.LoadDraw( Saver.Get( "flag_Draw" ) );
		}
		// DrawCallback runs when the editor confirms; DrawClosedNoSave only redisplays the
		// character.
		nDraw.ShowDraw(this.DrawCallback);
	}

	/// <summary>
	/// Persists the current drawing, rebuilds badge slot 0 from the saved string, saves and redraws
	/// the current character so the new badge shows.
	/// </summary>
	public virtual void DrawCallback()
	{
		Saver.Set( "flag_Draw", nDraw.CurDrawString() );
		if ( BadgeMeshes[ 0 ] )
		{
			UnityEngine.Object.Destroy( BadgeMeshes[ 0 ] );
		}
		this.SetBadgeMesh( 0, Saver.Get( "flag_Draw" ) );
		Saver.Save();
		this.ShowCharacter( Saver.GetInt( "CurrentCharacter" ) );
	}

	/// <summary>
	/// Destroys any existing mesh in the slot before replacing it. An empty string or "x" produces
	/// no new mesh.
	/// </summary>
	public virtual void SetBadgeMesh( int Index, string DrawString )
	{
		if ( BadgeMeshes[ Index ] )
		{
			UnityEngine.Object.Destroy( BadgeMeshes[ Index ] );
		}
		if ( DrawString != string.Empty && DrawString != "x" )
		{
			BadgeMeshes[ Index ] = NDraw.DrawStrToMesh( DrawString );
		}
	}

	/// <summary>
	/// Badge placement depends on the bone path below. The game-over pose uses a steeper z tilt and
	/// a slightly lower, more forward position. An empty slot clears the MeshFilter rather than
	/// keeping a stale mesh.
	/// </summary>
	public virtual void AssignBadge( GameObject TheChar, int Index, bool IsGameOver )
	{
		GameObject badgeObj = TheChar.transform.Find( "rig/root/ORG-hips/ORG-spine/ORG-chest/Badge" ).gameObject;
		badgeObj.transform.localScale = new Vector3(0.186f, 0.76f, 0.186f);
		badgeObj.transform.localEulerAngles = new Vector3(180.96f, 87.65f, 68.42f);
		if ( IsGameOver )
		{
			badgeObj.transform.localEulerAngles = new Vector3(180.96f, 87.65f, 80.74f);
			badgeObj.transform.localPosition = new Vector3(-0.035f, -0.091f, 0.201f);
		}
		else
		{
			badgeObj.transform.localPosition = new Vector3(-0.035f, -0.083f, 0.181f);
		}
		if ( BadgeMeshes[ Index ] )
		{
			( ( MeshFilter )badgeObj.GetComponent( typeof( MeshFilter ) ) ).mesh = BadgeMeshes[ Index ];
		}
		else
		{
			( ( MeshFilter )badgeObj.GetComponent( typeof( MeshFilter ) ) ).mesh = null;
		}
	}

	public virtual void DrawClosedNoSave()
	{
		this.ShowCharacter( Saver.GetInt( "CurrentCharacter" ) );
	}

	/// <summary>
	/// Only marks "SeenOneTime" plus Index as seen, and only for English; other languages and
	/// repeat calls return without changes.
	/// </summary>
	public virtual void OneTimeTutorial(int Index)
	{
		if (Settings.Language != "English")
		{
			return;
		}
		if (Saver.GetBoolean("SeenOneTime" + Index))
		{
			return;
		}
		Saver.Set("SeenOneTime" + Index, true);
	}

	/// <summary>
	/// Debug builds zero PopupDelay. Since it is a field, every later tutorial popup that reads it
	/// is instant too.
	/// </summary>
	public virtual void Tutorial1()
	{
		if ( Debug.isDebugBuild )
		{
			PopupDelay = 0f;
		}
		Menu.Popup(Loc.L("Tutorial1"), Tutorial2, PopupDelay);
	}

	/// <summary>
	/// Only English inserts the Tutorial2Half line before Tutorial3.
	/// </summary>
	public virtual void Tutorial2()
	{
		if (Settings.Language == "English")
		{
			Menu.Popup(Loc.L("Tutorial2"), Tutorial2Half, PopupDelay);
			return;
		}
		Menu.Popup(Loc.L("Tutorial2"), Tutorial3, PopupDelay);
	}

	public virtual void Tutorial2Half()
	{
		Menu.Popup("We happen to be in need of new employees after a string of recent... incidents.", Tutorial3, PopupDelay);
	}

	public virtual void Tutorial3()
	{
		Menu.Popup(Loc.L("Tutorial3"), Tutorial4, PopupDelay);
	}

	public virtual void Tutorial4()
	{
		Menu.Popup(Loc.L("Tutorial4"), Tutorial5, PopupDelay);
	}

	/// <summary>
	/// This popup has no callback; the chain continues through DoZoom after a one-second wait.
	/// </summary>
	public virtual void Tutorial5()
	{
		Menu.Popup(Loc.L("Tutorial5"), 10f);
		StartCoroutine(DoZoom());
	}

	/// <summary>
	/// Once-per-second store timer. "TimeSinceSale" counts up in Saver, and when it passes the
	/// "TuneStoreSaleInterval" tune it resets and opens a 240-tick sale.
	/// </summary>
	public virtual IEnumerator Tick()
	{
		while ( true )
		{
			CrewTick();

			Saver.SetInt( "TimeSinceSale", Saver.GetInt( "TimeSinceSale" ) + 1 );
			if ( Saver.GetInt( "TimeSinceSale" ) > Menus.Tune( "TuneStoreSaleInterval" ) )
			{
				Saver.SetInt( "TimeSinceSale", 0 );
				SaleTimeRemaining = 240;
			}

			if ( SaleTimeRemaining > 0 )
			{
				SaleTimeRemaining--;
				StoreSaleHeaderText.transform.parent.gameObject.SetActive( true );
				MainStoreBanner.SetActive( true );
				// Seconds / 60 is integer division, so the Floor has no effect. For example, 124
				// remaining shows as "2:04" after the zero padding below.
				int Seconds = SaleTimeRemaining;
				int numminutes = ( int )( Mathf.Floor( ( float )( Seconds / 60 ) ) );
				int numseconds = ( int )( Seconds % 60 );
				string SecondText = numseconds.ToString();
				if ( numseconds < 10 )
				{
					SecondText = "0" + numseconds.ToString();
				}
				StoreSaleHeaderText.text = Loc.L( "Sale" ).ToUpper() + " - " + numminutes.ToString() + ":" + SecondText;
			}
			else
			{
				StoreSaleHeaderText.transform.parent.gameObject.SetActive( false );
				MainStoreBanner.SetActive( false );
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Grows both text scales by 0.0001 on x every frame with no upper limit.
	/// </summary>
	public virtual IEnumerator WiggleSpace()
	{
		while ( true )
		{
			Vector3 textScale1 = this.SpaceMadnessText1.localScale;
			textScale1.x += 0.0001f;
			this.SpaceMadnessText1.localScale = textScale1;
			Vector3 textScale2 = this.SpaceMadnessText2.localScale;
			textScale2.x += 0.0001f;
			this.SpaceMadnessText2.localScale = textScale2;
			yield return null;
		}
	}

	public virtual IEnumerator DoZoom()
	{
		yield return new WaitForSeconds(1f);
		Menu.Popup("With this amount of experience, I'm going to give you the weapons authorization that you need to complete these missions.", Tutorial7, PopupDelay);
	}

	/// <summary>
	/// The animation loop advances Counter at 0.3 per second. Scale y swings between 0.6 and 1.4 of
	/// the base and is multiplied by 3.7 × (0.8 to 1.0). The light copies the red-to-blue
	/// background colour each frame. The light's starting rotation is stored first.
	/// </summary>
	public virtual IEnumerator SpaceMadnessMonkeyTransform()
	{
		float Counter = 0f;
		this.UIMonkeyLightRotation = this.UIMonkeyLight.transform.rotation;
		while ( true )
		{
			Counter += Time.deltaTime * 0.3f;
			this.SpaceMadnessMonkey.Rotate(new Vector3(0f, 0f, 1f) * Time.deltaTime * 10f);
			this.SpaceMadnessMonkey.localScale = new Vector3(1f, Mathf.Sin(Counter * 4f) * 0.4f + 1f, 1f) * 3.7f * (0.9f + Mathf.Sin(Counter * 2f) * 0.1f);
			this.SpaceMadnessText1.eulerAngles = new Vector3(Mathf.Sin(Counter * 20f) * 4f, Mathf.Cos(Counter * 15f) * 4f, -5.371f + Mathf.Cos(Counter * 11f) * 2f);
			this.SpaceMadnessText2.eulerAngles = new Vector3(Mathf.Cos(Counter * 16f) * 4f, Mathf.Sin(Counter * 23f) * 4f, 13.8f + Mathf.Sin(Counter * 19f) * 2f);
			( ( Shadow )this.SpaceMadnessText1.GetComponent( typeof( Shadow ) ) ).effectColor = Color.Lerp(Color.blue, Color.white, Mathf.Abs(Mathf.Sin(Counter * 5f)));
			( ( Shadow )this.SpaceMadnessText2.GetComponent( typeof( Shadow ) ) ).effectColor = Color.Lerp(Color.blue, Color.white, Mathf.Abs(Mathf.Sin(Counter * 5f)));
			this.SpaceMadnessBackground.color = Color.Lerp(Color.red, Color.blue, Mathf.Abs(Mathf.Sin(Counter * 3.5f)));
			this.UIMonkeyLight.intensity = Mathf.Sin(Counter * 12f) * 0.3f + 2f;
			this.UIMonkeyLight.color = this.SpaceMadnessBackground.color;
			this.UIMonkeyLight.transform.Rotate(new Vector3(0f, 290.4f * Time.deltaTime, 0f));
			yield return null;
		}
	}

	/// <summary>
	/// Receives the yes/no answer to the weapons offer shown in DoZoom. "Yes" sets
	/// "ExperiencedMadness", which SendGCReport later reads. The next popup uses half the usual
	/// delay.
	/// </summary>
	public virtual void Tutorial7( bool Choice )
	{
		if ( Choice )
		{
			Saver.Set( "ExperiencedMadness", true );
		}
		Menu.Popup( "...", Tutorial8, 0.5f * this.PopupDelay );
	}

	public virtual void Tutorial8()
	{
		Menu.Popup( Loc.L( "Tutorial8" ), Tutorial9, this.PopupDelay );
	}

	public virtual void Tutorial9()
	{
		Menu.Popup( Loc.L( "Tutorial9" ), Tutorial10, this.PopupDelay );
	}

	public virtual void Tutorial10()
	{
		// Name entry limited to 3 to 12 characters with the no-spaces keyboard; the entered text
		// goes to Tutorial11.
		Menu.TextInput( Menus.PlayerName, Loc.L( "NameBadge" ), 3, 12, Menu.KeyboardNameNoSpaces, Tutorial11 );
	}

	public virtual void Tutorial11( string TheText )
	{
		Menus.SetPlayerName( TheText );
		Menu.Popup( Loc.L( "Tutorial11", new object[]
		{
			Menus.PlayerName
		} ), Tutorial12, this.PopupDelay );
	}

	public virtual void Tutorial12()
	{
		// Same limits for the planet name but with the regular name keyboard. Tutorial13 saves it
		// before opening the planet chooser.
		Menu.TextInput( Saver.Get( "YourPlanetName" ), Loc.L( "NameBadge2" ), 3, 12, Menu.KeyboardName, Tutorial13 );
	}

	public virtual void Tutorial13( string TheText )
	{
		Saver.Set( "YourPlanetName", TheText );
		Saver.Save();
		Menu.Popup( Loc.L( "Tutorial13", new object[]
		{
			TheText
		} ), ShowPlanet, this.PopupDelay );
	}

	public virtual void SettingsSavePlayerName( string TheText )
	{
		Menus.SetPlayerName( TheText );
	}

	public virtual void SettingsSavePlanetName( string TheText )
	{
		Saver.Set( "YourPlanetName", TheText );
		Saver.Save();
	}

	/// <summary>
	/// Opens the chooser, rolls and renders a random planet, then spins it while the menu stays
	/// open.
	/// </summary>
	public virtual void ShowPlanet()
	{
		ChoosePlanetMenu.SetActive( true );
		this.ChoosePlanetGenerate( true );
		StartCoroutine( ShowPlanetRotate() );
	}

	public virtual void Tutorial15()
	{
		MainMenu.SetActive( true );
		BackgroundDetailsMenu.SetActive( true );
		Menu.FirstAd();
	}

	public virtual void Tutorial17()
	{
		Menu.Popup( Loc.L( "Tutorial17" ), Tutorial18, this.PopupDelay );
	}

	public virtual void Tutorial18()
	{
		Menu.Popup( Loc.L( "Tutorial18" ), TutorialLaunch, this.PopupDelay );
	}

	public virtual void Tutorial21()
	{
		Saver.Set( "SeenDrawTutorial", true );
		Saver.Save();
		Menu.Popup( Loc.L( "Tutorial21" ), Tutorial22, this.PopupDelay );
	}

	public virtual void Tutorial22()
	{
		Menu.Popup( Loc.L( "Tutorial22" ), ShowDraw, this.PopupDelay );
	}

	public virtual void Tutorial23()
	{
		Saver.Set( "SeenGunTutorial", true );
		Saver.Save();
		// The "SeenGunTutorial" flag is saved in every language, but the message appears only in
		// English.
		if ( Settings.Language == "English" )
		{
			Menu.Popup( "Use your stun gun to temporarily restrain a coworker if things get out of hand.", this.PopupDelay );
		}
	}

	public virtual void Tutorial24()
	{
		Menu.Popup( "Earn artifacts by completing trade missions. That's your job... did you even read the brochure!?", CompleteTutorial24, 1f );
	}

	/// <summary>
	/// Choice is ignored; artifacts are shown and the main menu swapped for the artifacts menu.
	/// </summary>
	public virtual void CompleteTutorial24( bool Choice )
	{
		this.ShowArtifacts();
		MainMenu.SetActive( false );
		ArtifactsMenu.SetActive( true );
	}

	public virtual void Tutorial25()
	{
		Menu.Popup( "Join a crew to increase your mission rewards. Compete in the Crew War for huge prizes!", CompleteTutorial25, 1f );
	}

	public virtual void CompleteTutorial25()
	{
		CrewMenu.SetActive( true );
		MainMenu.SetActive( false );
		StartCoroutine( CheckCrew() );
	}

	public virtual IEnumerator ShowPlanetRotate()
	{
		while ( ChoosePlanetMenu.activeSelf )
		{
			this.ChoosePlanetPlanet.transform.Rotate(new Vector3(0f, 0f, Time.deltaTime));
			yield return null;
		}
	}

	/// <summary>
	/// Parses a ",,"-separated planet record in this order: seed, colours, type, oceans, clouds,
	/// city. Traced on the record tail used in Launch: seed 253, three colours, type "1" gives
	/// Circle, oceans on, clouds at density 0.3582382 and transparency 0.4524481, city density
	/// 0.99.
	/// </summary>
	public virtual void CreatePlanet(string PlanetString, Planet Plan)
	{
		string[] values = Regex.Split(PlanetString, ",,");
		Plan.Seed = int.Parse(values[0]);
		// Colours are comma-separated "rxgxb" triples written through a ref into the existing
		// Plan.Colors array, so that array must be at least as long as the colour list.
		string[] colors = Regex.Split(values[1], ",");
		for (int i = 0; i < colors.Length; i++)
		{
			string[] rgb = Regex.Split(colors[i], "x");
			ref Color color = ref Plan.Colors[i];
			color = new Color(Single.Parse(rgb[0], System.Globalization.CultureInfo.InvariantCulture), Single.Parse(rgb[1], System.Globalization.CultureInfo.InvariantCulture), Single.Parse(rgb[2], System.Globalization.CultureInfo.InvariantCulture));
		}
		// Any value other than "0" selects Circle, not only "1".
		if (values[2] == "0")
		{
			Plan.PlanetType = SS_PlanetType.Terrain;
		}
		else
		{
			Plan.PlanetType = SS_PlanetType.Circle;
		}
		if (values[3] == "0")
		{
			Plan.Oceans = false;
		}
		else
		{
			Plan.Oceans = true;
		}
		if (values[4] == "0")
		{
			Plan.Clouds = false;
		}
		else
		{
			Plan.Clouds = true;
			// Any non-"0" cloud field must hold two comma-separated floats; city density is read
			// directly from its field.
			string[] clouds = Regex.Split(values[4], ",");
			Plan.CloudDensity = float.Parse(clouds[0], System.Globalization.CultureInfo.InvariantCulture);
			Plan.CloudTransparency = float.Parse(clouds[1], System.Globalization.CultureInfo.InvariantCulture);
		}
		if (values[5] == "0")
		{
			Plan.City = false;
		}
		else
		{
			Plan.City = true;
			Plan.CityDensity = float.Parse(values[5], System.Globalization.CultureInfo.InvariantCulture);
		}
		Plan.Generate();
	}

	/// <summary>
	/// Rolls a random planet. Roughly half are Circle, and only Circle gets clouds. Half get
	/// oceans, which replace colour 0 with OceanColor, and about 80% get a city. The light sits
	/// opposite the planet's current z angle. Nothing renders unless CreateSprite is true.
	/// </summary>
	public virtual void ChoosePlanetGenerate(bool CreateSprite)
	{
		this.ChoosePlanetPlanet.Seed = UnityEngine.Random.Range(0, 1000);
		this.ChoosePlanetPlanet.Colors = new Color[]
		{
            UnityEngine.Random.ColorHSV(0f, 1f, 0.5f, 1f, 1f, 1f),
            UnityEngine.Random.ColorHSV(0f, 1f, 0.5f, 1f, 1f, 1f),
            UnityEngine.Random.ColorHSV(0f, 1f, 0.5f, 1f, 1f, 1f)
		};
		if (UnityEngine.Random.value >= 0.5f)
		{
			this.ChoosePlanetPlanet.PlanetType = SS_PlanetType.Circle;
		}
		else
		{
			this.ChoosePlanetPlanet.PlanetType = SS_PlanetType.Terrain;
		}
		if (UnityEngine.Random.value < 0.5f)
		{
			this.ChoosePlanetPlanet.Oceans = true;
			this.ChoosePlanetPlanet.Colors[0] = this.ChoosePlanetPlanet.OceanColor;
		}
		else
		{
			this.ChoosePlanetPlanet.Oceans = false;
		}
		if (this.ChoosePlanetPlanet.PlanetType == SS_PlanetType.Circle)
		{
			this.ChoosePlanetPlanet.Clouds = true;
			this.ChoosePlanetPlanet.CloudDensity = UnityEngine.Random.Range(0.25f, 0.75f);
			this.ChoosePlanetPlanet.CloudTransparency = UnityEngine.Random.Range(0.25f, 0.75f);
		}
		else
		{
			this.ChoosePlanetPlanet.Clouds = false;
		}
		if (UnityEngine.Random.value < 0.8f)
		{
			this.ChoosePlanetPlanet.City = true;
			this.ChoosePlanetPlanet.CityDensity = UnityEngine.Random.Range(0.9f, 1f);
		}
		else
		{
			this.ChoosePlanetPlanet.City = false;
		}
		this.ChoosePlanetPlanet.LightAngle = this.ChoosePlanetPlanet.transform.eulerAngles.z + 180f;
		if (CreateSprite)
		{
			this.ChoosePlanetPlanet.Generate();
		}
	}
}
