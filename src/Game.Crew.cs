/*
 * Runs the crew (team) screens of the game: leaving a crew, kicking members, drawing your crew's
 * panel with a scrolling captain message, fetching, sending and showing chat, leaderboards with a
 * short cache, the create-crew form checks, a per-tick counter update, motto changes and building
 * the kick buttons. Each server call is a coroutine that posts a WWWForm with DeviceID and a
 * hashed "scra" signature to a PHP endpoint under App.SystemName and calls CrewConnectionError on
 * a transport error. YourCrew, the parallel chat lists and the cached board data are shared
 * between these methods. InCrew indexes CrewKickButtons for admins, so AddCrewKickButtons has to
 * run before it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public partial class Game : MonoBehaviour
{
    #region Crew

    /// <summary>
    /// Any reply without a transport error counts as success; the reply text is not read. The crew
    /// menu is hidden and the loading wheel shown before the request, and CheckCrew is started only
    /// on success.
    /// </summary>
    public virtual IEnumerator CrewLeave()
    {
        CrewLoadingWheel.SetActive(true);
        CrewInMenu.SetActive(false);
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        string signature = Menus.Hash(Settings.DeviceID + "LEAVE_SALT_PLACEHOLDER");
        Form.AddField("scra", signature);
        WWW Call = new WWW("https://game-server.example/System/" + App.SystemName + "/CrewLeave.php", Form);
        yield return Call;
        if (string.IsNullOrEmpty(Call.error))
        {
            CrewChatPlayers = null;
            CrewChatMessages = null;
            // With the last ID at zero, the next chat request sends ChatLine 0.
            CrewChatLastMessageID = 0;
            Saver.Set("WeeklyRewards", 0);
            Saver.Set("CrewID", 0);
            ScoreWeekly.text = "0";
            Saver.Set("CrewMembers", 0);
            CrewMembers = 0;
            TimeSinceLastCrewButton = 60;
            // Saves once, after every saved value has been changed.
            Saver.Save();
            StartCoroutine(CheckCrew());
        }
        else
            CrewConnectionError();
    }

    /// <summary>
    /// The popup calls CrewLeaveConfirm with the player's choice. Other languages get a short
    /// localized "Leave?" instead of the English sentence.
    /// </summary>
    public virtual void CrewLeaveButtonEvent()
    {
        if (Settings.Language != "English")
            Menu.Popup(Loc.L("Leave") + "?", CrewLeaveConfirm);
        else
            Menu.Popup("Are you sure you want to leave your team?", CrewLeaveConfirm);
    }

    public virtual void CrewLeaveConfirm(bool Which)
    {
        if (Which)
            StartCoroutine(CrewLeave());
    }

    /// <summary>
    /// Index is a slot in YourCrew.Members; the kick button listeners pass their own slot number,
    /// and InCrew hides buttons for empty slots. A reply of "-1" or "-2" is an error message from
    /// the server. Any other reply is parsed as the updated crew and redrawn by InCrew, and a parse
    /// failure shows format error "6".
    /// </summary>
    public virtual IEnumerator CrewKick(int Index)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("KickNum", YourCrew.Members[Index].ID);
        // The member ID plus 3002 goes into the innermost hash, while the same ID is sent
        // unchanged as KickNum.
        string signature = Menus.Hash(Menus.Hash(Settings.DeviceID + "KICK_SALT_PLACEHOLDER_1" + Saver.GetInt("CrewID")) + "KICK_SALT_PLACEHOLDER_2" + Menus.Hash("KICK_SALT_PLACEHOLDER_3" + (YourCrew.Members[Index].ID + 3002)));
        Form.AddField("scra", signature);
        WWW Call = new WWW("https://game-server.example/System/" + App.SystemName + "/CrewKick.php", Form);
        yield return Call;
        if (string.IsNullOrEmpty(Call.error))
        {
            if (Call.text == "-1")
            {
                Menu.Popup("You are not the coach of this team.");
            }
            else if (Call.text == "-2")
            {
                Menu.Popup("Could not find player with that name in your team.");
            }
            else if (ParseYourCrew(Call.text))
            {
                InCrew();
            }
            else
                CrewFormatError("6");
        }
        else
            CrewConnectionError();

        // Runs after every branch, so the kick menu closes whether the kick worked or not.
        CrewKickMenu.SetActive(false);
    }

    public virtual void CrewKickButtonEvent(int Index)
    {
        StartCoroutine(CrewKick(Index));
    }

    /// <summary>
    /// Redraws the whole "my crew" panel from YourCrew: the header, bonus, motto and one row for
    /// each of the CrewMembersLimit slots.
    /// </summary>
    public virtual void InCrew()
    {
        CrewLoadingWheel.SetActive(false);
        CrewOutMenu.SetActive(false);
        CrewInMenu.SetActive(true);
        ChangeInCrewCategory(0);

        // Both calls use the string form, because Unity's StopCoroutine by name only stops
        // coroutines started by name. This keeps a single scroller running.
        StopCoroutine("ScrollMessage");
        StartCoroutine("ScrollMessage");

        if (YourCrew.IsAdmin)
        {
            // An admin alone in the crew has nobody to kick, so the kick button shows only with
            // two or more members.
            if (YourCrew.Members.Length > 1)
                CrewMineKickButton.gameObject.SetActive(true);
            else
                CrewMineKickButton.gameObject.SetActive(false);
            CrewMineMottoButton.gameObject.SetActive(true);
        }
        else
        {
            CrewMineKickButton.gameObject.SetActive(false);
            CrewMineMottoButton.gameObject.SetActive(false);
        }
        CrewMineTag.text = YourCrew.Tag;
        CrewMineName.text = YourCrew.Name;
        // Only English gets the "Founded" prefix. The date's dashes become dots, so a date like
        // YYYY-MM-DD shows as YYYY.MM.DD.
        CrewMineDescription.text = ((Settings.Language == "English") ? "Founded" : "") + " " + YourCrew.FoundingDate.Replace("-", ".").Replace("-", ".");
        CrewMineMembersValue.text = YourCrew.Members.Length + "/" + CrewMembersLimit;
        CrewMineInviteCodeValue.text = YourCrew.InviteCode;
        // YourCrew.Icon must be a valid index into CrewIcons.
        CrewMineIcon.sprite = CrewIcons[YourCrew.Icon];
        CrewMineCareer.text = YourCrew.Career + CrewSuffix;
        CrewMineWeekly.text = YourCrew.Weekly + CrewSuffix;
        if (CrewMineProductionValue)
            CrewMineProductionValue.text = "+" + (YourCrew.Members.Length * CrewBonusPercentage).ToString("F1") + "%";
        CrewMineProductionFormula.text = CrewBonusPercentage + "% x " + YourCrew.Members.Length;

        CrewMineShowMotto();

        // Every per-slot array needs at least CrewMembersLimit entries. Filled slots are drawn
        // opaque, and empty slots at half alpha with "-" values.
        for (var i = 0; i < CrewMembersLimit; i++)
        {
            // Resets each name to near-white first, so the yellow highlight only stays on your
            // current row.
            CrewMineMembersNames[i].color = new Color(1, 1, 1, 0.95f);
            if (i < YourCrew.Members.Length)
            {
                if (i == YourCrew.IndexYou)
                {
                    CrewMineMembersNames[i].color = new Color32(244, 236, 104, 255);
                    // Keeps references to your own row's career and weekly fields for code that
                    // updates them later.
                    InCrewYourCareer = CrewMineMembersCareer[i];
                    InCrewYourWeekly = CrewMineMembersWeekly[i];
                }
                // Numbers are 1-based, so the third member shows as "3. Name", and the captain's
                // row also gets the localized "[Cpt]" mark.
                if (i == YourCrew.IndexAdmin)
                    CrewMineMembersNames[i].text = (i + 1) + ". [" + Loc.L("Cpt") + "] " + YourCrew.Members[i].Name;
                else
                    CrewMineMembersNames[i].text = (i + 1) + ". " + YourCrew.Members[i].Name;
                Color NameColor = CrewMineMembersNames[i].color;
                NameColor.a = 1;
                CrewMineMembersNames[i].color = NameColor;
                // Kick buttons are only touched when you are admin. Your own slot's button is
                // hidden, and every other member's button is labelled with their name.
                if (YourCrew.IsAdmin)
                    if (i == YourCrew.IndexAdmin)
                        CrewKickButtons[i].gameObject.SetActive(false);
                    else
                    {
                        CrewKickButtons[i].gameObject.SetActive(true);
                        CrewKickButtonTexts[i].text = YourCrew.Members[i].Name;
                    }
                Color RowColor = CrewMineMemberRows[i].color;
                RowColor.a = 1;
                CrewMineMemberRows[i].color = RowColor;
                CrewMineMembersWeekly[i].text = YourCrew.Members[i].Weekly + CrewSuffix;
                CrewMineMembersCareer[i].text = YourCrew.Members[i].Career + CrewSuffix;
            }
            else
            {
                if (YourCrew.IsAdmin)
                    CrewKickButtons[i].gameObject.SetActive(false);
                Color RowColor = CrewMineMemberRows[i].color;
                RowColor.a = 0.5f;
                CrewMineMemberRows[i].color = RowColor;
                Color NameColor = CrewMineMembersNames[i].color;
                NameColor.a = 0.5f;
                CrewMineMembersNames[i].color = NameColor;
                CrewMineMembersNames[i].text = (i + 1) + ".";
                CrewMineMembersWeekly[i].text = "-";
                CrewMineMembersCareer[i].text = "-";
            }
        }
    }

    /// <summary>
    /// Waits one frame before reading sizeDelta, so the widths reflect the text that InCrew set
    /// just before starting this.
    /// </summary>
    public virtual IEnumerator ScrollMessage()
    {
        yield return null;

        // Example: with a parent 600 wide and a message 400 wide, 400 < 530, so the message is
        // centred at x = 300 - 200 = 100. The second copy is moved out of sight at x 9999.
        if (CrewMineMessageRect.sizeDelta.x < CrewMineMessageParent.sizeDelta.x - 70) // We don't need to scroll it, it's fine, just position it in the center!
        {
            CrewMineMessageRect.anchoredPosition = new Vector2(CrewMineMessageParent.sizeDelta.x / 2 - CrewMineMessageRect.sizeDelta.x / 2, CrewMineMessageRect.anchoredPosition.y);
            CrewMineMessageRect2.anchoredPosition = new Vector2(9999, CrewMineMessageRect2.anchoredPosition.y);
            yield break;
        }

        // A long message uses two copies placed one after the other with a 70-unit gap, so the
        // text loops without a hole.
        CrewMineMessageRect.anchoredPosition = new Vector2(100, CrewMineMessageRect.anchoredPosition.y);
        CrewMineMessageRect2.anchoredPosition = new Vector2(CrewMineMessageRect.anchoredPosition.x + CrewMineMessageRect.sizeDelta.x + 70, CrewMineMessageRect2.anchoredPosition.y);

        while (true)
        {
            // Moves both copies left at 50 units per second, scaled by the main canvas scale
            // factor, so they scroll frame by frame.
            CrewMineMessageRect.anchoredPosition -= new Vector2(50 * Time.deltaTime * Menus.MainCanvas.scaleFactor, 0);
            CrewMineMessageRect2.anchoredPosition -= new Vector2(50 * Time.deltaTime * Menus.MainCanvas.scaleFactor, 0);

            // When a copy's right edge has passed the left side, it jumps 70 units behind the
            // other copy, or to the parent's width if that is further right. The loop never ends
            // by itself; InCrew stops it by name.
            if (CrewMineMessageRect.anchoredPosition.x < -CrewMineMessageRect.sizeDelta.x)
                CrewMineMessageRect.anchoredPosition = new Vector2(Mathf.Max(CrewMineMessageParent.sizeDelta.x, CrewMineMessageRect2.anchoredPosition.x + CrewMineMessageRect2.sizeDelta.x + 70), CrewMineMessageRect.anchoredPosition.y);
            if (CrewMineMessageRect2.anchoredPosition.x < -CrewMineMessageRect2.sizeDelta.x)
                CrewMineMessageRect2.anchoredPosition = new Vector2(Mathf.Max(CrewMineMessageParent.sizeDelta.x, CrewMineMessageRect.anchoredPosition.x + CrewMineMessageRect.sizeDelta.x + 70), CrewMineMessageRect2.anchoredPosition.y);

            yield return null;
        }
    }

    /// <summary>
    /// Builds "[Cpt] AdminName - "Motto"". The dash and quotes are added only when the motto is not
    /// empty, and the same text goes into both scroller copies.
    /// </summary>
    public virtual void CrewMineShowMotto()
    {
        string part1 = "";
        string part2 = "";
        if (YourCrew.Motto != "")
        {
            part1 = " - \"";
            part2 = "\"";
        }
        CrewMineMessage.text = "[" + Loc.L("Cpt") + "] " + YourCrew.AdminName + part1 + YourCrew.Motto + part2;
        CrewMineMessage2.text = CrewMineMessage.text;
    }

    /// <summary>
    /// Asks for chat lines after CrewChatLastMessageID. A non-empty reply is appended by
    /// CrewShowMessages to the existing lists, so those lists must already exist.
    /// </summary>
    public virtual IEnumerator LegacyCheckChat()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("ChatLine", CrewChatLastMessageID);
        string signature = Menus.Hash(Menus.Hash(Settings.DeviceID + "CHAT_SALT_PLACEHOLDER_1" + Saver.GetInt("CrewID")) + "CHAT_SALT_PLACEHOLDER_2" + CrewChatLastMessageID);
        Form.AddField("scra", signature);
        WWW Call = new WWW("https://game-server.example/System/" + App.SystemName + "/CrewChat.php", Form);
        yield return Call;

        if (string.IsNullOrEmpty(Call.error))
        {
            // An empty reply replaces both lists. Display runs off the player count and indexes
            // messages by the same index, so both lists have to stay the same length.
            if (Call.text.Length == 0)
            {
                CrewChatPlayers = new List<string>();
                CrewChatMessages = new List<string>();
            }
            CrewShowMessages(Call.text);
        }
        else
            CrewConnectionError();
    }

    /// <summary>
    /// Waits one frame, then checks once whether the chat menu is open. If it is, after 20 seconds
    /// it requests chat once and ends, because of the yield break. The next cycle comes from
    /// CrewShowMessages starting this again.
    /// </summary>
    public virtual IEnumerator ChatRefresh()
    {
        yield return null;
        while (CrewChatMenu.activeInHierarchy)
        {
            yield return new WaitForSeconds(20);
            LastCrewChatUpdate = 9999;
            StartCoroutine(CheckChat());
            yield break;
        }
    }

    /// <summary>
    /// Sends the raw input text, which is also folded into the triple-hashed signature. Neither the
    /// reply nor a transport error is checked; LastCrewChatUpdate is set to 9999 once the call
    /// finishes in either case.
    /// </summary>
    public virtual IEnumerator LegacyCrewSendMessage()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("ChatText", CrewChatInput.text);
        string signature = Menus.Hash(Menus.Hash(Menus.Hash(Settings.DeviceID + "SEND_SALT_PLACEHOLDER_1" + Saver.GetInt("CrewID")) + "SEND_SALT_PLACEHOLDER_2" + CrewChatInput.text));
        Form.AddField("scra", signature);
        WWW Call = new WWW("https://game-server.example/System/" + App.SystemName + "/CrewChat2.php", Form);

        yield return Call;
        LastCrewChatUpdate = 9999;
    }

    /// <summary>
    /// Splits the reply on ';' into lines and each line on ',' into name and message. Example:
    /// "A,hi;B,yo;" gives three pieces; the last one is empty, has one field and is skipped, so two
    /// entries are added.
    /// </summary>
    public virtual void CrewShowMessages(string Mess)
    {
        var Lines = System.Text.RegularExpressions.Regex.Split(Mess, ";");

        for (var i = 0; i < Lines.Length; i++)
        {
            string[] Components = System.Text.RegularExpressions.Regex.Split(Lines[i], ",");
            if (Components.Length == 2)
            {
                CrewChatPlayers.Add(Menus.NUnEscapeURL(Components[0]));
                CrewChatMessages.Add(Menus.NUnEscapeURL(Components[1]));
            }
        }

        // The pool of cloned Text rows only grows. Each clone is placed under the template's
        // parent with unit scale, no rotation and z set to 0.
        while (CrewChatMessageObjects.Count < CrewChatPlayers.Count)
        {
            var Temp = Instantiate(CrewChatMessageObject);
            Temp.transform.SetParent(CrewChatMessageObject.transform.parent);
            Temp.transform.localScale = Vector3.one;
            Temp.transform.localPosition = new Vector3(Temp.transform.localPosition.x, Temp.transform.localPosition.y, 0);
            Temp.transform.localRotation = Quaternion.identity;
            CrewChatMessageObjects.Add(Temp.GetComponent<Text>());
        }

        // Rows past the message count are hidden rather than destroyed, so they can be reused on
        // the next call.
        for (var j = 0; j < CrewChatMessageObjects.Count; j++)
        {
            if (j < CrewChatPlayers.Count)
            {
                CrewChatMessageObjects[j].gameObject.SetActive(true);
                // Names and messages go through CrewChatRichTextEscape before being put between
                // the colour and bold tags, so chat text cannot add tags of its own.
                CrewChatMessageObjects[j].text = "<color=#c6c6c6><b>" + CrewChatRichTextEscape(CrewChatPlayers[j]) + "</b></color> <color=#e7e7e7>" + CrewChatRichTextEscape(CrewChatMessages[j]) + "</color>";
            }
            else
                CrewChatMessageObjects[j].gameObject.SetActive(false);
        }

        // Starting by name gives another chat request about 20 seconds later while the chat menu
        // is open.
        StartCoroutine("ChatRefresh");
    }

    /// <summary>
    /// Null and empty values come back unchanged. For example, "&lt;b&gt;" becomes "&lt;" plus a
    /// zero-width space plus "b&gt;".
    /// </summary>
    private static string CrewChatRichTextEscape(string Value)
    {
        if (string.IsNullOrEmpty(Value))
            return Value;
        // A zero-width space after '<' keeps the character visible while stopping it from opening a rich text tag
        return Value.Replace("<", "<\u200B");
    }

    /// <summary>
    /// List 0 is the conquest board and any other value is the world (career) board. While that
    /// board's counter is below CrewBoardRefreshDelay, the cached crews and rank are shown again
    /// without a request. CrewTick raises both counters by one per tick.
    /// </summary>
    public virtual IEnumerator LegacyCrewBoards(int List)
    {
        BoardToShow = List;
        CrewBoardsTitle.text = Loc.L("Top_Teams") + " (";
        if (BoardToShow == 0)
            CrewBoardsTitle.text += Loc.L("Conquest") + ")";
        else
            CrewBoardsTitle.text += Loc.L("World") + ")";

        if ((BoardToShow == 0 && LastConquestBoardUpdate < CrewBoardRefreshDelay) || (BoardToShow != 0 && LastCareerBoardUpdate < CrewBoardRefreshDelay))
        {
            if (BoardToShow == 0)
                ShowBoards(LastConquestMessage, LastConquestRank);
            else
                ShowBoards(LastCareerMessage, LastCareerRank);
            yield break;
        }

        CrewLoadingWheel.SetActive(true);
        CrewInMenu.SetActive(false);

        WWWForm Form = new WWWForm();
        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("List", BoardToShow);
        string signature = Menus.Hash(Menus.Hash(Settings.DeviceID + "BOARDS_SALT_PLACEHOLDER_1" + Saver.GetInt("CrewID")) + "BOARDS_SALT_PLACEHOLDER_2" + BoardToShow);
        Form.AddField("scra", signature);
        WWW Call = new WWW("https://game-server.example/System/" + App.SystemName + "/CrewBoards.php", Form);
        yield return Call;
        CrewLoadingWheel.SetActive(false);
        CrewInMenu.SetActive(true);

        if (string.IsNullOrEmpty(Call.error))
        {
            // A reply of "-1" or "-2" shows nothing; the menus were already restored above.
            if (Call.text == "-1" || Call.text == "-2")
            {

            }
            else
            {
                // ShowBoards gets the Crews and YourCrewRank fields as they stand after ParseCrews
                // returns true. A rank of zero or less is shown as a connection failure, and a
                // parse failure as format error "8".
                if (ParseCrews(Call.text, BoardToShow))
                    if (YourCrewRank > 0)
                        ShowBoards(Crews, YourCrewRank);
                    else
                        Menu.Popup("Could not connect to the server.");
                else
                    CrewFormatError("8");
            }
        }
        else
        {
            CrewConnectionError();
        }
    }

    /// <summary>
    /// The parameters hide the fields of the same names, and the cache for the current board is
    /// filled from them. Rows 0 to 9 are ranks 1 to 10. Rows 10 to 12 are the crews around yours:
    /// with YourCrewRank 57 they read 56, 57 and 58. Entries with a null name hide their row. The
    /// row arrays need at least Crews.Count entries.
    /// </summary>
    public virtual void ShowBoards(List<Crew> Crews, int YourCrewRank)
    {
        CrewLoadingWheel.SetActive(false);
        CrewInMenu.SetActive(true);
        CrewBoardsMenu.SetActive(true);

        CrewBoardsWeeklyBanner.SetActive(false);
        CrewBoardsCareerBanner.SetActive(false);

        CrewChatMenu.SetActive(false);

        if (BoardToShow == 0) // Conquest
        {
            LastConquestMessage = Crews;
            LastConquestRank = YourCrewRank;
            CrewBoardsWeeklyBanner.SetActive(true);

            CrewUpdateConquestSecondsRemaining();
            // Prize amounts come from tune values, rounded to whole numbers; places 4 to 10 share
            // the fourth value.
            CrewBoardsWeeklyPrizeAmounts[0].text = "1: +" + Mathf.Round(Menus.Tune("TuneWeeklyPrize1"));
            CrewBoardsWeeklyPrizeAmounts[1].text = "2: +" + Mathf.Round(Menus.Tune("TuneWeeklyPrize2"));
            CrewBoardsWeeklyPrizeAmounts[2].text = "3: +" + Mathf.Round(Menus.Tune("TuneWeeklyPrize3"));
            CrewBoardsWeeklyPrizeAmounts[3].text = "4-10: +" + Mathf.Round(Menus.Tune("TuneWeeklyPrize4"));
        }
        else
        {
            LastCareerMessage = Crews;
            LastCareerRank = YourCrewRank;
            CrewBoardsCareerBanner.SetActive(true);
        }

        for (var i = 0; i < Crews.Count; i++)
        {
            if (Crews[i].Name != null)
            {
                CrewBoardsRows[i].SetActive(true);
                if (i < 10)
                    CrewBoardsNumbers[i].text = (i + 1).ToString();
                else if (i == 10)
                    CrewBoardsNumbers[i].text = (YourCrewRank - 1).ToString();
                else if (i == 11)
                    CrewBoardsNumbers[i].text = YourCrewRank.ToString();
                else if (i == 12)
                    CrewBoardsNumbers[i].text = (YourCrewRank + 1).ToString();

                CrewBoardsNames[i].text = Crews[i].Name;
                if (BoardToShow == 0)
                {
                    if (CrewBoardsWeeklyBox)
                        CrewBoardsValueBoxes[i].sprite = CrewBoardsWeeklyBox;
                    CrewBoardsValues[i].text = Crews[i].Weekly + CrewSuffix;
                }
                else
                {
                    if (CrewBoardsCareerBox)
                        CrewBoardsValueBoxes[i].sprite = CrewBoardsCareerBox;
                    CrewBoardsValues[i].text = Crews[i].Career + CrewSuffix;
                }
                CrewBoardsTags[i].text = Crews[i].Tag;
                CrewBoardsIcons[i].sprite = CrewIcons[Crews[i].Icon];
            }
            else
                CrewBoardsRows[i].SetActive(false);
        }
    }

    /// <summary>
    /// Example: 93784 seconds gives 1 day, 7384 seconds left, so 2 hours, 184 left, so 3 minutes
    /// and 4 seconds, shown as "1d 2h 3m 4s".
    /// </summary>
    public virtual void CrewUpdateConquestSecondsRemaining()
    {
        int Days = (int)Mathf.Floor(ConquestSecondsRemaining / (60 * 60 * 24));
        int Hours = (int)Mathf.Floor((ConquestSecondsRemaining % 86400) / 3600);
        int Minutes = (int)Mathf.Floor((ConquestSecondsRemaining % 86400 % 3600) / 60);
        int Seconds = ConquestSecondsRemaining % 86400 % 3600 % 60;

        CrewBoardsConquestEnds.text = Days + "d " + Hours + "h " + Minutes + "m " + Seconds + "s";
    }

    /// <summary>
    /// Clears the create form and its two approval flags. The tag, privacy, icon, motto and create
    /// controls stay disabled until the name and tag pass their checks again.
    /// </summary>
    public virtual void CrewCreateReset()
    {
        CrewNameApproved = false;
        CrewTagApproved = false;
        CrewCreateName.text = string.Empty;
        CrewCreateNameError.gameObject.SetActive(false);
        CrewCreateTag.interactable = false;
        CrewCreateTag.text = string.Empty;
        CrewCreateTagError.gameObject.SetActive(false);
        CrewCreatePrivacy.interactable = false;
        CrewCreateIcon.interactable = false;
        CrewCreateButton.interactable = false;
        CrewCreateMotto.interactable = false;

        CrewCreateIconTag.text = string.Empty;
    }

    /// <summary>
    /// Filters the typed name, turns double spaces into single ones and clears a lone space. A name
    /// needs at least 4 characters; below that the tag field and create button are disabled. The
    /// result then goes through CrewCheckBadge.
    /// </summary>
    public virtual void CrewCheckName()
    {
        CrewCreateName.text = Menu.KeyboardLetNumSpace(CrewCreateName.text); // Only allow letters, numbers and space
        CrewCreateName.text = CrewCreateName.text.Replace("  ", " ");
        if (CrewCreateName.text.Length == 1 && CrewCreateName.text == " ")
            CrewCreateName.text = string.Empty;

        if (CrewCreateName.text.Length < 4)
        {
            CrewNameApproved = false;
            CrewCreateNameError.gameObject.SetActive(true);
            CrewCreateTag.interactable = false;
            CrewCreateButton.interactable = false;
        }
        else
        {
            CrewNameApproved = true;
            CrewCreateNameError.gameObject.SetActive(false);
            CrewCreateTag.interactable = true;
        }
        CrewCheckBadge();
    }

    /// <summary>
    /// The tag is filtered and uppercased, and it needs at least 3 characters. Approval is decided
    /// before the text is cut to 3 characters, so "abcd" becomes "ABCD", is approved, and is then
    /// stored as "ABC". The final text is copied to the icon preview.
    /// </summary>
    public virtual void CrewCheckTag()
    {
        CrewCreateTag.text = Menu.KeyboardLetNumSpace(CrewCreateTag.text); // Only allow letters, numbers and space
        CrewCreateTag.text = CrewCreateTag.text.Replace("  ", " ");
        CrewCreateTag.text = CrewCreateTag.text.ToUpper();
        if (CrewCreateTag.text.Length == 1 && CrewCreateTag.text == " ")
            CrewCreateTag.text = string.Empty;

        if (CrewCreateTag.text.Length < 3)
        {
            CrewTagApproved = false;
            CrewCreateButton.interactable = false;
            CrewCreateTagError.gameObject.SetActive(true);
        }
        else
        {
            CrewTagApproved = true;
            CrewCreateTagError.gameObject.SetActive(false);
        }

        if (CrewCreateTag.text.Length > 3)
            CrewCreateTag.text = CrewCreateTag.text.Substring(0, 3);

        CrewCreateIconTag.text = CrewCreateTag.text;

        CrewCheckBadge();
    }

    /// <summary>
    /// Privacy, icon and motto unlock only when both name and tag are approved. Every check then
    /// ends in CrewCheckCreate.
    /// </summary>
    public virtual void CrewCheckBadge()
    {
        if (CrewNameApproved && CrewTagApproved)
        {
            CrewCreatePrivacy.interactable = true;
            CrewCreateIcon.interactable = true;
            CrewCreateMotto.interactable = true;
        }
        else
        {
            CrewCreatePrivacy.interactable = false;
            CrewCreateIcon.interactable = false;
            CrewCreateMotto.interactable = false;
        }
        CrewCheckCreate();
    }

    /// <summary>
    /// The create button also needs CrewCreateEligible. CrewTick calls this on every tick, so the
    /// button follows eligibility changes even when nothing is typed.
    /// </summary>
    public virtual void CrewCheckCreate()
    {
        if (CrewNameApproved && CrewTagApproved && CrewCreateEligible())
            CrewCreateButton.interactable = true;
        else
            CrewCreateButton.interactable = false;
    }

    /// <summary>
    /// When TuneConquestWeek is non-zero and differs from the saved ConquestWeek, weekly rewards
    /// are reset, the new week is saved and AddWeekly(0) is called. The countdown drops by one per
    /// call, so it matches real time only if this runs once a second.
    /// </summary>
    public virtual void CrewTick()
    {
        if (Menus.Tune("TuneConquestWeek") != 0)
            if (Menus.Tune("TuneConquestWeek") != Saver.GetInt("ConquestWeek"))
            {
                Saver.Set("WeeklyRewards", 0);
                Saver.SetInt("ConquestWeek", Menus.Tune("TuneConquestWeek"));
                AddWeekly(0);
            }

        CrewCheckCreate();

        TimeSinceLastCrewButton++;
        LastConquestBoardUpdate++;
        LastCareerBoardUpdate++;
        ConquestSecondsRemaining--;
        // The countdown stops at zero instead of going negative.
        if (ConquestSecondsRemaining < 0)
            ConquestSecondsRemaining = 0;

        CrewUpdateConquestSecondsRemaining();
    }

    /// <summary>
    /// Shows the chosen icon, closes the chooser and stores the index used when the crew is
    /// created. IconIndex must be a valid index into CrewIcons.
    /// </summary>
    public virtual void CrewChooseIconSelect(int IconIndex)
    {
        CrewCreateIconImage.sprite = CrewIcons[IconIndex];
        CrewChooseIconMenu.SetActive(false);
        CrewCreateIconIndex = IconIndex;
    }

    /// <summary>
    /// The privacy toggle is sent as 0 or 1. The motto is URL-escaped before it is signed and sent,
    /// and the unescaped text is stored locally. The motto menu closes in every case, and only a
    /// transport error stops the local update.
    /// </summary>
    public virtual IEnumerator CrewMottoSubmitExecute()
    {
        WWWForm Form = new WWWForm();

        int Privacy = 0;
        if (CrewMottoPrivacy.isOn)
            Privacy = 1;

        string CrewMotto = Menus.NEscapeURL(CrewMottoSubmitBox.text);
        string signature = Menus.Hash(Menus.Hash("MOTTO_SALT_PLACEHOLDER_1" + Settings.DeviceID + "MOTTO_SALT_PLACEHOLDER_2") + "MOTTO_SALT_PLACEHOLDER_3" + Menus.Hash(CrewMotto + "MOTTO_SALT_PLACEHOLDER_4" + Privacy));

        Form.AddField("DeviceID", Settings.DeviceID);
        Form.AddField("CrewID", Saver.GetInt("CrewID"));
        Form.AddField("CrewPrivacy", Privacy);
        Form.AddField("CrewMotto", CrewMotto);
        Form.AddField("scra", signature);

        // Privacy and the motto are set locally only once the server has taken them.
        WWW Call = new WWW("https://game-server.example/System/" + App.SystemName + "/CrewMottoP.php", Form);
        yield return Call;
        CrewMottoMenu.SetActive(false);
        if (!string.IsNullOrEmpty(Call.error))
        {
            CrewConnectionError();
            yield break;
        }
        YourCrew.IsPrivate = CrewMottoPrivacy.isOn;
        YourCrew.Motto = CrewMottoSubmitBox.text;

        CrewMineShowMotto();
    }

    /// <summary>
    /// The first child of the kick menu is used as button 0. Each further button is a clone placed
    /// under the same parent, with matching scale and z set to 0. A button's label is its first
    /// child that has a Text component. Button i passes i to CrewKickButtonEvent, so slot i kicks
    /// YourCrew.Members[i].
    /// </summary>
    public virtual void AddCrewKickButtons()
    {
        CrewKickButtons = new Button[CrewMembersLimit];
        CrewKickButtonTexts = new Text[CrewMembersLimit];
        Transform Parent = CrewKickMenu.transform.GetChild(0);
        for (var i = 0; i < CrewMembersLimit; i++)
        {
            GameObject button = null;
            if (i == 0)
                button = Parent.gameObject;
            else
            {
                button = Instantiate(Parent.gameObject);
                button.transform.SetParent(Parent.parent);
                button.GetComponent<RectTransform>().localScale = Vector3.one * Parent.transform.localScale.x;
                RectTransform ButtonRect = button.GetComponent<RectTransform>();
                ButtonRect.localPosition = new Vector3(ButtonRect.localPosition.x, ButtonRect.localPosition.y, 0);
            }
            button.name = "KickButton" + i;
            CrewKickButtons[i] = button.GetComponent<Button>();
            for (var j = 0; j < button.transform.childCount; j++)
            {
                var text = button.transform.GetChild(j).gameObject.GetComponent<Text>();
                if (text)
                {
                    CrewKickButtonTexts[i] = text;
                    break;
                }
            }

            Menus.AddButtonListener(CrewKickButtons[i], CrewKickButtonEvent, i);
        }
    }

    #endregion
}
