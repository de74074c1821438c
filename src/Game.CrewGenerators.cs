/*
 * Runs the crew screen's timed and networked work as Unity coroutines. Each one is a Boo generator
 * with a nested enumerator, and the enumerator's MoveNext is a hand-written state machine keyed on
 * _state. On the first call the default case does the setup and then either returns Yield(2,
 * value), handing Unity a WWW or wait object and resuming at case 2 afterwards, or returns
 * YieldDefault, which waits one frame. Most enumerators post a WWWForm carrying the device id to a
 * per-system PHP script and read back a delimited reply, sharing the loading wheel, menus, chat
 * counters and Saver keys held on Game. ChatRefresh and CheckChat start each other to poll the
 * chat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour
{
    internal sealed partial class CrewTopsScrollGenerator : Boo.Lang.GenericGenerator<object>
    {
        /// <summary>
        /// Lays out and animates the paired title RectTransforms of the join list, JoinCrewTops
        /// with their JoinCrewTops2 duplicates. A title narrow enough to fit is centred and its
        /// duplicate moved aside. A wider title scrolls left with its duplicate following, marquee
        /// style. After setup this enumerator never finishes by itself: each frame it moves every
        /// scrolling pair and yields state 3 to repeat.
        /// </summary>
        [Serializable()]
        internal sealed class CrewTopsScrollEnumerator : Boo.Lang.GenericGeneratorEnumerator<object>, IEnumerator
        {
            /// <summary>
            /// Per-row transforms, sized by JoinCrewTops.Length; JoinCrewTops2 needs at least as
            /// many entries as the setup loop fills, or the indexing throws.
            /// </summary>
            internal UnityEngine.RectTransform[] leftTops;

            internal UnityEngine.RectTransform[] rightTops;

            /// <summary>
            /// True only for rows whose title was too wide to centre; rows the setup loop never
            /// reaches keep the default false.
            /// </summary>
            internal bool[] scrolling;

            /// <summary>
            /// A field rather than a local so it survives across yields; the setup loop and the
            /// per-frame loop both reuse it.
            /// </summary>
            internal int index;

            /// <summary>
            /// This and the position fields below are scratch values. anchoredPosition returns a
            /// Vector2 copy, so each position is read, has its x replaced and is assigned back.
            /// </summary>
            internal float centeredX;

            internal UnityEngine.Vector2 centeredLeftPosition;

            internal int hiddenX;

            internal UnityEngine.Vector2 hiddenRightPosition;

            internal int startX;

            internal UnityEngine.Vector2 startLeftPosition;

            internal float followX;

            internal UnityEngine.Vector2 followRightPosition;

            internal float scrolledLeftX;

            internal UnityEngine.Vector2 scrolledLeftPosition;

            internal float scrolledRightX;

            internal UnityEngine.Vector2 scrolledRightPosition;

            internal float wrappedLeftX;

            internal UnityEngine.Vector2 wrappedLeftPosition;

            internal float wrappedRightX;

            internal UnityEngine.Vector2 wrappedRightPosition;

            /// <summary>
            /// Game instance whose list, row and canvas objects are read for sizes and transforms.
            /// </summary>
            internal Game game;

            public CrewTopsScrollEnumerator(Game self_) => game = self_;

            public override bool MoveNext()
            {
                // State 0 (default) waits one frame, then state 2 does the setup once and falls
                // into the scroll pass, and state 3 runs only the scroll pass; state 1 returns
                // false.
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // Arrays are rebuilt from scratch here, so the layout reflects the list as
                        // it stands one frame after the coroutine starts.
                        leftTops = new RectTransform[game.JoinCrewTops.Length];
                        rightTops = new RectTransform[game.JoinCrewTops.Length];
                        scrolling = new bool[game.JoinCrewTops.Length];
                        // Only rows that have both a title object and a listed crew are set up. If
                        // ListedCrews is shorter, the remaining rows keep null transforms and a
                        // false flag, so the per-frame loop skips them before touching the nulls.
                        for (index = 0; index < leftTops.Length && index < game.ListedCrews.Count; index++)
                        {
                            leftTops[index] = (RectTransform)game.JoinCrewTops[index].gameObject.GetComponent(typeof(RectTransform));
                            rightTops[index] = (RectTransform)game.JoinCrewTops2[index].gameObject.GetComponent(typeof(RectTransform));
                            // Available width W is the row width plus the purchase-centre and
                            // message-mask widths, and a title fits when it is narrower than W −
                            // 70. With W = 600, a 500-wide title fits (500 < 530) but a 540-wide
                            // one scrolls.
                            if (!(leftTops[index].sizeDelta.x >= ((RectTransform)game.CrewJoinRow.GetComponent(typeof(RectTransform))).sizeDelta.x + game.CrewJoinPurchaseCenter.sizeDelta.x + game.CrewJoinPurchaseCenterMessageMask.sizeDelta.x - 70))
                            {
                                scrolling[index] = false;
                                // Centring puts the left edge at W/2 − width/2; with W = 600 and
                                // width 200 that gives x = 200.
                                centeredX = (((RectTransform)game.CrewJoinRow.GetComponent(typeof(RectTransform))).sizeDelta.x + game.CrewJoinPurchaseCenter.sizeDelta.x + game.CrewJoinPurchaseCenterMessageMask.sizeDelta.x) / 2 - leftTops[index].sizeDelta.x / 2;
                                centeredLeftPosition = leftTops[index].anchoredPosition;
                                centeredLeftPosition.x = centeredX;
                                leftTops[index].anchoredPosition = centeredLeftPosition;
                                // A centred title needs no duplicate, so the copy is moved out to
                                // x 9999, away from the visible one.
                                hiddenX = 9999;
                                hiddenRightPosition = rightTops[index].anchoredPosition;
                                hiddenRightPosition.x = hiddenX;
                                rightTops[index].anchoredPosition = hiddenRightPosition;
                            }
                            else
                            {
                                scrolling[index] = true;
                                // A scrolling title starts at x 100 and its duplicate follows one
                                // title width plus a 60 gap behind it; a 700-wide title gives left
                                // 100 and right 860.
                                startX = 100;
                                startLeftPosition = leftTops[index].anchoredPosition;
                                startLeftPosition.x = startX;
                                leftTops[index].anchoredPosition = startLeftPosition;
                                // This is read back from the transform just written, so it uses
                                // the new x of 100.
                                followX = leftTops[index].anchoredPosition.x + leftTops[index].sizeDelta.x + 60;
                                followRightPosition = rightTops[index].anchoredPosition;
                                followRightPosition.x = followX;
                                rightTops[index].anchoredPosition = followRightPosition;
                            }
                        }
                        break;
                    case 3:
                        break;
                    default:
                        return YieldDefault(2);
                }
                // Runs every frame after setup. Both copies move by the same amount, so their
                // spacing holds until one of them wraps.
                for (index = 0; index < leftTops.Length; index++)
                {
                    if (!scrolling[index])
                    {
                        continue;
                    }
                    // Speed is 50 units per second, multiplied by the main canvas scale factor and
                    // the frame time; at 60 fps and scale 1 that is about 0.83 per frame.
                    scrolledLeftX = leftTops[index].anchoredPosition.x - 50f * Time.deltaTime * Menus.MainCanvas.scaleFactor;
                    scrolledLeftPosition = leftTops[index].anchoredPosition;
                    scrolledLeftPosition.x = scrolledLeftX;
                    leftTops[index].anchoredPosition = scrolledLeftPosition;
                    scrolledRightX = rightTops[index].anchoredPosition.x - 50f * Time.deltaTime * Menus.MainCanvas.scaleFactor;
                    scrolledRightPosition = rightTops[index].anchoredPosition;
                    scrolledRightPosition.x = scrolledRightX;
                    rightTops[index].anchoredPosition = scrolledRightPosition;
                    // Once a copy has moved its full width past x 0 (strictly below −width), it
                    // wraps behind the other copy, but never nearer than W so it re-enters from
                    // the right edge. With W = 600 and width 700, the left copy drops below −700
                    // when the right one is near 60, so it wraps to max(600, 60 + 700 + 60) = 820.
                    if (!(leftTops[index].anchoredPosition.x >= -leftTops[index].sizeDelta.x))
                    {
                        wrappedLeftX = Mathf.Max(((RectTransform)game.CrewJoinRow.GetComponent(typeof(RectTransform))).sizeDelta.x + game.CrewJoinPurchaseCenter.sizeDelta.x + game.CrewJoinPurchaseCenterMessageMask.sizeDelta.x, rightTops[index].anchoredPosition.x + rightTops[index].sizeDelta.x + 60f);
                        wrappedLeftPosition = leftTops[index].anchoredPosition;
                        wrappedLeftPosition.x = wrappedLeftX;
                        leftTops[index].anchoredPosition = wrappedLeftPosition;
                    }
                    // Same rule for the duplicate. It is placed behind the left copy's current x,
                    // which may have just wrapped in the step above.
                    if (!(rightTops[index].anchoredPosition.x >= -rightTops[index].sizeDelta.x))
                    {
                        wrappedRightX = Mathf.Max(((RectTransform)game.CrewJoinRow.GetComponent(typeof(RectTransform))).sizeDelta.x + game.CrewJoinPurchaseCenter.sizeDelta.x + game.CrewJoinPurchaseCenterMessageMask.sizeDelta.x, leftTops[index].anchoredPosition.x + leftTops[index].sizeDelta.x + 60f);
                        wrappedRightPosition = rightTops[index].anchoredPosition;
                        wrappedRightPosition.x = wrappedRightX;
                        rightTops[index].anchoredPosition = wrappedRightPosition;
                    }
                }
                // Yields null with state 3, so the next frame skips setup and repeats only the
                // scroll pass.
                return YieldDefault(3);
            }
        }
    }

    /// <summary>
    /// Joins the listed crew at a given row. The generator only stores the row index and Game, and
    /// each GetEnumerator call builds a fresh enumerator, so every enumeration sends its own
    /// request.
    /// </summary>
    [Serializable()]
    internal sealed class JoinCrewGenerator : Boo.Lang.GenericGenerator<UnityEngine.WWW>
    {
        internal int index;

        internal Game game;

        public JoinCrewGenerator(int Index, Game self_)
        {
            index = Index;
            game = self_;
        }

        public override IEnumerator<UnityEngine.WWW> GetEnumerator() => new JoinCrewEnumerator(index, game);

        [Serializable()]
        internal sealed class JoinCrewEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WWW>, IEnumerator
        {
            internal string crewId;

            internal string playerName;

            internal string inviteCode;

            /// <summary>
            /// The form and request are fields because case 2 reads the request's error and text
            /// after Unity resumes the enumerator.
            /// </summary>
            internal UnityEngine.WWWForm form;

            internal UnityEngine.WWW request;

            internal string[] parts;

            internal int index;

            internal Game game;

            public JoinCrewEnumerator(int Index, Game self_)
            {
                index = Index;
                game = self_;
            }

            public override bool MoveNext()
            {
                // The default state sends the join form, state 2 handles the reply, and state 1
                // returns false.
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        // The join menu is hidden and the wheel shown before sending; only the
                        // team-full branch below hides the wheel itself.
                        game.CrewOutMenu.SetActive(false);
                        game.CrewLoadingWheel.SetActive(true);
                        // The index is read only now, on the first MoveNext, so it must still be
                        // valid in ListedCrews when the coroutine first runs, not just when the
                        // generator was made.
                        crewId = game.ListedCrews[index].ID.ToString();
                        // The player name is escaped with NEscapeURL, while the search box text
                        // goes in unchanged as the invite code.
                        playerName = Menus.NEscapeURL(Menus.PlayerName);
                        inviteCode = game.CrewSearchInput.text;
                        form = new UnityEngine.WWWForm();
                        form.AddField("DeviceID", Settings.DeviceID);
                        form.AddField("PlayerName", playerName);
                        form.AddField("CivName", "asdf");
                        form.AddField("CrewID", crewId);
                        form.AddField("InviteCode", inviteCode);
                        request = new UnityEngine.WWW("https://game-server.example/System/" + App.SystemName + "/CrewJoin.php", form);
                        // Unity waits on the WWW and resumes the coroutine when the download ends.
                        // State 2 makes that resume skip the setup above.
                        return Yield(2, request);
                }
                // An empty error means the transfer worked and the body decides the outcome: "-1"
                // gives format error 3, "-2" shows the full-team popup, "1:<crew data>" is parsed
                // into your crew, and anything else gives format error 4.
                if (string.IsNullOrEmpty(request.error))
                {
                    // Only the text between the first and second colon reaches ParseYourCrew; a
                    // body of "1:abc:def" passes "abc".
                    parts = Regex.Split(request.text, ":");
                    if (request.text == "-1")
                    {
                        game.CrewFormatError("3");
                    }
                    else if (request.text == "-2")
                    {
                        Game.Menu.Popup("This team is full");
                        game.CrewLoadingWheel.SetActive(false);
                    }
                    else if (parts.Length > 1 && parts[0] == "1" && game.ParseYourCrew(parts[1]))
                    {
                        // Reached only when the reply has a "1" prefix and ParseYourCrew accepted
                        // the data, because && stops at the first false; a failed parse falls to
                        // error 4.
                        game.InCrew();
                    }
                    else
                    {
                        game.CrewFormatError("4");
                    }
                }
                else
                {
                    game.CrewConnectionError();
                }
                // State 1 makes any later MoveNext return false.
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Creates a crew from the create form's name, tag, icon, motto and privacy toggle, then enters
    /// it on a valid reply. The generator holds only Game, and each enumeration sends one request.
    /// </summary>
    [Serializable()]
    internal sealed class CreateCrewGenerator : Boo.Lang.GenericGenerator<UnityEngine.WWW>
    {
        internal Game game;

        public CreateCrewGenerator(Game self_) => game = self_;

        public override IEnumerator<UnityEngine.WWW> GetEnumerator() => new CreateCrewEnumerator(game);

        [Serializable()]
        internal sealed class CreateCrewEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WWW>, IEnumerator
        {
            internal string playerName;

            internal int privacy;

            internal UnityEngine.WWWForm form;

            internal UnityEngine.WWW request;

            internal string[] parts;

            internal Game game;

            public CreateCrewEnumerator(Game self_) => game = self_;

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        // Set before the request goes out, so it is true whatever the server
                        // replies.
                        game.NeedToSubtractCost = true;
                        game.CrewOutMenu.SetActive(false);
                        game.CrewLoadingWheel.SetActive(true);
                        playerName = Menus.NEscapeURL(Menus.PlayerName);
                        // Privacy is sent as 1 when the toggle is on and 0 otherwise.
                        privacy = 0;
                        if (game.CrewCreatePrivacy.isOn)
                        {
                            privacy = 1;
                        }
                        form = new UnityEngine.WWWForm();
                        form.AddField("DeviceID", Settings.DeviceID);
                        form.AddField("PlayerName", playerName);
                        // Name, tag and motto are escaped with NEscapeURL; the icon index is sent
                        // as a decimal string.
                        form.AddField("CrewName", Menus.NEscapeURL(game.CrewCreateName.text));
                        form.AddField("CivName", "asdf");
                        form.AddField("CrewTag", Menus.NEscapeURL(game.CrewCreateTag.text));
                        form.AddField("CrewIcon", game.CrewCreateIconIndex.ToString());
                        form.AddField("CrewMotto", Menus.NEscapeURL(game.CrewCreateMotto.text));
                        form.AddField("CrewPrivacy", privacy.ToString());
                        request = new UnityEngine.WWW("https://game-server.example/System/" + App.SystemName + "/CrewCreate.php", form);
                        return Yield(2, request);
                }
                if (string.IsNullOrEmpty(request.error))
                {
                    parts = Regex.Split(request.text, ":");
                    // Uses the same "1:<crew data>" reply as joining, with only the second part
                    // parsed; any other body gives format error 5.
                    if (parts.Length > 1 && parts[0] == "1" && game.ParseYourCrew(parts[1]))
                    {
                        game.InCrew();
                    }
                    else
                    {
                        game.CrewFormatError("5");
                    }
                }
                else
                {
                    game.CrewConnectionError();
                }
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Leaves the current crew, then clears the local crew state and restarts the crew check.
    /// </summary>
    [Serializable()]
    internal sealed class LeaveCrewGenerator : Boo.Lang.GenericGenerator<UnityEngine.WWW>
    {
        internal Game game;

        public LeaveCrewGenerator(Game self_) => game = self_;

        public override IEnumerator<UnityEngine.WWW> GetEnumerator() => new LeaveCrewEnumerator(game);

        [Serializable()]
        internal sealed class LeaveCrewEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WWW>, IEnumerator
        {
            internal UnityEngine.WWWForm form;

            internal string signature;

            internal UnityEngine.WWW request;

            internal Game game;

            public LeaveCrewEnumerator(Game self_) => game = self_;

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        // The wheel is shown and the in-crew menu hidden before sending; the
                        // success path leaves them that way and hands over to CheckCrew.
                        game.CrewLoadingWheel.SetActive(true);
                        game.CrewInMenu.SetActive(false);
                        form = new UnityEngine.WWWForm();
                        form.AddField("DeviceID", Settings.DeviceID);
                        // The request is signed: Menus.Hash over the device id followed by a fixed
                        // string, sent as the scra field next to DeviceID.
                        signature = Menus.Hash(Settings.DeviceID + "LEAVE_SALT_PLACEHOLDER");
                        form.AddField("scra", signature);
                        request = new UnityEngine.WWW("https://game-server.example/System/" + App.SystemName + "/CrewLeave.php", form);
                        return Yield(2, request);
                }
                // Any transfer without an error counts as having left; the reply body is never
                // read.
                if (string.IsNullOrEmpty(request.error))
                {
                    // The chat lists are nulled here and rebuilt by CheckChat the next time chat
                    // opens. Resetting the last message id to 0 makes the next read start over.
                    game.CrewChatPlayers = null;
                    game.CrewChatMessages = null;
                    game.CrewChatLastMessageID = 0;
                    // The saved crew id, member count and weekly rewards are cleared and written
                    // with Saver.Save before CheckCrew is started.
                    Saver.Set("WeeklyRewards", 0);
                    Saver.Set("CrewID", 0);
                    game.ScoreWeekly.text = "0";
                    Saver.Set("CrewMembers", 0);
                    game.CrewMembers = 0;
                    game.TimeSinceLastCrewButton = 60;
                    Saver.Save();
                    game.StartCoroutine_Auto(game.CheckCrew());
                }
                else
                {
                    game.CrewConnectionError();
                }
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Removes a member of your crew, chosen by position in YourCrew.Members, and then shows the
    /// updated crew from the reply.
    /// </summary>
    [Serializable()]
    internal sealed class KickMemberGenerator : Boo.Lang.GenericGenerator<UnityEngine.WWW>
    {
        internal int index;

        internal Game game;

        public KickMemberGenerator(int Index, Game self_)
        {
            index = Index;
            game = self_;
        }

        public override IEnumerator<UnityEngine.WWW> GetEnumerator() => new KickMemberEnumerator(index, game);

        [Serializable()]
        internal sealed class KickMemberEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WWW>, IEnumerator
        {
            internal UnityEngine.WWWForm form;

            internal string signature;

            internal UnityEngine.WWW request;

            internal int index;

            internal Game game;

            public KickMemberEnumerator(int Index, Game self_)
            {
                index = Index;
                game = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        form = new UnityEngine.WWWForm();
                        form.AddField("DeviceID", Settings.DeviceID);
                        form.AddField("CrewID", Saver.GetInt("CrewID"));
                        // The member's ID is sent, not the list position, and index must be valid
                        // in YourCrew.Members on the first MoveNext.
                        form.AddField("KickNum", game.YourCrew.Members[index].ID);
                        // The signature nests three hashes. One covers the device id, a fixed
                        // string and the saved crew id. Another covers a fixed string and member
                        // ID + 3002, which are added as integers before concatenation because of
                        // the parentheses, so ID 5 becomes "3007". The outer hash covers the first
                        // hash, more fixed text and the second hash.
                        signature = Menus.Hash(Menus.Hash(Settings.DeviceID + "KICK_SALT_PLACEHOLDER_1" + Saver.GetInt("CrewID")) + "KICK_SALT_PLACEHOLDER_2" + Menus.Hash("KICK_SALT_PLACEHOLDER_3" + (game.YourCrew.Members[index].ID + 3002)));
                        form.AddField("scra", signature);
                        request = new UnityEngine.WWW("https://game-server.example/System/" + App.SystemName + "/CrewKick.php", form);
                        return Yield(2, request);
                }
                if (string.IsNullOrEmpty(request.error))
                {
                    // The reply "-1" means not coach and "-2" means member not found. Any other
                    // body is passed whole to ParseYourCrew, with no "1:" prefix unlike join and
                    // create, and an unparseable body gives format error 6.
                    if (request.text == "-1")
                    {
                        Game.Menu.Popup("You are not the coach of this team.");
                    }
                    else if (request.text == "-2")
                    {
                        Game.Menu.Popup("Could not find player with that name in your team.");
                    }
                    else if (game.ParseYourCrew(request.text))
                    {
                        game.InCrew();
                    }
                    else
                    {
                        game.CrewFormatError("6");
                    }
                }
                else
                {
                    game.CrewConnectionError();
                }
                // The kick menu closes on every outcome, including a network failure.
                game.CrewKickMenu.SetActive(false);
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Opens the crew chat and fetches new messages, unless a fetch happened recently.
    /// </summary>
    [Serializable()]
    internal sealed class CheckChatGenerator : Boo.Lang.GenericGenerator<UnityEngine.WWW>
    {
        internal Game game;

        public CheckChatGenerator(Game self_) => game = self_;

        public override IEnumerator<UnityEngine.WWW> GetEnumerator() => new CheckChatEnumerator(game);

        [Serializable()]
        internal sealed class CheckChatEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WWW>, IEnumerator
        {
            internal UnityEngine.WWWForm form;

            internal string signature;

            internal UnityEngine.WWW request;

            internal string[] parts;

            internal int lastMessageId;

            internal Game game;

            public CheckChatEnumerator(Game self_) => game = self_;

            public override bool MoveNext()
            {
                // The default state opens chat and either sends a request or, when throttled,
                // restarts polling; state 2 handles the reply. Both then reach the shared tail,
                // which shows the in-crew menu and hides the wheel.
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        if (string.IsNullOrEmpty(request.error))
                        {
                            // Created on first use and kept afterwards; leaving a crew does not
                            // reset it.
                            if (game.CrewChatMessageObjects == null)
                            {
                                game.CrewChatMessageObjects = new List<UnityEngine.UI.Text>();
                            }
                            // A successful reply must have exactly four colon-separated parts,
                            // "1:<last id>:<messages>:<secret>", so the message block can hold no
                            // colon. "1:42:…:s" sets the last id to 42, while a last id that is
                            // not an integer falls to error 486.
                            parts = Regex.Split(request.text, ":");
                            lastMessageId = 0;
                            // "XXX" is tested on the whole body before any of the part checks.
                            if (request.text == "XXX")
                            {
                                Game.Menu.Popup("Chat is currently overloaded. Please try again in an hour. Thank you!");
                            }
                            else if (parts.Length == 4 && parts[0] == "1" && int.TryParse(parts[1], out lastMessageId))
                            {
                                // The stored id is sent as LastMID by the next read or send.
                                game.CrewChatLastMessageID = lastMessageId;
                                game.CrewShowMessages(parts[2]);
                                // The new secret is saved at once because SendChat puts the saved
                                // "Secret" into both its form and its signature.
                                Saver.Set("Secret", parts[3]);
                                Saver.Save();
                            }
                            else if (parts.Length == 2 && parts[0] == "-1")
                            {
                                // A "-1:<secret>" reply still replaces the stored secret, so the
                                // next attempt uses the server's value.
                                Game.Menu.Popup(Loc.L("Error") + " 485");
                                Saver.Set("Secret", parts[1]);
                                Saver.Save();
                            }
                            else
                            {
                                Game.Menu.Popup(Loc.L("Error") + " 486");
                            }
                        }
                        else
                        {
                            Game.Menu.Popup(Loc.L("Error") + " 487");
                        }
                        break;
                    default:
                        game.CrewBoardsMenu.SetActive(false);
                        game.CrewChatMenu.SetActive(true);
                        // StopCoroutine with a string stops only coroutines started by that name,
                        // which matches StartCoroutine("ChatRefresh") below. Any pending poll is
                        // cancelled before one is queued again.
                        game.StopCoroutine("ChatRefresh");
                        // The request is sent only when LastCrewChatUpdate is above 30.
                        // ChatRefresh sets it to 9999 to force a fetch; otherwise polling resumes
                        // with the messages already shown.
                        if (game.LastCrewChatUpdate > 30)
                        {
                            game.LastCrewChatUpdate = 0;
                            game.CrewLoadingWheel.SetActive(true);
                            // Lists nulled on leaving a crew are rebuilt here, and the two are
                            // always created together.
                            if (game.CrewChatPlayers == null)
                            {
                                game.CrewChatPlayers = new List<string>();
                                game.CrewChatMessages = new List<string>();
                            }
                            form = new UnityEngine.WWWForm();
                            form.AddField("DeviceID", Settings.DeviceID);
                            form.AddField("CrewID", Saver.GetInt("CrewID").ToString());
                            // LastMID carries the id of the last message received, which is 0
                            // after leaving a crew.
                            form.AddField("LastMID", game.CrewChatLastMessageID.ToString());
                            // The signature is a hash of the hashed device id and fixed text,
                            // combined with more fixed text and the saved crew id.
                            signature = Menus.Hash(Menus.Hash(Settings.DeviceID + "CHAT_READ_SALT_PLACEHOLDER_1") + "CHAT_READ_SALT_PLACEHOLDER_2" + Saver.GetInt("CrewID"));
                            form.AddField("scra", signature);
                            request = new UnityEngine.WWW("https://game-server.example/System/" + App.SystemName + "/GetMessages.php", form);
                            return Yield(2, request);
                        }
                        game.StartCoroutine("ChatRefresh");
                        break;
                }
                game.CrewInMenu.SetActive(true);
                game.CrewLoadingWheel.SetActive(false);
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Polls the chat: while the chat menu is visible, it waits 20 seconds and then starts
    /// CheckChat with the throttle bypassed.
    /// </summary>
    [Serializable()]
    internal sealed class ChatRefreshGenerator : Boo.Lang.GenericGenerator<UnityEngine.WaitForSeconds>
    {
        internal Game game;

        public ChatRefreshGenerator(Game self_) => game = self_;

        public override IEnumerator<UnityEngine.WaitForSeconds> GetEnumerator() => new ChatRefreshEnumerator(game);

        [Serializable()]
        internal sealed class ChatRefreshEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WaitForSeconds>, IEnumerator
        {
            internal Game game;

            public ChatRefreshEnumerator(Game self_) => game = self_;

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // Checked once, one frame after starting. If the chat menu is hidden, the
                        // coroutine ends without waiting.
                        if (game.CrewChatMenu.activeInHierarchy)
                        {
                            return Yield(3, new WaitForSeconds(20f));
                        }
                        YieldDefault(1);
                        return false;
                    case 3:
                        // 9999 is above CheckChat's threshold of 30, so that call always sends a
                        // request. This coroutine then returns false and ends, and polling resumes
                        // only when ChatRefresh is started again.
                        game.LastCrewChatUpdate = 9999;
                        game.StartCoroutine_Auto(game.CheckChat());
                        return false;
                    default:
                        return YieldDefault(2);
                }
            }
        }
    }

    /// <summary>
    /// Posts the text in the chat input box to the crew chat and shows the messages returned with
    /// it.
    /// </summary>
    [Serializable()]
    internal sealed class SendChatGenerator : Boo.Lang.GenericGenerator<UnityEngine.WWW>
    {
        internal Game game;

        public SendChatGenerator(Game self_) => game = self_;

        public override IEnumerator<UnityEngine.WWW> GetEnumerator() => new SendChatEnumerator(game);

        [Serializable()]
        internal sealed class SendChatEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WWW>, IEnumerator
        {
            internal UnityEngine.WWWForm form;

            internal string signature;

            internal UnityEngine.WWW request;

            internal string[] parts;

            internal int lastMessageId;

            internal Game game;

            public SendChatEnumerator(Game self_) => game = self_;

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        game.CrewLoadingWheel.SetActive(true);
                        game.CrewChatMenu.SetActive(false);
                        game.CrewInMenu.SetActive(false);
                        // Polling is stopped before sending, so no timed CheckChat starts while
                        // this request is pending.
                        game.StopCoroutine("ChatRefresh");
                        form = new UnityEngine.WWWForm();
                        form.AddField("DeviceID", Settings.DeviceID);
                        form.AddField("CrewID", Saver.GetInt("CrewID").ToString());
                        form.AddField("PlayerName", Menus.NEscapeURL(Menus.PlayerName));
                        form.AddField("Message", Menus.NEscapeURL(game.CrewChatInput.text));
                        // The secret from the last chat reply goes in both the form and the
                        // signature. If the server rotated it with a "-1:<secret>" reply, the next
                        // send uses the new one.
                        form.AddField("Secret", Saver.Get("Secret"));
                        form.AddField("LastMID", game.CrewChatLastMessageID.ToString());
                        // The signature nests hashes. One covers the device id, a fixed string and
                        // the escaped player name. Another covers the saved secret, the escaped
                        // message and the crew id, joined by fixed strings. The outer hash covers
                        // both with more fixed text between them.
                        signature = Menus.Hash(Menus.Hash(Settings.DeviceID + "CHAT_SEND_SALT_PLACEHOLDER_1" + Menus.NEscapeURL(Menus.PlayerName)) + "CHAT_SEND_SALT_PLACEHOLDER_2" + Menus.Hash(Saver.Get("Secret") + "CHAT_SEND_SALT_PLACEHOLDER_3" + Menus.NEscapeURL(game.CrewChatInput.text) + "CHAT_SEND_SALT_PLACEHOLDER_4" + Saver.GetInt("CrewID")));
                        form.AddField("scra", signature);
                        request = new UnityEngine.WWW("https://game-server.example/System/" + App.SystemName + "/SendMessage.php", form);
                        return Yield(2, request);
                }
                if (string.IsNullOrEmpty(request.error))
                {
                    parts = Regex.Split(request.text, ":");
                    lastMessageId = 0;
                    // Success uses the same four-part format as CheckChat. The input is cleared
                    // only here, so a failed message stays in the box to be sent again.
                    if (parts.Length == 4 && parts[0] == "1" && int.TryParse(parts[1], out lastMessageId))
                    {
                        game.CrewChatLastMessageID = lastMessageId;
                        game.CrewShowMessages(parts[2]);
                        game.CrewChatInput.text = string.Empty;
                        Saver.Set("Secret", parts[3]);
                        Saver.Save();
                    }
                    else if (parts.Length == 2 && parts[0] == "-1")
                    {
                        Game.Menu.Popup(Loc.L("Error") + " 481");
                        Saver.Set("Secret", parts[1]);
                        Saver.Save();
                    }
                    else
                    {
                        Game.Menu.Popup(Loc.L("Error") + " 482");
                    }
                }
                else
                {
                    Game.Menu.Popup(Loc.L("Error") + " 483");
                }
                // The chat and in-crew menus come back and the wheel hides on every outcome.
                game.CrewChatMenu.SetActive(true);
                game.CrewInMenu.SetActive(true);
                game.CrewLoadingWheel.SetActive(false);
                YieldDefault(1);
                return false;
            }
        }
    }

    /// <summary>
    /// Shows one of two crew leaderboards, either from cached text or from a fresh request when the
    /// cache is old enough.
    /// </summary>
    [Serializable()]
    internal sealed class CrewBoardsGenerator : Boo.Lang.GenericGenerator<UnityEngine.WWW>
    {
        internal int board;

        internal Game game;

        public CrewBoardsGenerator(int List, Game self_)
        {
            board = List;
            game = self_;
        }

        public override IEnumerator<UnityEngine.WWW> GetEnumerator() => new CrewBoardsEnumerator(board, game);

        [Serializable()]
        internal sealed class CrewBoardsEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WWW>, IEnumerator
        {
            internal UnityEngine.WWWForm form;

            internal UnityEngine.WWW request;

            internal string[] parts;

            internal List<Crew> crews;

            internal int index;

            internal int board;

            internal Game game;

            public CrewBoardsEnumerator(int List, Game self_)
            {
                board = List;
                game = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        break;
                    default:
                        game.CrewLoadingWheel.SetActive(true);
                        game.CrewInMenu.SetActive(false);
                        game.CrewBoardsMenu.SetActive(false);
                        game.CrewChatMenu.SetActive(false);
                        // BoardToShow is set before either the cached path or the request path
                        // runs.
                        game.BoardToShow = board;
                        // Board 0 uses the conquest cache and any other value uses the career
                        // cache. While its update counter is below 60, the cached message and rank
                        // are shown and the enumerator ends without a request; otherwise the
                        // counter resets to 0 and a request goes out.
                        if (board == 0)
                        {
                            if (game.LastConquestBoardUpdate >= 60)
                            {
                                game.LastConquestBoardUpdate = 0;
                            }
                            else
                            {
                                game.ShowBoards(game.LastConquestMessage, game.LastConquestRank);
                                return false;
                            }
                        }
                        else if (game.LastCareerBoardUpdate >= 60)
                        {
                            game.LastCareerBoardUpdate = 0;
                        }
                        else
                        {
                            game.ShowBoards(game.LastCareerMessage, game.LastCareerRank);
                            return false;
                        }
                        form = new UnityEngine.WWWForm();
                        form.AddField("DeviceID", Settings.DeviceID);
                        // The board number is sent as-is in the IsCareer field.
                        form.AddField("IsCareer", board);
                        request = new UnityEngine.WWW("https://game-server.example/System/" + App.SystemName + "/CrewBoards.php", form);
                        return Yield(2, request);
                }
                if (string.IsNullOrEmpty(request.error))
                {
                    // The reply is split on backticks and must have exactly five parts. Parts 0
                    // and 1 are crew lists, and part 2 is the rank, read with int.Parse, which
                    // throws if it is not an integer.
                    parts = Regex.Split(request.text, "`");
                    if (parts.Length == 5 && game.ParseUnfilled(parts[0]) && game.ParseUnfilled(parts[1]))
                    {
                        crews = new List<Crew>();
                        // The check above ran the parse on part 0 and then on part 1. Part 0 is
                        // therefore parsed again here before ParsedUnfilledCrew is read, and part
                        // 1 again before the second loop.
                        game.ParseUnfilled(parts[0]);
                        for (index = 0; index < game.ParsedUnfilledCrew.Count; index++)
                        {
                            crews.Add(game.ParsedUnfilledCrew[index]);
                        }
                        game.ParseUnfilled(parts[1]);
                        // The second list is added with its first two crews swapped: [A, B, C]
                        // becomes B, A, C, and a single [A] stays A.
                        for (index = 0; index < game.ParsedUnfilledCrew.Count; index++)
                        {
                            if (index == 0 && game.ParsedUnfilledCrew.Count > 1)
                            {
                                crews.Add(game.ParsedUnfilledCrew[1]);
                            }
                            else if (index == 1)
                            {
                                crews.Add(game.ParsedUnfilledCrew[0]);
                            }
                            else
                            {
                                crews.Add(game.ParsedUnfilledCrew[index]);
                            }
                        }
                        // The combined list holds part 0's crews followed by the reordered part 1
                        // crews.
                        game.ShowBoards(crews, int.Parse(parts[2]));
                    }
                    else
                    {
                        game.CrewFormatError("7");
                    }
                }
                else
                {
                    game.CrewConnectionError();
                }
                // State 1 makes later calls return false; the cached branches above end by
                // returning false without setting it.
                YieldDefault(1);
                return false;
            }
        }
    }
}
