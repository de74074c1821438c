/*
 * Runs several in-game flows as coroutines. A shot reports its hit point and any struck player to
 * the other players, then animates the reload wheel. Two loaders post the device ID to a server
 * script, split the colon-, semicolon- and comma-separated reply into three text columns, and show
 * "--" when the request fails or yields no rows. Holding the button fills a ring for half a second
 * before the push is recorded and broadcast, and finishing the game stops input and travel, fades,
 * hides the in-game menus and starts the game-over sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour
{
    /// <summary>
    /// Reports the shot first and only then runs the reload countdown, so other players learn of
    /// the hit before the reload starts.
    /// </summary>
    public IEnumerator FireAndReload(RaycastHit hit)
    {
        // The hit point is sent as three comma-joined values with two decimals, for example
        // "1.50,-2.00,0.25". The decimals are written with '.' whatever the device's culture, so
        // the commas only separate the values.
        string hitPoint = hit.point.x.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "," + hit.point.y.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "," + hit.point.z.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
        // Collider layers 20, 21 and 22 map to online player indices 0, 1 and 2. A miss or any
        // other layer sends the same message with an empty key in the target slot.
        if (null != hit.collider)
            if (hit.collider.gameObject.layer == 20)
            {
                StartCoroutine_Auto(StunPlayer(0, Menus.YourIndex));
                SendSMessage("8:" + Menus.MyKey + ":" + Menus.OnlinePlayers[0].Key + ":" + hitPoint, true);
            }
            else if (hit.collider.gameObject.layer == 21)
            {
                StartCoroutine_Auto(StunPlayer(1, Menus.YourIndex));
                SendSMessage("8:" + Menus.MyKey + ":" + Menus.OnlinePlayers[1].Key + ":" + hitPoint, true);
            }
            else if (hit.collider.gameObject.layer == 22)
            {
                StartCoroutine_Auto(StunPlayer(2, Menus.YourIndex));
                SendSMessage("8:" + Menus.MyKey + ":" + Menus.OnlinePlayers[2].Key + ":" + hitPoint, true);
            }
            else
                SendSMessage("8:" + Menus.MyKey + ":" + string.Empty + ":" + hitPoint, true);
        else
            SendSMessage("8:" + Menus.MyKey + ":" + string.Empty + ":" + hitPoint, true);
        // The reload length comes from the gun index saved under "CurrentGun".
        float reloadTime = GunReloadTime(Saver.GetInt("CurrentGun"));
        float elapsed = 0f;
        while (elapsed < reloadTime)
        {
            // Shows whole seconds left, rounded up. With a 3-second reload at 0.4 s elapsed,
            // Ceil(2.6) displays "3".
            InGameReloadingText.text = Mathf.Ceil(reloadTime - elapsed).ToString();
            InGameReloadingWheel.fillAmount = Mathf.Lerp(0f, 1f, elapsed / reloadTime);
            yield return null;
            // Time is added after the yield, so the first frame draws an empty wheel.
            elapsed += Time.deltaTime;
        }
        // The loop stops drawing just before elapsed reaches the reload time, so the wheel is set
        // to full here.
        InGameReloadingWheel.fillAmount = 1f;
        // A new reload only starts if travel is still going on.
        if (traveling)
            StartCoroutine_Auto(((Guns)GetComponent(typeof(Guns))).Reload());
    }

    public IEnumerator LoadRecords(int recordType)
    {
        LoadingMenu.SetActive(true);
        for (int i = 0; i < RecordsButtons.Length; i++)
            RecordsButtons[i].interactable = true;
        // The button for the shown record type is disabled, and every other one is enabled again.
        RecordsButtons[recordType].interactable = false;
        string deviceId = Settings.DeviceID;
        WWWForm form = new WWWForm();
        form.AddField("DeviceID", deviceId);
        form.AddField("Mode", recordType);
        WWW www = new WWW("https://evbebex.example/System/" + App.SystemName + "/Records.php", form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("GOTCHA: " + www.text);
            string[] columns = new string[3] { string.Empty, string.Empty, string.Empty };
            // On success the reply is expected as "1:top:nearby:startRank", where both lists hold
            // ';'-separated "name,start,end" entries.
            string[] parts = Regex.Split(www.text, ":");
            if (parts[0] == "1" && parts.Length >= 4)
            {
                string[] topEntries = Regex.Split(parts[1], ";");
                string[] nearbyEntries = Regex.Split(parts[2], ";");
                int startRank = int.Parse(parts[3]);
                for (int i = 0; i < topEntries.Length; i++)
                {
                    string[] fields = Regex.Split(topEntries[i], ",");
                    if (fields.Length == 3)
                    {
                        string name = fields[0];
                        int start = int.Parse(fields[1]);
                        int end = int.Parse(fields[2]);
                        // Distance is end minus start. For example, start 100 and end 250 gives
                        // "150 LY".
                        int distance = end - start;
                        // Rows with a non-positive start or a negative distance are left out. Top
                        // ranks come from the loop index, so a skipped row leaves a gap in the
                        // numbering.
                        if (start > 0 && distance >= 0)
                        {
                            string date = DateStringFromUnix(start);
                            columns[0] += (i + 1) + ". " + name + "\n";
                            columns[1] = columns[1] + distance + " LY\n";
                            columns[2] = columns[2] + date + "\n";
                        }
                    }
                }
                // A blank line separates the top block from the nearby block, but only when the
                // top block has rows.
                if (columns[0].Length > 1)
                {
                    columns[0] += "\n";
                    columns[1] += "\n";
                    columns[2] += "\n";
                }

                // Nearby numbering starts at startRank, clamped to at least 1. With startRank 42,
                // rank becomes 41 and the first label is "42.".
                int rank = startRank - 1;
                if (rank < 0)
                    rank = 0;
                for (int i = 0; i < nearbyEntries.Length; i++)
                {
                    string[] fields = Regex.Split(nearbyEntries[i], ",");
                    if (fields.Length == 3)
                    {
                        string name = fields[0];
                        int start = int.Parse(fields[1]);
                        int end = int.Parse(fields[2]);
                        int distance = end - start;
                        if (start > 0 && distance >= 0)
                        {
                            string date = DateStringFromUnix(start);
                            columns[0] += (rank + 1) + ". " + name + "\n";
                            columns[1] = columns[1] + distance + " LY\n";
                            columns[2] = columns[2] + date + "\n";
                        }

                        // Rank advances for every well-formed entry, even a skipped one, so later
                        // labels keep their server position.
                        rank++;
                    }
                }
                // The columns are shown only if at least one row was added. Otherwise control
                // falls through to the "--" placeholders.
                if (columns[0].Length > 1)
                {
                    RecordsText[0].text = columns[0];
                    RecordsText[1].text = columns[1];
                    RecordsText[2].text = columns[2];
                    LoadingMenu.SetActive(false);
                    yield break;
                }
            }
        }

        // Covers a network error, a status other than "1", a short reply and a reply with no
        // usable rows.
        RecordsText[0].text = "--";
        RecordsText[1].text = "--";
        RecordsText[2].text = "--";
        LoadingMenu.SetActive(false);
    }

    public IEnumerator LoadLogs()
    {
        LoadingMenu.SetActive(true);
        LogsMenu.SetActive(true);
        string deviceId = Settings.DeviceID;
        WWWForm form = new WWWForm();
        form.AddField("DeviceID", deviceId);
        WWW www = new WWW("https://evbebex.example/System/" + App.SystemName + "/Logs.php", form);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            string[] columns = new string[3] { string.Empty, string.Empty, string.Empty };
            string[] parts = Regex.Split(www.text, ":");
            // The reply is "1" followed by ':'-separated "start,end,flag" entries, one per past
            // run.
            if (parts[0] == "1" && parts.Length >= 2)
            {
                for (int i = 1; i < parts.Length; i++)
                {
                    string[] fields = Regex.Split(parts[i], ",");
                    if (fields.Length == 3)
                    {
                        int start = int.Parse(fields[0]);
                        int end = int.Parse(fields[1]);
                        bool abandoned = fields[2] == "1";
                        if (start > 0)
                        {
                            string date = DateStringFromUnix(start);
                            string distance = "IN PROGRESS";
                            // A zero end, or an end before start, is shown as "IN PROGRESS"
                            // instead of a distance.
                            if (end > 0 && end >= start)
                                distance = (end - start) + " LY";
                            string completed = "Y";
                            // A flag of "1" marks the run as not completed.
                            if (abandoned)
                                completed = "N";
                            columns[0] += date + "\n";
                            columns[1] += distance + "\n";
                            columns[2] += completed + "\n";
                        }
                    }
                }
                if (columns[0].Length > 1)
                {
                    LogsText[0].text = columns[0];
                    LogsText[1].text = columns[1];
                    LogsText[2].text = columns[2];
                    LoadingMenu.SetActive(false);
                    yield break;
                }
            }
        }

        LogsText[0].text = "--";
        LogsText[1].text = "--";
        LogsText[2].text = "--";
        LoadingMenu.SetActive(false);
    }

    /// <summary>
    /// The button counts as pushed only after the ring has filled over a 0.5-second hold.
    /// </summary>
    public IEnumerator PushButton()
    {
        IsPushingButton = true;
        InGameTouchRing.gameObject.SetActive(true);
        TapSource.pitch = 1.1f;
        Menus.PlaySound(TapSource);
        float holdTime = 0.5f;
        float elapsed = 0f;
        while (elapsed < holdTime)
        {
            InGameTouchRing.fillAmount = Mathf.Lerp(0f, 1f, elapsed / holdTime);
            yield return null;
            elapsed += Time.deltaTime;
        }
        InGameTouchRing.fillAmount = 1f;
        // Once the hold completes, the button is disabled so it cannot be pushed again.
        TheButton.interactable = false;
        YouPushedIt = true;
        StartCoroutine_Auto(Destruct(Menus.YourIndex));
        // firstPushTime keeps only the whole part of timeCount, while the message sends the full
        // value with an invariant-culture decimal point.
        firstPushTime = (int)timeCount;
        SendSMessage("6:" + Menus.MyKey + ":" + timeCount.ToString(System.Globalization.CultureInfo.InvariantCulture), true);
    }

    /// <summary>
    /// Input, firing, travel and chat are shut off before the fade, so nothing can act during the
    /// end sequence.
    /// </summary>
    public IEnumerator FinishGame()
    {
        StopPushingButton();
        Guns.AllowFireReload = false;
        traveling = false;
        Menus.GameEnded = true;
        touchingChat = false;
        ResetChatButtons();
        Game.Menu.Achievement("finish", 100f);
        // Waits for the first fade to finish before starting the second one, which is not awaited.
        yield return StartCoroutine_Auto(Game.Menu.Fade(0.5f, 1f));
        StartCoroutine_Auto(Game.Menu.Fade(0f, 1f));
        SpaceMonkeys[Menus.YourIndex].Model.SetActive(true);
        GunsMenu.SetActive(false);
        IngameMenu.SetActive(false);
        Guns.Unequip();
        Menus.PlaySound(WonSource);
        Menus.PlaySound(LostSource);
        // The end sequence is handed to GameOver with -1 as its argument.
        StartCoroutine_Auto(GameOver(-1));
    }
}
