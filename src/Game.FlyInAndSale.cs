/*
 * Plays the intro flight into a mission, runs the periodic store sale countdown, plays the "space
 * madness" transition effect, and handles shot effects and shot reporting for the game camera
 * object. DestinationFlyIn types out the mission card and then sweeps the camera from above the
 * table to the player's seat. Part-way through that sweep it starts CameraIntroFade, which snaps
 * to the final pose and resets the in-game HUD and weapon. Both rely on YourInGamePosition and
 * YourInGameRotation, which DestinationFlyIn computes first. GunFireUsingPosition reports a shot
 * to the network, and StunPlayerCoroutine plays the matching effects on the receiving side.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public partial class Game : MonoBehaviour
{
    IEnumerator DestinationFlyIn()
    {
        if (DestinationPlanet.GetComponent<Image>())
            DestinationPlanet.GetComponent<Image>().sprite = null;
        DestinationMenu.SetActive(true);
        CreatePlanet(SpaceMonkeys[0].PlanetString, DestinationPlanet);
        StartCoroutine(RotateDestinationPlanet());
        // The distance shown depends only on Menus.RandomSeed: its absolute value plus 28 goes
        // through TriangleWave, and that result's absolute value is scaled by 10 and shifted up by
        // 9.
        LYVisibleScalar = 9 + Mathf.Abs(TriangleWave(Mathf.Abs(Menus.RandomSeed) + 28)) * 10;
        string MissionText = "MISSION - " + LYVisibleScalar.ToString("F1") + Loc.L("ly").ToUpper() + " - Retrieve and deliver artifact from " + SpaceMonkeys[0].PlanetName + ", the homeworld of " + Menus.OnlinePlayers[0].Name + "....";
        // Only English players see the typed mission line; other languages get the separate planet
        // name and distance texts instead.
        if (Settings.Language == "English")
        {
            DestinationPlanetMissionText.gameObject.SetActive(true);
            DestinationPlanetForeignText.gameObject.SetActive(false);
        }
        else
        {
            DestinationPlanetMissionText.gameObject.SetActive(false);
            DestinationPlanetForeignText.gameObject.SetActive(true);
        }
        DestinationPlanetForeignText.text = SpaceMonkeys[0].PlanetName;
        DestinationPlanetForeignDistanceText.text = LYVisibleScalar.ToString("F1") + Loc.L("ly").ToUpper();
        TypewriterSource.volume = 0.6f;
        Menus.PlaySound(TypewriterSource);
        // The bound is inclusive, so the last step shows the whole string; at 0.03 s per
        // character, a 100-character line takes about 3 s.
        for (int i = 0; i <= MissionText.Length; i++)
        {
            DestinationPlanetMissionText.text = MissionText.Substring(0, i);
            yield return new WaitForSeconds(0.03f);
        }
        // Timer advances at five times real time, so the typing sound fades out over about 0.2 s
        // before it stops.
        for (float Timer = 0f; Timer < 1f; Timer += Time.deltaTime * 5.0f)
        {
            TypewriterSource.volume = Mathf.Lerp(0.6f, 0, Timer);
            yield return null;
        }
        TypewriterSource.Stop();
        yield return new WaitForSeconds(2.0f);
            // These copies must wait until CreatePlanet has set the destination sprite, so that
            // the in-game and world planets match it.
            InGamePlanet.GetComponent<Image>().sprite = DestinationPlanet.GetComponent<Image>().sprite;
            WorldPlanet.GetComponent<Image>().sprite = DestinationPlanet.GetComponent<Image>().sprite;
            yield return StartCoroutine(Menu.Fade(0.5f, 0.7f));
            StartCoroutine(Menu.Fade(0.0f, 0.7f));
            DestinationMenu.SetActive(false);
            Menus.PlaySound(LostSource);
            // The camera is placed at the button, lowered to y -2.65, turned to the seat angle and
            // pushed forward DistanceAwayFromButton, which gives the final seat pose. That pose is
            // stored, and the camera then goes back to the button at y 1.36 to start the flight.
            transform.position = InGameButtonPosition;
            transform.position = new Vector3(transform.position.x, -2.65f, transform.position.z);
            transform.eulerAngles = new Vector3(0, InGameRotation, 0);
            transform.Translate(new Vector3(0, 0, DistanceAwayFromButton));
            YourInGamePosition = transform.position;
            YourInGameRotation = transform.rotation;
            transform.position = InGameButtonPosition;
            transform.position = new Vector3(transform.position.x, 1.36f, transform.position.z);
            Vector3 MonkeyPosition = SpaceMonkeys[Menus.YourIndex].Model.transform.position;
            // Extends the line from the button through this player's monkey to seven times its
            // length in x and z. For example, button x 0 and monkey x 1 give x 7, at the seat
            // height.
            Vector3 CameraBehindPosition = new Vector3(InGameButtonPosition.x + ((MonkeyPosition.x - InGameButtonPosition.x) * 7), YourInGamePosition.y, InGameButtonPosition.z + ((MonkeyPosition.z - InGameButtonPosition.z) * 7));
            Camera CameraC = (Camera)GetComponent(typeof(Camera));
            // Takes about 2 s. The camera looks straight down (pitch 90) while the field of view
            // narrows from 105 to 55 and the roll turns 100 degrees onto the seat angle.
            for (float Timer = 0; Timer < 1.0f; Timer += Time.deltaTime * 0.5f)
            {
                CameraC.fieldOfView = Mathf.Lerp(105, 55, Timer);
                transform.eulerAngles = new Vector3(90, 0, Mathf.LerpAngle(-InGameRotation - 100, -InGameRotation, Timer));
                yield return null;
            }
            CameraC.fieldOfView = 55;
            bool StartedFadeCoroutine = false;
            // Takes about 5 s. Each frame eases toward a target that slides from the behind point
            // to the seat and reaches it at Timer 0.5, because Lerp clamps Timer * 2 to 1.
            for (float Timer = 0; Timer < 1.0f; Timer += Time.deltaTime * .2f)
            {
                transform.position = Vector3.Lerp(transform.position, Vector3.Lerp(CameraBehindPosition, YourInGamePosition, Timer * 2.0f), Timer * 1.5f);
                transform.rotation = Quaternion.Lerp(transform.rotation, YourInGameRotation, Timer * 1.4f);
                // The flag makes CameraIntroFade start exactly once, about 2 s into the glide.
                if (Timer > 0.4f && !StartedFadeCoroutine)
                {
                    StartedFadeCoroutine = true;
                    StartCoroutine(CameraIntroFade());
                }
                yield return null;
            }
    }
    IEnumerator CameraIntroFade()
    {
        yield return StartCoroutine(Menu.Fade(0.5f, 0.7f));
        // A string-based stop only affects coroutines that were started by the name "CameraIntro".
        StopCoroutine("CameraIntro");
        yield return new WaitForSeconds(0.2f);
        Menus.PlaySound(GongSource);
        VignetteMenu.SetActive(false);
        SpaceMonkeys[Menus.YourIndex].Model.SetActive(false);
        MonkeyShadows[Menus.YourIndex].SetActive(false);
        StartCoroutine(Menu.Fade(0, 1));
        for (int i = 0; i < MonkeyNames.Length; i++)
            if (i != Menus.YourIndex)
                MonkeyNames[i].gameObject.SetActive(true);
        // Snaps the camera to the stored seat pose, whatever point the glide has reached, and
        // makes the seat angle the gyro's default yaw.
        transform.position = YourInGamePosition;
        transform.rotation = YourInGameRotation;
        ((Gyro)GetComponent(typeof(Gyro))).DefaultYRotation = InGameRotation;
        StartCoroutine(((Gyro)GetComponent(typeof(Gyro))).Reorient());
        ((Camera)gameObject.GetComponent(typeof(Camera))).fieldOfView = 80;
        InGameToolButton.gameObject.SetActive(false);
        // Dims the gun icon to half alpha and shows the finger icon at full alpha, so each round
        // starts with the finger tool selected.
        Color Col = InGameToolGunIcon.color;
        Col.a = 0.5f;
        InGameToolGunIcon.color = Col;
        Col = InGameToolFingerIcon.color;
        Col.a = 1;
        InGameToolFingerIcon.color = Col;
        InGameToolArrowIcon.localScale = new Vector3(1, InGameToolArrowIcon.localScale.y, InGameToolArrowIcon.localScale.z);
        IngameMenu.SetActive(true);
        // The value is negative half the width of the reward indicator row, which puts the ship
        // marker at the row's left edge.
        float HalfWidth = -((RectTransform)InGameRewardIndicators[0].transform.parent.gameObject.GetComponent(typeof(RectTransform))).rect.width / 2.0f;
        InGameShip.localPosition = new Vector3(HalfWidth, InGameShip.localPosition.y, InGameShip.localPosition.z);
        InGameProgressBar.localScale = new Vector3(1, InGameProgressBar.localScale.y, InGameProgressBar.localScale.z);
        GunsMenu.SetActive(false);
        InGameReloadingWheel.gameObject.SetActive(false);
        InGameStunWheel.gameObject.SetActive(false);
        InGameTouchRing.gameObject.SetActive(false);
        Guns.Unequip();
        // A stored CurrentGun of 0 means no gun: slot 0 is equipped but its model is hidden. Any
        // other value is a 1-based slot, so 2 equips slot 1.
        if (Saver.GetInt("CurrentGun") == 0)
        {
            Guns.Equip(0);
            Guns.Weapon.SetActive(false);
        }
        else
        {
            Guns.Equip(Saver.GetInt("CurrentGun") - 1);
            Guns.Weapon.SetActive(true);
        }
        StartCoroutine(((Guns)GetComponent(typeof(Guns))).Reload());
        if (Saver.GetInt("CurrentGun") != 0)
            InGameToolButton.gameObject.SetActive(true);
        else
            InGameToolButton.gameObject.SetActive(false);
        StartCoroutine("StartCountdown");
        // The stop before the start keeps only one SendLookInfo loop running.
        StopCoroutine("SendLookInfo");
        StartCoroutine("SendLookInfo");
    }
    /// <summary>
    /// Runs once per second, forever. TimeSinceSale is kept through Saver, so progress toward the
    /// next sale carries over between sessions.
    /// </summary>
    IEnumerator SpaceMadnessTimer()
    {
        while (true)
        {
            CrewTick();
            Saver.SetInt("TimeSinceSale", Saver.GetInt("TimeSinceSale") + 1);
            if (Saver.GetInt("TimeSinceSale") > Menus.Tune("TuneStoreSaleInterval"))
            {
                Saver.SetInt("TimeSinceSale", 0);
                // Each sale lasts 240 ticks, that is four minutes.
                SaleTimeRemaining = 120 + 120;
            }
            if (SaleTimeRemaining > 0)
            {
                SaleTimeRemaining--;
                StoreSaleHeaderText.transform.parent.gameObject.SetActive(true);
                MainStoreBanner.SetActive(true);
                int Total = SaleTimeRemaining;
                // Total is an int, so the division already truncates. For example, 239 gives 3
                // minutes and 59 seconds, shown as "3:59", and 65 gives "1:05" after the zero
                // padding.
                int Minutes = (int)Mathf.Floor(Total / 60);
                int Seconds = (Total % 60);
                string TimeString = Seconds.ToString();
                if (Seconds < 10)
                    TimeString = "0" + Seconds;
                StoreSaleHeaderText.text = Loc.L("Sale").ToUpper() + " - " + Minutes + ":" + TimeString;
            }
            else
            {
                StoreSaleHeaderText.transform.parent.gameObject.SetActive(false);
                MainStoreBanner.SetActive(false);
            }
            yield return new WaitForSeconds(1);
        }
    }
    IEnumerator SpaceMadnessSequence()
    {
        yield return new WaitForSeconds(0.2f);
        float SpinSpeed;
        float Timer = 0;
        while (Timer < 100)
        {
            // The step grows with the square of Timer, so growth starts slow and speeds up
            // sharply. Over the same time the popup scales from 1 to 101 and the music pitch falls
            // from 1 to 0.
            Timer += (Timer * Timer * Time.deltaTime) + (0.2f * Time.deltaTime);
            PopupMenu.transform.localScale = Vector3.one * (Timer + 1);
            MenuMusic.pitch = 1 - (Timer / 100);
            yield return null;
        }
        MenuMusic.pitch = 0.0f;
        Menus.PlaySound(RecordScratchSource);
        StartCoroutine("SpaceMadnessMonkeyTransform");
        PopupMenu.SetActive(false);
        SpinSpeed = 0.07f;
        SpaceMadnessMenu.SetActive(true);
        Menus.PlaySound(EarthquakeSource);
        StartCoroutine("WiggleSpace");
        int Count = 0;
        Timer = 0;
        bool Changed = false;
        // Eight toggles 0.07 s apart flash the white overlay; an even count leaves it as it
        // started.
        while (Count < 8)
        {
            Timer += Time.deltaTime;
            if (Timer >= SpinSpeed)
            {
                WhiteMenu.SetActive(!WhiteMenu.activeSelf);
                Timer = 0;
                Count++;
            }
            if (Count == 4 && !Changed)
                Changed = true;
            yield return null;
        }
        PopupMenu.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(2.5f);
        Menus.PlaySound(RecordScratchSource);
        Count = 0;
        Timer = 0;
        Changed = false;
        // Four toggles, again even, so the overlay ends in its starting state.
        while (Count < 4)
        {
            Timer += Time.deltaTime;
            if (Timer >= SpinSpeed)
            {
                WhiteMenu.SetActive(!WhiteMenu.activeSelf);
                Timer = 0;
                Count++;
            }
            yield return null;
        }
        MenuMusic.pitch = 1.0f;
        SpaceMadnessMenu.SetActive(false);
        yield return StartCoroutine(Menu.FadeLight(1.0f, 999));
        // After the fade, the UI camera clears only depth, so the scene behind it shows through.
        // The monkey light is then reset to its stored rotation, full intensity and white.
        UICamera.clearFlags = CameraClearFlags.Depth;
        StopCoroutine("SpaceMadnessMonkeyTransform");
        UIMonkeyLight.intensity = 1;
        UIMonkeyLight.color = Color.white;
        UIMonkeyLight.transform.rotation = UIMonkeyLightRotation;
        yield return new WaitForSeconds(1);
        StartCoroutine(Menu.FadeLight(0, 1.0f));
        Menu.Popup(Loc.L("Tutorial6"), Tutorial7, PopupDelay);
    }
    IEnumerator StunPlayerCoroutine(int ShooterIndex, int ShooteeIndex, Vector3 HitPoint)
    {
        if (SpaceMonkeys[ShooterIndex].GunParticle != null)
        {
            SpaceMonkeys[ShooterIndex].GunParticle.Stop();
            SpaceMonkeys[ShooterIndex].GunParticle.Clear();
            SpaceMonkeys[ShooterIndex].GunParticle.Play();
            Gun.ExecuteSpark(HitPoint, Vector3.zero);
            // The weapon comes from the second character of the shooter's Prefix, read as a
            // 1-based index; a character '2' selects Weapons[1]. The sound plays halfway between
            // the shooter and this camera.
            if (!Menus.MuteSounds)
                AudioSource.PlayClipAtPoint(Gun.Weapons[int.Parse(Menus.OnlinePlayers[ShooterIndex].Prefix[1].ToString()) - 1].Fire, Vector3.Lerp(SpaceMonkeys[ShooterIndex].Model.transform.position, transform.position, .5f));
            if (ShooteeIndex != -1)
            {
                // MyIndex becomes ShooterIndex when that index is below the player count and
                // otherwise stays 0. StunPlayer starts only when ShooteeIndex is a valid player
                // index, and -1 means a miss.
                int MyIndex = 0;
                for (int i = 0; i < Menus.OnlinePlayers.Count; i++)
                    if (i == ShooterIndex)
                        MyIndex = i;
                for (int i = 0; i < Menus.OnlinePlayers.Count; i++)
                    if (i == ShooteeIndex)
                        StartCoroutine(StunPlayer(i, MyIndex));
            }
            SpaceMonkeys[ShooterIndex].GunFlare.gameObject.SetActive(true);
            // The gun flare fades out over about 0.33 s.
            for (float Timer = 0; Timer < 1.0f; Timer += Time.deltaTime * 3.0f)
            {
                SpaceMonkeys[ShooterIndex].GunFlare.brightness = Mathf.Lerp(1.0f, 0.0f, Timer);
                yield return null;
            }
            SpaceMonkeys[ShooterIndex].GunFlare.gameObject.SetActive(false);
        }
    }
    IEnumerator GunFireUsingPosition(RaycastHit BulletHit)
    {
        string PlayerName = null;
        float MinimumDistance;
        float Distance;
        // The search starts at the current gun's range, so only players closer than that can be
        // picked, and the nearest of them wins. Players with an empty Prefix are skipped.
        MinimumDistance = Settings.Gun2 ? Settings.Gun2Range : Settings.Gun1Range;
        for (int i = 0; i < Menus.OnlinePlayers.Count; i++)
        {
            if (Menus.OnlinePlayers[i].Prefix != "")
            {
                Distance = Vector3.Distance(BulletHit.point, SpaceMonkeys[i].Model.transform.position);
                if (Distance < MinimumDistance)
                {
                    MinimumDistance = Distance;
                    PlayerName = Menus.OnlinePlayers[i].Name;
                }
            }
        }
        // Format "7:key:x,y,z:name". The int casts drop the fraction toward zero, so -2.7 becomes
        // -2. When no player is in range, the null name adds nothing and the message ends in a
        // colon.
        SendSMessage("7:" + Menus.MyKey + ":" + (int)BulletHit.point.x + "," + (int)BulletHit.point.y + "," + (int)BulletHit.point.z + ":" + PlayerName, true);
        // When allFake is set and a player was hit, two more messages in the same format are
        // passed straight to SpaceGameCenter.
        if (allFake && PlayerName != null)
        {
            SpaceGameCenter("7:" + "aaa" + ":" + (int)BulletHit.point.x + "," + (int)BulletHit.point.y + "," + (int)BulletHit.point.z + ":" + "Dalek42");
            SpaceGameCenter("7:" + "bbb" + ":" + (int)BulletHit.point.x + "," + (int)BulletHit.point.y + "," + (int)BulletHit.point.z + ":" + PlayerName);
        }
        // All of the work runs when the coroutine starts; it never waits on a frame.
        yield break;
    }
}
