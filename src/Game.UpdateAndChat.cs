public partial class Game : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Runs every frame. It first passes the shared touch list to the menu and drawing code and
    /// turns the scenery. After that it handles taps on artifacts and, only while the in-game menu
    /// is shown, the local player's gun state, the debug keys, the chat drawer gestures, the
    /// self-destruct button and the match timer.
    /// </summary>
    public virtual void Update()
    {
        Menu.CheckButtons();
        nDraw.TakeTouches(Menus.Touches);

        // The skybox pitches about the world X axis at half a degree per second, whatever menu is
        // open.
        InGameSkybox.transform.Rotate(new UnityEngine.Vector3((UnityEngine.Time.deltaTime * 0.5f), 0f, 0f), UnityEngine.Space.World);

        // do this all the time... even if we aren't in Introduction we get caught in their rotate and it's physically silly anyway
        WorldPlanet.transform.Rotate(new UnityEngine.Vector3(0f, 0f, (UnityEngine.Time.deltaTime * (-0.4f))));
        // Artifact taps use three touch phases. Began records the artifact hit. Moved clears it
        // once the finger strays too far. Ended acts only if the artifact name survived.
        if ((this.RotatingArtifacts == true))
        {
            int i = 0;
            var touches = Menus.Touches;
            for (int j = touches.Length; i < j; i++)
            {
                if ((touches[i].phase == UnityEngine.TouchPhase.Began))
                {
                    // Casts from this object's own camera through the mouse position, up to 300
                    // units. The mask 1 << 14 means only colliders on layer 14 can be hit.
                    UnityEngine.Ray R = ( (UnityEngine.Camera) this.gameObject.GetComponent(typeof(UnityEngine.Camera)) ).ScreenPointToRay(new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, 0f));
                    UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
                    if ((UnityEngine.Physics.Raycast(R, out hit, 300f, 1 << 14)))
                    {                        
                        // The start position is kept so the Moved branch can measure how far the
                        // finger drifted from where the tap began.
                        StartingPosition = touches[i].position;
                        StartingArtifact = hit.collider.gameObject.name;
                    }
                }
                else if ((touches[i].phase == UnityEngine.TouchPhase.Moved))
                {
                    // Check if we've dragged too much for a tap
                    if ((UnityEngine.Vector2.Distance(StartingPosition, touches[i].position) > (0.1f * Settings.DPI)))
                    {
                        // The drag limit is 0.1 * Settings.DPI pixels. For example, a DPI of 300
                        // allows 30 pixels before the tap is cancelled.
                        StartingArtifact = "";
                    }
                }
                else if ((touches[i].phase == UnityEngine.TouchPhase.Ended))
                {
                    // An empty name means there was no hit or the drag was too long, so nothing
                    // happens on release.
                    if ((StartingArtifact != ""))
                    {
                        string[] PopUp = System.Text.RegularExpressions.Regex.Split(StartingArtifact, ",");
                        // Clearing the name makes sure a later Ended phase cannot fire again for
                        // the same tap.
                        StartingArtifact = "";
                    }
                }
            }
        }

        if (IngameMenu.activeSelf)
        {
            // The Guns component on this object is advanced here, before this frame's lowering
            // offset is applied to the weapon further down.
            Guns gun = (Guns)this.GetComponent(typeof(Guns));
            gun.UpdateGun();

            // While stunned, the tool button is disabled and YourTrueRot is frozen. That keeps the
            // last unstunned view as the centre of the stun shake below.
            if (SpaceMonkeys[Menus.YourIndex].Stunned)
            {
                InGameToolButton.interactable = false;                
            }
            else
            {
                InGameToolButton.interactable = true;
                YourTrueRot = this.transform.eulerAngles;
            }
            
            if (SpaceMonkeys[Menus.YourIndex].Stunned)
            {
                Guns.AllowFireReload = false;
                
                // The gun eases toward -0.2 with factor deltaTime*7 each frame, so it drops
                // quickly toward the lowered position. The time and offset are saved every frame
                // so a later draw can animate back up from exactly here.
                GunsLowered = UnityEngine.Mathf.Lerp(this.GunsLowered, -0.2f, UnityEngine.Time.deltaTime * 7f);
                Guns.AllowFireReload = false;
                GunsLoweredTime = UnityEngine.Time.time;
                GunsLoweredPosition = this.GunsLowered;
                
                GunsMenu.SetActive(false);
                InGameReloadingWheel.gameObject.SetActive(false);
                InGameStunWheel.gameObject.SetActive(true);
                GunsMenu.SetActive(false);
                // Any self-destruct press in progress is cancelled while stunned.
                StopPushingButton();
                
                Gyro.FreezeGyro = true;
                // The view shakes up to 3 degrees on X and Y around YourTrueRot. The shake is
                // driven by the Twitch phases that LateUpdate advances. The gyro is frozen so it
                // cannot overwrite this rotation.
                this.transform.eulerAngles = YourTrueRot +  new UnityEngine.Vector3(UnityEngine.Mathf.Sin(Twitch.x + 11) * 3f, UnityEngine.Mathf.Sin(Twitch.y + 17) * 3f, 0f);
            }
            // Check if weapon is drawn
            else if (SpaceMonkeys[Menus.YourIndex].WeaponDrawn)
            {
                InGameStunWheel.gameObject.SetActive(false);
                
                // Lerp clamps t, so the gun rises from the saved lowered offset to 0 in 0.2
                // seconds. For example, from -0.2 it reaches -0.1 after 0.1 s and 0 at 0.2 s.
                // After that it stays at 0.
                GunsLowered = UnityEngine.Mathf.Lerp(GunsLoweredPosition, 0f, ((UnityEngine.Time.time - this.GunsLoweredTime) * 5f));
                // Firing and reloading are only enabled once the gun is fully raised and the
                // player is traveling.
                if (((GunsLowered >= 0) && traveling))
                {
                    Guns.AllowFireReload = true;
                }
                else
                {
                    Guns.AllowFireReload = false;
                }
                
                // With no ammo left, the reload wheel takes the place of the gun controls.
                if ((Guns.AmmoRemaining > 0))
                {
                    InGameReloadingWheel.gameObject.SetActive(false);
                    GunsMenu.SetActive(true);
                }
                else
                {
                    InGameReloadingWheel.gameObject.SetActive(true);
                    GunsMenu.SetActive(false);
                }
                Gyro.FreezeGyro = false;
            }
            else
            {
                InGameStunWheel.gameObject.SetActive(false);
                
                // Holstering lowers the gun with a gentler factor of 3 than stunning (factor 7).
                // It also re-records the time and offset that the drawn branch animates from.
                GunsLowered = UnityEngine.Mathf.Lerp(this.GunsLowered, -0.2f, UnityEngine.Time.deltaTime * 3f);
                Guns.AllowFireReload = false;
                GunsLoweredTime = UnityEngine.Time.time;
                GunsLoweredPosition = this.GunsLowered;
                
                GunsMenu.SetActive(false);
                InGameReloadingWheel.gameObject.SetActive(false);
                GunsMenu.SetActive(false);
                Gyro.FreezeGyro = false;
            }
            if ((Guns.Weapon != null))
            {
                // Translate works in the weapon's local space, so GunsLowered moves it along its
                // own up axis.
                Guns.Weapon.transform.Translate(0f, this.GunsLowered, 0f);
            }

            // In debug builds, keyboard keys send hand-built messages to SpaceGameCenter, the
            // disconnect handler and AddChat, so those paths can be tested without real input.
            if (UnityEngine.Debug.isDebugBuild)
            {
                if (UnityEngine.Input.GetKeyDown("a"))
                {
                    SpaceGameCenter((("7:" + "bbb") + ":true"));
                }
                if (UnityEngine.Input.GetKeyDown("s"))
                {
                    SpaceGameCenter((("7:" + "bbb") + ":false"));
                }
                if (UnityEngine.Input.GetKeyDown("d"))
                {
                    SpaceGameCenter(((("8:" + "bbb") + ":") + "aaa:64,0,9"));
                }
                if (UnityEngine.Input.GetKeyDown("f"))
                {
                    SpaceGameCenter(((("8:" + "aaa") + ":") + Menus.MyKey + ":64,0,9"));
                }
                if (UnityEngine.Input.GetKeyDown("h"))
                {
                    SpaceGameCenter(("2:" + Menus.MyKey + ":0"));
                }
                if (UnityEngine.Input.GetKeyDown("j"))
                {
                    Menu.GameCenterPlayerDisconnected("aaa1");
                }
                if (UnityEngine.Input.GetKeyDown("k"))
                {
                    AddChat("dfasfdas dasjlk ladsfk dfsalk dfsa");
                }
                if (UnityEngine.Input.GetKeyDown("l"))
                {
                    SpaceGameCenter((("8:" + "aaa") + "::64,0,9"));
                }
            }

            UnityEngine.UI.Text Label = null;
            
            // One chat cell is the width of the first chat button by 67 canvas units, both scaled
            // to screen pixels. For example, a 150-wide button at scale factor 2 gives 300 by 134
            // pixels.
            UnityEngine.Vector2 ChatButtonsSizeDelta = ((UnityEngine.RectTransform)ChatButtons[0].GetComponent(typeof(UnityEngine.RectTransform))).sizeDelta;
            UnityEngine.Vector2 ChatTouchRegion = new UnityEngine.Vector2(ChatButtonsSizeDelta.x * Menus.MainCanvas.scaleFactor, 67 * Menus.MainCanvas.scaleFactor);
            
            // While the chat log is being dragged, the self-destruct press is cancelled every
            // frame.
            if (ChatBeingScrolled == true)
            {
                StopPushingButton();
            }
            
            int k = 0;
            
            
            var Touches = Menus.Touches;
            for (int l = Touches.Length; k < l; k++)
            {
                UnityEngine.Vector2 pos = Touches[k].position;
                
                // check for press touch
                if ((Touches[k].phase == UnityEngine.TouchPhase.Began))
                {
                    // The bottom strip of the screen, one cell high, holds the row of four chat
                    // column buttons.
                    if ((pos.y < ChatTouchRegion.y))
                    {
                        if ((InGamePresetChat.activeSelf))
                        {
                            if ((pos.x < ChatTouchRegion.x * 4))
                            {
                                int bY = 0;
                                // The column is the touch x divided by the cell width, rounded
                                // down. For example, x = 650 with width 300 gives column 2.
                                int bX = (int)UnityEngine.Mathf.Floor(pos.x / ChatTouchRegion.x);
                                touchedX = bX;
                                touchingChat = true;
                                
                                // The coroutine is started by name so that StopCoroutine(string)
                                // can cancel an expansion already running.
                                StopCoroutine("ChatExpandExecute");
                                StartCoroutine("ChatExpandExecute", true);
                                TouchingButton(bX, bY);
                            }
                        }
                    }
                    else if (!SpaceMonkeys[Menus.YourIndex].WeaponDrawn && traveling)
                    {
                        UnityEngine.Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Touches[k].position);
                        UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
                        
                        if (UnityEngine.Physics.Raycast(ray, out hit))
                        {
                            if (hit.collider.name == "TheButtonCollider")
                            {
                                // A positive saved Bans count blocks the button and shows a popup
                                // instead. The noun is singular only when exactly one mission
                                // remains.
                                if (Saver.GetInt("Bans") > 0)
                                {
                                    string m = "missions";
                                    if ((Saver.GetInt("Bans") == 1))
                                    {
                                        m = "mission";
                                    }
                                    Menu.Popup("You maniac! You self destructed too many times! A.P.E. is revoking your destruction priviledge for " + Saver.GetInt("Bans").ToString() + " " + m + ".");
                                }
                                else
                                {
                                    // Any earlier PushingButton run is stopped before a new one
                                    // starts with this touch.
                                    StopCoroutine("PushingButton");
                                    StartCoroutine("PushingButton", Touches[k]); 
                                }
                            }
                       }
                    }
                }
                // check for slide onto
                else if ((Touches[k].phase == UnityEngine.TouchPhase.Moved) || (Touches[k].phase == UnityEngine.TouchPhase.Stationary))
                {
                    // Sliding off the button collider, or onto nothing at all, counts as a press
                    // that did not destruct and ends the push.
                    if (IsPushingButton)
                    {
                        UnityEngine.Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Touches[k].position);
                        UnityEngine.RaycastHit hit = new UnityEngine.RaycastHit();
                        
                        if (UnityEngine.Physics.Raycast(ray, out hit))
                        {
                            if (hit.collider.name != "TheButtonCollider")
                            {
                                PressesWithoutDestruct++;
                                StopPushingButton();
                            }
                        }
                        else
                        {
                            PressesWithoutDestruct++;
                            StopPushingButton();
                        }
                    }
                    
                    if (touchingChat)
                    {
                        // While the finger stays in the bottom strip, sliding sideways changes the
                        // chosen column, with row 0.
                        if ((pos.y < ChatTouchRegion.y))
                        {                            
                            int bY = 0;
                            int bX = (int)UnityEngine.Mathf.Floor(pos.x / ChatTouchRegion.x);
                            touchedX = bX;
                            TouchingButton(bX, bY);
                        }
                        else if ((pos.y < (5 * ChatTouchRegion.y)))
                        {
                            // Above the strip, up to five cells high, the row is y divided by the
                            // cell height, rounded down. The column stays fixed at the one first
                            // touched. For example, y = 400 with a 134-pixel cell gives row 2.
                            int bY = (int)UnityEngine.Mathf.Floor(pos.y / ChatTouchRegion.y);
                            int bX = touchedX;                            
                            TouchingButton(bX, bY);
                        }
                        else
                        {
                            // Moving above five rows abandons the chat gesture and collapses the
                            // buttons.
                            touchingChat = false;
                            ResetChatButtons();
                        }
                    }
                }
                else if ((Touches[k].phase == UnityEngine.TouchPhase.Ended) || (Touches[k].phase == UnityEngine.TouchPhase.Canceled))
                {
                    if (IsPushingButton)
                    {
                        // Lifting the finger while still pushing also counts as a press without
                        // destruct.
                        PressesWithoutDestruct++;
                    }
                    StopPushingButton();
                    
                    if (touchingChat)
                    {
                        // The chosen preset is found from the highlight colour that TouchingButton
                        // left on the buttons.
                        int BIndex = CurChatButton();
                        // Indexes 0 to 3 are the column buttons themselves, so releasing on the
                        // bottom row sends nothing.
                        if ((BIndex >= 4) && (BIndex < ChatButtons.Length))
                        {
                            Menu.Achievement("converse", 100);
                            Label = (UnityEngine.UI.Text) ChatButtons[BIndex].gameObject.transform.Find("Label").GetComponent(typeof(UnityEngine.UI.Text));
                            // The message is echoed into the local log, tagged in the player's
                            // chat colour, before SendPrebuilt sends it by index.
                            AddChat(("<color=#" + SpaceMonkeys[Menus.YourIndex].ChatColor + ">" + Loc.L("Me") + ":</color> " + Label.text));
                            SendPrebuilt(BIndex);
                        }
                        touchingChat = false;
                        StopCoroutine("ChatExpandExecute");
                        StartCoroutine("ChatExpandExecute", false);
                        ResetChatButtons();
                    }
                }
            }
        }

        if (IngameMenu.activeSelf)
        {
            // A negative timeCount is left unchanged. Only non-negative values advance, but
            // UpdateDistance is still called every frame.
            if ((timeCount >= 0))
            {
                timeCount += UnityEngine.Time.deltaTime;
            }
            UpdateDistance(timeCount);
        }
    }

    /// <summary>
    /// Runs after Update. It advances the shared Twitch phases and poses the other players' avatars
    /// for this frame.
    /// </summary>
    public virtual void LateUpdate()
    {
        // The two phases grow at 67 and 89 per second. At different rates, the X and Y sine shakes
        // do not move in step.
        Twitch.x = Twitch.x + UnityEngine.Time.deltaTime * 67;
        Twitch.y = Twitch.y + UnityEngine.Time.deltaTime * 89;
        if (IngameMenu.activeSelf)
        {
            // The loop runs to the online player count but indexes SpaceMonkeys and the Previous
            // rotation arrays. All of them need at least that many entries.
            for(int i=0; i<Menus.OnlinePlayers.Count; i++)
            {
                if (SpaceMonkeys[i].Head != null && i!=Menus.YourIndex)
                {
                    if (!SpaceMonkeys[i].Stunned)
                    {
                        // The head takes the look direction, is rolled -90 on Z, then turned by
                        // the body root's world yaw. It is then smoothed from last frame's
                        // rotation with factor deltaTime*5.
                        SpaceMonkeys[i].Head.transform.rotation = SpaceMonkeys[i].LookDirection;
                        SpaceMonkeys[i].Head.transform.Rotate(new UnityEngine.Vector3(0f, 0f, -90f));
                        SpaceMonkeys[i].Head.transform.Rotate(new UnityEngine.Vector3(0, SpaceMonkeys[i].Head.transform.root.eulerAngles.y, 0f), UnityEngine.Space.World);
                        SpaceMonkeys[i].Head.transform.rotation = UnityEngine.Quaternion.Lerp(PreviousHeadRotations[i], SpaceMonkeys[i].Head.transform.rotation, UnityEngine.Time.deltaTime * 5f);
                        PreviousHeadRotations[i] = SpaceMonkeys[i].Head.transform.rotation;
                    }
                    else
                    {
                        // A stunned head holds its last smoothed rotation plus a small jitter, so
                        // it does not track the look direction.
                        SpaceMonkeys[i].Head.transform.rotation = PreviousHeadRotations[i];
                        SpaceMonkeys[i].Head.transform.Rotate(new UnityEngine.Vector3(UnityEngine.Mathf.Sin(Twitch.x + 11) * 5f, UnityEngine.Mathf.Sin(Twitch.y + 6), 0f));

                    }
                    
                    // The torso moves halfway from its current rotation toward the head's. Its
                    // local Y and Z are then zeroed so only the X component remains. The spine
                    // copies the result.
                    SpaceMonkeys[i].Torso.transform.rotation = UnityEngine.Quaternion.Lerp(SpaceMonkeys[i].Head.transform.rotation, SpaceMonkeys[i].Torso.transform.rotation, 0.5f);
                    UnityEngine.Vector3 TorsoAngles = SpaceMonkeys[i].Torso.transform.localEulerAngles;
                    TorsoAngles.y = 0;
                    SpaceMonkeys[i].Torso.transform.localEulerAngles = TorsoAngles;
                    TorsoAngles = SpaceMonkeys[i].Torso.transform.localEulerAngles;
                    TorsoAngles.z = 0;
                    SpaceMonkeys[i].Torso.transform.localEulerAngles = TorsoAngles;
                    SpaceMonkeys[i].Spine.transform.rotation = SpaceMonkeys[i].Torso.transform.rotation;
                    
                    if (SpaceMonkeys[i].Stunned)
                    {
                        // The stunned arm pose is fixed. Each joint wobbles by up to 5 degrees on
                        // X from the Twitch phase, with its own offset.
                        SpaceMonkeys[i].RightShoulder.transform.localEulerAngles = new UnityEngine.Vector3((0 + UnityEngine.Mathf.Sin(Twitch.x + 11) * 5f), -90f, -60f);
                        SpaceMonkeys[i].RightArm.transform.localEulerAngles = new UnityEngine.Vector3((-60 + UnityEngine.Mathf.Sin(Twitch.x + 17) * 5f), 90f, -90f);
                        SpaceMonkeys[i].RightForearm.transform.localEulerAngles = new UnityEngine.Vector3((UnityEngine.Mathf.Sin(Twitch.x + 6) * 5f), 0f, 0f);

                        SpaceMonkeys[i].LeftShoulder.transform.localEulerAngles = new UnityEngine.Vector3((0 + UnityEngine.Mathf.Sin(Twitch.x + 14) * 5f), -90f, 60f);
                        SpaceMonkeys[i].LeftArm.transform.localEulerAngles = new UnityEngine.Vector3((60 + UnityEngine.Mathf.Sin(Twitch.x + 21) * 5f), 90f, 90f);
                        SpaceMonkeys[i].LeftForearm.transform.localEulerAngles = new UnityEngine.Vector3((0 + UnityEngine.Mathf.Sin(Twitch.x + 8) * 5f), 0f, 0f);
                    }
                    else if (SpaceMonkeys[i].WeaponDrawn)
                    {
                        // With a weapon drawn, the upper arm and forearm follow the head with
                        // fixed offsets. Each is smoothed from its previous rotation.
                        SpaceMonkeys[i].RightArm.transform.rotation = SpaceMonkeys[i].Head.transform.rotation;
                        SpaceMonkeys[i].RightArm.transform.Rotate(new UnityEngine.Vector3(0f, 165f, 0f));
                        SpaceMonkeys[i].RightArm.transform.Rotate(new UnityEngine.Vector3(180f, 0f, 0f));
                        SpaceMonkeys[i].RightArm.transform.rotation = UnityEngine.Quaternion.Lerp(PreviousArmRotations[i], SpaceMonkeys[i].RightArm.transform.rotation, UnityEngine.Time.deltaTime * 5f);
                                                
                        SpaceMonkeys[i].RightForearm.transform.rotation = SpaceMonkeys[i].Head.transform.rotation;
                        SpaceMonkeys[i].RightForearm.transform.Rotate(new UnityEngine.Vector3(0f, 80f, 0f));
                        SpaceMonkeys[i].RightForearm.transform.Rotate(new UnityEngine.Vector3(180f, 0f, 0f));
                        SpaceMonkeys[i].RightForearm.transform.rotation = UnityEngine.Quaternion.Lerp(PreviousForearmRotations[i], SpaceMonkeys[i].RightForearm.transform.rotation, UnityEngine.Time.deltaTime * 5f);
                    }
                    else
                    {
                        if (SpaceMonkeys[i].Gun != null)
                        {
                            // A holstered gun puts the arm in a fixed lowered pose. The forearm
                            // then eases toward the arm's rotation.
                            SpaceMonkeys[i].RightArm.transform.localRotation =  UnityEngine.Quaternion.identity;
                            SpaceMonkeys[i].RightArm.transform.Rotate(new UnityEngine.Vector3(-100f, -90f, 16f));
                        }
                        SpaceMonkeys[i].RightArm.transform.rotation = UnityEngine.Quaternion.Lerp(PreviousArmRotations[i], SpaceMonkeys[i].RightArm.transform.rotation, UnityEngine.Time.deltaTime * 5f);
                        SpaceMonkeys[i].RightForearm.transform.rotation = UnityEngine.Quaternion.Lerp(PreviousForearmRotations[i], SpaceMonkeys[i].RightArm.transform.rotation, UnityEngine.Time.deltaTime * 5f);
                    }
                    
                    // The smoothing history is not updated while stunned. On recovery, the arms
                    // ease from their pose before the stun.
                    if (!SpaceMonkeys[i].Stunned)
                    {
                        PreviousArmRotations[i] = SpaceMonkeys[i].RightArm.transform.rotation;
                        PreviousForearmRotations[i] = SpaceMonkeys[i].RightForearm.transform.rotation;
                    }
                }
            }
        }
    }
    
        
    // Scroller
    public virtual void ChatScrollBeginDrag()
    {
        // Update reads this flag to cancel button presses, and ChatBump reads it to abort
        // auto-scrolling while the player drags the log.
        ChatBeingScrolled = true;
    }
    public virtual void ChatScrollEndDrag()
    {
        ChatBeingScrolled = false;
    }

    /// <summary>
    /// Resizes the chat box to 450 when expanding, or to ChatNarrowSize when collapsing, over about
    /// one second of frames. It keeps the log scrolled to the bottom (position 0) the whole time.
    /// </summary>
    public virtual System.Collections.IEnumerator ChatExpandExecute(bool ChatExpanded)
    {
        float TargetSize;
        if ((ChatExpanded == true))
        {
            TargetSize = 450;
        }
        else
        {
            TargetSize = ChatNarrowSize;
        }
        ChatExpandedGlobal = true;
        // A running bump would fight over the scroll position, so it is stopped first.
        StopCoroutine("ChatBump");
        for (float v = 0; v<1; v+=UnityEngine.Time.deltaTime)
        {
            ChatScroll.verticalNormalizedPosition = UnityEngine.Mathf.Lerp(ChatScroll.verticalNormalizedPosition, 0f, UnityEngine.Time.deltaTime * 50f);
            // Each frame starts from the current height with t = v*1.5. The box therefore eases in
            // and reaches the target once v passes about 0.67 seconds.
            float TempSize = UnityEngine.Mathf.Lerp(InGameChatbox.sizeDelta.y, TargetSize, v * 1.5f);
            UnityEngine.Vector2 spd = InGameChatbox.sizeDelta;
            spd.y = TempSize;
            InGameChatbox.sizeDelta = spd;
            yield return null;
        }
        // After the loop, the scroll and height are snapped exactly. This matters because the
        // frame-based loop may stop just short.
        ChatScroll.verticalNormalizedPosition = 0f;
        
        UnityEngine.Vector2 spd2 = InGameChatbox.sizeDelta;
        spd2.y = TargetSize;
        InGameChatbox.sizeDelta = spd2;
        ChatExpandedGlobal = false;
    }
    
    public virtual bool ChatScrolledUp()
    {
        // Gives true when the text height minus its anchored y is more than 100 units. For
        // example, 800 - 750 = 50 gives false, and 800 - 300 = 500 gives true.
        return (((InGameChatboxText.sizeDelta.y - InGameChatboxText.anchoredPosition.y) <= 100) ? 0 : 1) != 0;
    }
    
    public virtual void AddChat(string newLine)
    {
        // A newline is added only between entries, so the log never starts with a blank line.
        if ((ChatText.text != ""))
        {
            ChatText.text = (ChatText.text + "\n");
        }
        ChatText.text = ChatText.text + newLine;
        if (traveling)
        {
            // The green flash plays only while traveling. Restarting it stops overlapping flashes
            // from fighting over the colour.
            StopCoroutine("ChatColor");
            StartCoroutine("ChatColor");
        }
        
        StopCoroutine("ChatBump");
        // Each new line restarts a slow bump toward the bottom of the log.
        StartCoroutine("ChatBump", false);
    }
    
    public virtual System.Collections.IEnumerator ChatColor()
    {
        UnityEngine.UI.Image ChatBoxImage = (UnityEngine.UI.Image)InGameChatbox.GetComponent(typeof(UnityEngine.UI.Image));
        // Each loop takes about 0.2 seconds at deltaTime*5. The box fades from white to green,
        // then from a slightly darker green back to white, then is set to exactly white.
        for (float v = 0; v<1; v+=UnityEngine.Time.deltaTime*5)
        {
            ChatBoxImage.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, new UnityEngine.Color(0.2f, 1f, 0.2f, 1f), v);
            yield return null;
        }
        for (float v = 0; v<1; v+=UnityEngine.Time.deltaTime*5)
        {
            ChatBoxImage.color = UnityEngine.Color.Lerp(new UnityEngine.Color(0.1f, 1f, 0.1f, 1f), UnityEngine.Color.white, v);
            yield return null;
        }
        ChatBoxImage.color = UnityEngine.Color.white;
    }
    
    public virtual System.Collections.IEnumerator ChatBump(bool Fast)
    {
        // The multiplier is 1 for a one-second bump and 3 for a bump of about a third of a second.
        float Multiplier = UnityEngine.Mathf.Abs(1f);
        if (Fast)
        {
            Multiplier = 3f;
        }
        float StartingPos = ChatScroll.verticalNormalizedPosition;
        for (float v = 0; v<1; v+=UnityEngine.Time.deltaTime*Multiplier)
        {
            // A drag by the player ends the bump right away, leaving the scroll wherever the user
            // put it.
            if (ChatBeingScrolled == true)
            {
                yield break;
            }
            // Each frame lerps from the current position toward 0 with a growing t, so the motion
            // speeds up toward the end.
            ChatScroll.verticalNormalizedPosition = UnityEngine.Mathf.Lerp(ChatScroll.verticalNormalizedPosition, 0f, v);
            yield return null;
        }
        ChatScroll.verticalNormalizedPosition = 0f;
    }
    
    public virtual void ClearChat()
    {
        ChatText.text = string.Empty;
        // chatLines may not be allocated. When it is, it must hold at least kNumLines entries.
        if (chatLines == null)
        {
            return;
        }
        for (int i = 0; i < kNumLines; i++)
        {
            chatLines[i] = string.Empty;
        }
    }
    
    /// <summary>
    /// Opens the drawer and highlights the cell at row bY, column bX. Highlighting works by setting
    /// each button's disabledColor: white for normal, grey for the touched column and green for the
    /// chosen preset. CurChatButton later reads the green back.
    /// </summary>
    public virtual void TouchingButton(int bX, int bY)
    {
        ChatDrawerClosed.SetActive(false);
        ChatDrawerOpen.SetActive(true);
        for (int i = 0; i<ChatButtons.Length; i++)
        {
            // The bool cast skips buttons that are missing or destroyed. Each existing button is
            // reset, and only the bottom row of four stays visible.
            if (((bool)ChatButtons[i]))
            {
                UnityEngine.UI.ColorBlock ColorChange = ((UnityEngine.UI.Selectable)this.ChatButtons[i]).colors;
                ColorChange.disabledColor = UnityEngine.Color.white;
                ((UnityEngine.UI.Selectable)this.ChatButtons[i]).colors = ColorChange;
                
                this.ChatButtons[i].gameObject.SetActive(i < 4);
            }
            
            if (i == touchedX)
            {
                UnityEngine.UI.ColorBlock ColorChange = ((UnityEngine.UI.Selectable)this.ChatButtons[i]).colors;
                ColorChange.disabledColor = new UnityEngine.Color(0.3f, 0.3f, 0.3f);
                ((UnityEngine.UI.Selectable)this.ChatButtons[i]).colors = ColorChange;                
            }
            
            // Buttons at index 4 and above belong to column i % 4, and all of them in the touched
            // column are shown. Index bY*4+bX is the chosen cell. For example, column 2 and row 3
            // give index 14.
            if (i >= 4 && ((i % 4) == bX))
            {
                this.ChatButtons[i].gameObject.SetActive(true);
                
                if (i == (int)bY * 4 + bX)
                {
                    UnityEngine.UI.ColorBlock ColorChange = ((UnityEngine.UI.Selectable)this.ChatButtons[i]).colors;
                    ColorChange.disabledColor = new UnityEngine.Color(0.34f, 1f, 0.4f, 1f);
                    ((UnityEngine.UI.Selectable)this.ChatButtons[i]).colors = ColorChange;
                }
            }
        }
    }
    
    /// <summary>
    /// Returns the first button whose disabledColor equals the green set by TouchingButton. It
    /// returns -1 when no button has that colour.
    /// </summary>
    public virtual int CurChatButton()
    {
        int ButtonIndex = 0;
        for (; ButtonIndex < ChatButtons.Length; ButtonIndex += 1)
        {
            if ((bool) (ChatButtons[ButtonIndex]))
            {
                if (((UnityEngine.UI.Selectable)this.ChatButtons[ButtonIndex]).colors.disabledColor ==  new UnityEngine.Color(0.34f, 1f, 0.4f, 1f))
                {
                    return ButtonIndex;
                }
            }
        }        
        return -1;
    }
    
    public virtual void ResetChatButtons()
    {
        ChatDrawerClosed.SetActive(true);
        ChatDrawerOpen.SetActive(false);
        // Setting touchedX to -1 means no column matches. This way no column stays darkened until
        // a new touch records one.
        touchedX = -1;
        for (int i = 0; i < ChatButtons.Length; i += 1)
        {
            if ((bool)ChatButtons[i])
            {                
                UnityEngine.UI.ColorBlock ColorChange = ((UnityEngine.UI.Selectable)this.ChatButtons[i]).colors;
                ColorChange.disabledColor = UnityEngine.Color.white;                
                ((UnityEngine.UI.Selectable)this.ChatButtons[i]).colors = ColorChange;
                
                this.ChatButtons[i].gameObject.SetActive(i < 4);
            }
        }
    }
    
    /// <summary>
    /// Registers default tuning values by name. Each default is passed to Menus.TuneAdd under its
    /// own key.
    /// </summary>
    public virtual void InitializeTune()
    {
        Menus.TuneAdd("TuneConquestWeek", 0f);
        Menus.TuneAdd("TuneIPAddr", "203.0.113.80");
        Menus.TuneAdd("TuneStartCountdown", 5f);
        Menus.TuneAdd("TuneMaxPlayers", 3f);
        Menus.TuneAdd("TuneStartLimit", 2f);
        Menus.TuneAdd("TuneLookFreqMin", 0.800000f);
        Menus.TuneAdd("TuneLookFreqMax", 1.50000f);
        Menus.TuneAdd("TuneGoldPerDist", 0.23f);
        Menus.TuneAdd("TuneFredTimer", 1.4f);
        
        Menus.TuneAdd("CharacterCostBase", 0f);
        Menus.TuneAdd("CharacterCostScalar", 3f);
        Menus.TuneAdd("CharacterCostExponent", 2f);
        
        Menus.TuneAdd("GunCostBase", -296f);
        Menus.TuneAdd("GunCostScalar", 5f);
        Menus.TuneAdd("GunCostExponent", 2.5f);
        
        Menus.TuneAdd("TuneWeeklyPrize1", 500f);
        Menus.TuneAdd("TuneWeeklyPrize2", 100f);
        Menus.TuneAdd("TuneWeeklyPrize3", 50f);
        Menus.TuneAdd("TuneWeeklyPrize4", 10f);
        Menus.TuneAdd("TuneArtifactBoost", 0.004f);
        Menus.TuneAdd("TuneArtifactShinyMultiplier", 2f);

        Menus.TuneAdd("TuneGunCooldownBase", 15f);
        Menus.TuneAdd("TuneGunCooldownScalar", 5f);
        Menus.TuneAdd("TuneGunStunBase", 2f);
        Menus.TuneAdd("TuneGunStunScalar", 2f);
        Menus.TuneAdd("TuneRecoveryMax", 0.5f);
        Menus.TuneAdd("TuneMaxDiamonds", 5f);
        Menus.TuneAdd("TuneStoreSaleInterval", 7200f);
        Menus.TuneAdd("TuneIAPAmount0", 200f);
        Menus.TuneAdd("TuneIAPAmount1", 600f);
        Menus.TuneAdd("TuneIAPAmount2", 2500f);
        Menus.TuneAdd("TuneIAPAmount3", 8000f);
        Menus.TuneAdd("TuneIAPAmount4", 20000f);
        
        Menus.TuneAdd("TuneXPScalar", 1f);        
        Menus.TuneAdd("TuneArtifactShinyChance", 0.0025f);
        Menus.TuneAdd("TuneLevelReward", 20f);
        Menus.TuneAdd("TuneMinimumRewards", 4f);
        Menus.TuneAdd("TuneExtraRewards", 4f);
        
        // A ban follows this many matches in a row with a self-destruct.
        Menus.TuneAdd("TuneConsecutivesForBan", 2f); //How many matches you have to destroy in a row to get banned
        Menus.TuneAdd("TuneBanPunishment", 2f); // How many matches you can't destroy for if banned
        
        Menus.TuneAdd("TuneSecondsForGameCenterTimeout", 999f);

        Menus.TuneAdd("MatchMinimumTime",60f);
        Menus.TuneAdd("MatchMaximumTime",120f);
    }
    
    public virtual void StartRecords()
    {
        // StartCoroutine runs LoadRecords up to its first yield before the records menu is made
        // visible.
        StartCoroutine(LoadRecords(0));
        RecordsMenu.SetActive(true);
    }
    
    public virtual string DateStringFromUnix(int unixTime)
    {
        // Counts the seconds from the Unix epoch in UTC, then shifts the time 7 hours earlier. The
        // result is a month/day string without leading zeros. For example, 86400 is 1970-01-02
        // 00:00 UTC, which becomes 1/1 17:00 and returns "1/1".
        System.DateTime RetVal = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(unixTime).AddHours(-7);
        return RetVal.ToString("M/d");
    }
    
    public virtual int EarnedMedal(float oldBest, float newBest)
    {
        int OldMedal = MedalFor(oldBest);
        int NewMedal = MedalFor(newBest);
        // A medal is reported only if the new best maps to a higher MedalFor value than the old
        // best. For example, going from 1 to 2 returns 2, while a tie or a drop returns 0.
        return (NewMedal <= OldMedal) ? 0 : NewMedal;
    }
}
