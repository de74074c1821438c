/*
 * Routes UI button presses for the game's menus and runs a few coroutines for the artifact reward,
 * a server stats check and in-game name highlighting. ButtonWasPressed tests the pressed name
 * against Menu.Begins prefixes, then exact names, and most branches swap menus, change Saver
 * values or start coroutines. Saver.Save is called right after most Saver.Set calls, so progress
 * is persisted before the UI moves on. ButtonHit handles a separate set of names, such as the
 * records tabs, the back-to-game buttons and the opponent buttons. Excavate, CheckDevLogin and
 * LastMonkeysAliveCheck run as coroutines, and LastMonkeysAliveCheck loops once per frame until
 * IsGameOver becomes true.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public partial class Game : MonoBehaviour
{
    public virtual void ButtonWasPressed(string Name)
    {
        // Branches are grouped by Menu.Begins tests whose arguments match the leading part of the
        // names inside them. A longer prefix must be tested before a shorter one that also
        // matches, as ArtifactsSolo is before Artifacts.
        if (Menu.Begins("Main"))
        {
            if (Name == "MainPlay")
            {
                // The flag is set and saved before the tutorial popup opens, so the tutorial shows
                // only on the first Play press. Every later press goes straight to Launch.
                if (!Saver.GetBoolean("MissionedBefore"))
                {
                    Saver.Set("MissionedBefore", true);
                    Saver.Save();
                    Menu.Popup(Loc.L("Tutorial16"), this.Tutorial17, this.PopupDelay);
                }
                else
                {
                    this.Launch();
                }
            }
            else if (Name == "MainCharacter")
            {
                this.MainMenu.SetActive(false);
                // The rotation is reset so the preview always starts from the same angle. The Gun
                // branch does the same.
                this.CharacterAndGunRotation = 0;
                this.ShowCharacter(Saver.GetInt("CurrentCharacter"));
            }
            else if (Name == "MainGun")
            {
                this.MainMenu.SetActive(false);
                this.CharacterAndGunRotation = 0;
                // The gun tutorial is started, but ShowGun still runs afterwards in both cases.
                if (!Saver.GetBoolean("SeenGunTutorial"))
                {
                    this.Tutorial23();
                }
                this.ShowGun(Saver.GetInt("CurrentGun"));
            }
            else if (Name == "MainStore")
            {
                this.ShowStore();
            }
            else if (Name == "MainCrew")
            {
                // newbies must do the tutorial first
                if (Settings.Language == "English" && !Saver.GetBoolean("SeenCrewTutorial"))
                {
                    Saver.Set("SeenCrewTutorial", true);
                    Saver.Save();
                    this.Tutorial25();
                }
                else
                {
                    this.CrewMenu.SetActive(true);
                    this.MainMenu.SetActive(false);
                    // CheckCrew runs as a coroutine, so the menu is visible before its result
                    // arrives.
                    this.StartCoroutine(this.CheckCrew());
                }
            }
            else if (Name == "MainSettings")
            {
                this.ShowSettings();
            }
            else if (Name == "MainRecords")
            {
                this.StartRecords();
            }
            else if (Name == "MainLogs")
            {
                this.StartCoroutine(this.LoadLogs());
            }
            else if (Name == "MainArtifacts")
            {
                if (Settings.Language == "English" && !Saver.GetBoolean("SeenArtifactsTutorial"))
                {
                    Saver.Set("SeenArtifactsTutorial", true);
                    Saver.Save();
                    this.Tutorial24();
                }
                else
                {
                    this.ShowArtifacts();
                    this.MainMenu.SetActive(false);
                    this.ArtifactsMenu.SetActive(true);
                }
                // The coroutine is started by its string name so that ArtifactsBack can stop it
                // with StopCoroutine using the same string. This line runs after both the tutorial
                // path and the direct path.
                this.StartCoroutine("RotateArtifacts", this.ArtifactUIObjects);
                // ArtifactsViewed only becomes true once the player has already picked up an
                // artifact. Viewing an empty collection leaves it false.
                if (!Saver.GetBoolean("ArtifactsViewed"))
                {
                    if (Saver.GetBoolean("PickedUpArtifact"))
                    {
                        Saver.Set("ArtifactsViewed", true);
                        Saver.Save();
                    }
                }
                if (!Saver.GetBoolean("SeenArtifactsTapText"))
                {
                    this.ArtifactsTapText.SetActive(true);
                }
            }
        }
        else if (Menu.Begins("Character"))
        {
            if (Name == "CharacterNext")
            {
                // ShowCharacter receives the raw neighbouring index, for example CharacterVisible
                // 0 gives -1. Any range handling happens inside ShowCharacter.
                this.ShowCharacter(this.CharacterVisible + 1);
            }
            else if (Name == "CharacterPrevious")
            {
                this.ShowCharacter(this.CharacterVisible - 1);
            }
            else if (Name == "CharacterBack")
            {
                this.CharacterMenu.SetActive(false);
                this.MainMenu.SetActive(true);
            }
            else if (Name == "CharacterBadge")
            {
                this.CharacterMenu.SetActive(false);
                if (!Saver.GetBoolean("SeenDrawTutorial"))
                {
                    this.Tutorial21();
                }
                else
                {
                    this.ShowDraw();
                }
            }
            else if (Name == "CharacterUnlock")
            {
                // CharacterVisible indexes CharacterUnlockCosts directly, so it must be a valid
                // index into that array when this button is pressed.
                if (this.EnoughGold(this.CharacterUnlockCosts[this.CharacterVisible]))
                {
                    // The unlock key is the prefix plus the index, for example
                    // "CharacterUnlocked3". The newly unlocked character is also made current
                    // before the save.
                    Saver.Set("CharacterUnlocked" + this.CharacterVisible.ToString(), true);
                    Saver.Set("CurrentCharacter", this.CharacterVisible);
                    Saver.Save();
                    Menu.Achievement("monkey", 100f);
                    // The same index is shown again so the menu redraws with the unlocked state.
                    this.ShowCharacter(this.CharacterVisible);
                }
                else
                {
                    // When EnoughGold returns false, only the model preview is hidden and nothing
                    // is saved.
                    this.CharacterModelHolder.gameObject.SetActive(false);
                }
            }
            else if (Name == "CharacterChoose")
            {
                Saver.Set("CurrentCharacter", this.CharacterVisible);
                Saver.Save();
                this.CharacterMenu.SetActive(false);
                this.MainMenu.SetActive(true);
            }
        }
        else if (Menu.Begins("Gun"))
        {
            if (Name == "GunNext")
            {
                this.ShowGun(this.GunVisible + 1);
            }
            else if (Name == "GunPrevious")
            {
                this.ShowGun(this.GunVisible - 1);
            }
            else if (Name == "GunBack")
            {
                this.GunMenu.SetActive(false);
                this.MainMenu.SetActive(true);
            }
            else if (Name == "GunUnlock")
            {
                // This mirrors the character unlock, with GunUnlockCosts indexed by GunVisible and
                // keys like "GunUnlocked2".
                if (this.EnoughGold(this.GunUnlockCosts[this.GunVisible]))
                {
                    Saver.Set("GunUnlocked" + this.GunVisible.ToString(), true);
                    Saver.Set("CurrentGun", this.GunVisible);
                    Saver.Save();
                    Menu.Achievement("taser", 100f);
                    this.ShowGun(this.GunVisible);
                }
                else
                {
                    this.GunModelHolder.gameObject.SetActive(false);
                }
            }
            else if (Name == "GunChoose")
            {
                Saver.Set("CurrentGun", this.GunVisible);
                Saver.Save();
                this.GunMenu.SetActive(false);
                this.MainMenu.SetActive(true);
            }
        }
        else if (Menu.Begins("Store"))
        {
            if (Name == "StoreRate")
            {
                Saver.Set("HasRated", true);
                Saver.Save();
                // HasRated is saved before Menu.Rate runs. ShowStore then redraws the store so it
                // reflects the new flag.
                Menu.Rate();
                // refresh the store
                this.ShowStore();
            }
            else if (Name == "StoreFacebook")
            {
                // Each follow button saves its flag, adds 20 currency and redraws the store before
                // the external link opens. The reward does not depend on what happens in the
                // browser.
                Saver.Set("FacebookFollow", true);
                Saver.Save();
                this.AddCurrency(20);
                this.ShowStore();
                // link to Facebook
                Application.OpenURL("http://facebook.com/examplestudio");
            }
            else if (Name == "StoreTwitter")
            {
                Saver.Set("TwitterFollow", true);
                Saver.Save();
                this.AddCurrency(20);
                this.ShowStore();
                // link to Twitter
                Application.OpenURL("http://twitter.com/examplestudio");
            }
            else if (Menu.Begins("StoreIAP"))
            {
                // The doubler has its own product id. Every other StoreIAP name builds "diamonds"
                // plus the result of Menu.Trim().
                if (Name == "StoreIAPDoubler")
                {
                    Menu.Purchase("doubler");
                }
                else
                {
                    Menu.Purchase("diamonds" + Menu.Trim());
                }
            }
            else if (Name == "StoreBack")
            {
                this.StoreMenu.SetActive(false);
                this.MainMenu.SetActive(true);
            }
            else if (Name == "StoreRestore")
            {
                Menu.Restore();
            }
        }
        else if (Menu.Begins("GameOver"))
        {
            // All game-over character models are hidden on every GameOver button, before the
            // specific button is handled.
            for (int i = 0; i < this.GameOverMonkeys.Length; i++)
            {
                this.GameOverMonkeys[i].Model.gameObject.SetActive(false);
            }
            if (Name == "GameOverContinue")
            {
                // If no video is offered, Continue goes straight to step 2. Otherwise the bottom
                // box and the Continue button are swapped for the video offer and its buttons.
                if (!this.GameOverOfferVideo)
                {
                    this.GameOverStep2();
                }
                else
                {
                    this.GameOverBoxBottom.SetActive(false);
                    this.GameOverContinue.SetActive(false);
                    this.GameOverVideo.SetActive(true);
                    this.GameOverVideoButtons.SetActive(true);
                }
            }
            else if (Name == "GameOverVideoWatch")
            {
                // The flag is set before the video coroutine starts, so it is already true while
                // the video runs.
                this.GameOverWatchedVideo = true;
                this.StartCoroutine(Menu.RunVideo());
            }
            else if (Name == "GameOverVideoCancel")
            {
                this.GameOverStep2();
            }
        }
        else if (Name == "GainedLevelContinue")
        {
            this.GainedLevelMenu.SetActive(false);
            this.GameOverStep3();
        }
        else if (Name == "CrateOpen")
        {
            this.StartCoroutine(this.CloseExcavateFinish());
        }
        else if (Menu.Begins("Settings"))
        {
            if (Name == "SettingsBack")
            {
                this.SettingsMenu.SetActive(false);
                this.MainMenu.SetActive(true);
            }
            else if (Name == "SettingsLeaderboards")
            {
                Menu.ShowLeaderboards();
            }
            else if (Name == "SettingsAchievements")
            {
                Menu.ShowAchievements();
            }
            else if (Name == "SettingsPlayerName")
            {
                Menu.TextInput(Menus.PlayerName, Loc.L("NameBadge"), 3, 12, Menu.KeyboardNameNoSpaces, this.SettingsSavePlayerName);
            }
            else if (Name == "SettingsPlanetName")
            {
                Menu.TextInput(Saver.Get("YourPlanetName"), Loc.L("NameBadge2"), 3, 12, Menu.KeyboardName, this.SettingsSavePlanetName);
            }
            else if (Name == "SettingsGyroscope")
            {
                // Each toggle passes or flips the current value. ShowSettings then redraws so the
                // labels match the new state.
                Gyro.ToggleGyro(!Gyro.UseGyro);
                this.ShowSettings();
            }
            else if (Name == "SettingsVibration")
            {
                Guns.ToggleVibration(!Guns.UseVibration);
                this.ShowSettings();
            }
            else if (Name == "SettingsMusic")
            {
                Menus.ToggleMusic();
                // ToggleMusic runs first, so MuteMusic already holds the new state when the music
                // is stopped or played here.
                if (Menus.MuteMusic)
                {
                    this.MenuMusic.Stop();
                }
                else
                {
                    this.MenuMusic.Play();
                }
                this.ShowSettings();
            }
            else if (Name == "SettingsSounds")
            {
                Menus.ToggleSounds();
                this.ShowSettings();
            }
            else if (Name == "SettingsHelp")
            {
                Application.OpenURL("http://studio.example/" + App.EvbebexURL + "/support/");
            }
            else if (Name == "SettingsMoreShootingShowdown2")
            {
                // Each "More" button passes an indexed key, More0 to More7, to Menu.MoreLink.
                Menu.MoreLink("More0");
            }
            else if (Name == "SettingsMoreGuncrafter")
            {
                Menu.MoreLink("More1");
            }
            else if (Name == "SettingsMoreMonsterCrafter")
            {
                Menu.MoreLink("More2");
            }
            else if (Name == "SettingsMoreSoccerClicker")
            {
                Menu.MoreLink("More3");
            }
            else if (Name == "SettingsMoreCivCrafter")
            {
                Menu.MoreLink("More4");
            }
            else if (Name == "SettingsMoreCivMiner")
            {
                Menu.MoreLink("More5");
            }
            else if (Name == "SettingsMoreSoccerShowdown2015")
            {
                Menu.MoreLink("More6");
            }
            else if (Name == "SettingsMoreBasketballShowdown2015")
            {
                Menu.MoreLink("More7");
            }
        }
        else if (Menu.Begins("InGame"))
        {
            if (Name == "InGameTool")
            {
                // The tool flips between gun and finger. The new state goes to this player's entry
                // and is sent as "7:" plus MyKey and the bool text, for example "7:abc:True".
                this.UsingGun = !this.UsingGun;
                this.SpaceMonkeys[Menus.YourIndex].WeaponDrawn = this.UsingGun;
                this.SendSMessage("7:" + Menus.MyKey + ":" + this.UsingGun.ToString(), true);
                // With the gun active, the gun icon is fully opaque, the finger icon is half
                // transparent and the arrow is mirrored with x = -1. StopPushingButton then ends
                // any press in progress. The else branch reverses all three visual changes.
                if (this.UsingGun)
                {
                    Color gunColor = this.InGameToolGunIcon.color;
                    gunColor.a = 1.0f;
                    this.InGameToolGunIcon.color = gunColor;
                    Color fingerColor = this.InGameToolFingerIcon.color;
                    fingerColor.a = 0.5f;
                    this.InGameToolFingerIcon.color = fingerColor;
                    Vector3 arrowScale = this.InGameToolArrowIcon.localScale;
                    arrowScale.x = -1;
                    this.InGameToolArrowIcon.localScale = arrowScale;
                    this.StopPushingButton();
                }
                else
                {
                    Color gunColor = this.InGameToolGunIcon.color;
                    gunColor.a = 0.5f;
                    this.InGameToolGunIcon.color = gunColor;
                    Color fingerColor = this.InGameToolFingerIcon.color;
                    fingerColor.a = 1.0f;
                    this.InGameToolFingerIcon.color = fingerColor;
                    Vector3 arrowScale = this.InGameToolArrowIcon.localScale;
                    arrowScale.x = 1;
                    this.InGameToolArrowIcon.localScale = arrowScale;
                }
            }
            else if (Name == "InGameCustomChatButton")
            {
                this.InGamePresetChat.SetActive(false);
                this.InGameCustomChat.SetActive(true);
                // The input is cleared and focused so the player can type at once.
                this.InGameCustomChatBox.text = string.Empty;
                this.InGameCustomChatBox.Select();
            }
            else if (Name == "InGameCustomChatSend")
            {
                this.InGamePresetChat.SetActive(true);
                this.InGameCustomChat.SetActive(false);
                // The local chat line uses the raw text inside this player's ChatColor tag. Only
                // the copy sent through SendCustom is escaped with NEscapeURL.
                this.AddChat("<color=#" + this.SpaceMonkeys[Menus.YourIndex].ChatColor + ">" + Loc.L("Me") + ":</color> " + this.InGameCustomChatBox.text);
                this.SendCustom(Menus.NEscapeURL(this.InGameCustomChatBox.text));
            }
            else if (Name == "InGameCustomChatCancel")
            {
                this.InGamePresetChat.SetActive(true);
                this.InGameCustomChat.SetActive(false);
            }
        }
        else if (Name == "SpaceMadness")
        {
            // SpaceMadness is handled here only to stop the chain. It has no effect in this
            // method.
            return;
        }
        else if (Menu.Begins("ChoosePlanet"))
        {
            if (Name == "ChoosePlanetGenerate")
            {
                this.ChoosePlanetGenerate(true);
            }
            else if (Name == "ChoosePlanetSubmit")
            {
                // The chosen planet is stored as the string from PlanetToString. The popup then
                // chains to Tutorial15 after PopupDelay.
                Saver.Set("YourPlanet", this.PlanetToString(this.ChoosePlanetPlanet));
                Saver.Save();
                this.ChoosePlanetMenu.SetActive(false);
                Menu.Popup(Loc.L("Tutorial14"), this.Tutorial15, this.PopupDelay);
            }
        }
        else if (Menu.Begins("Crew"))
        {
            // CrewBack sits in its own if, so the chain below is still checked after it runs.
            if (Name == "CrewBack")
            {
                this.CrewMenu.SetActive(false);
                this.MainMenu.SetActive(true);
            }
            // out-of-crew buttons.
            if (Menu.Begins("CrewOut"))
            {
                if (Menu.Begins("CrewOutTab"))
                {
                    // The tab category is whatever Menu.Trim() returns for the pressed tab button.
                    // The CrewInTab branch does the same for ChangeInCrewCategory.
                    this.ChangeNotInCrewCategory(Menu.Trim());
                }
            }
            else if (Menu.Begins("CrewJoin"))
            {
                if (Name == "CrewJoinSearchCancel")
                {
                    this.SearchCrewCancel();
                }
                else if (Name == "CrewJoinSearchButton")
                {
                    this.StartCoroutine(this.SearchCrew());
                }
            }
            else if (Menu.Begins("CrewCreate"))
            {
                if (Name == "CrewCreateIcon")
                {
                    this.CrewChooseIconMenu.SetActive(true);
                }
                else if (Name == "CrewCreateButton")
                {
                    this.StartCoroutine(this.CrewCreate());
                }
            }
            else if (Menu.Begins("CrewIn"))
            {
                if (Menu.Begins("CrewInTab"))
                {
                    this.ChangeInCrewCategory(Menu.Trim());
                }
            }
            else if (Menu.Begins("CrewMine"))
            {
                if (Name == "CrewMineLeave")
                {
                    this.CrewLeaveButtonEvent();
                }
                else if (Name == "CrewMineKick")
                {
                    this.CrewKickMenu.SetActive(true);
                }
                else if (Name == "CrewMineMotto")
                {
                    this.CrewMottoMenu.SetActive(true);
                    // The motto form is filled in from YourCrew so the current privacy setting and
                    // motto are shown for editing.
                    this.CrewMottoPrivacy.isOn = this.YourCrew.IsPrivate;
                    this.CrewMottoSubmitBox.text = this.YourCrew.Motto;
                }
                else if (Name == "CrewMineInviteEmail")
                {
                    string EmailSubject = "Join my team in " + App.Name;
                    // The invite messages embed the saved CrewInviteCode. The email version
                    // appends the text from GenerateAllLinks to the body.
                    string EmailBody = "Join my team in " + App.Name + " with invite code " + Saver.Get("CrewInviteCode") + ". It's free!\n";
                    EmailBody = EmailBody + Menus.GenerateAllLinks();
                    Menus.SendEmail(EmailSubject, EmailBody);
                }
                else if (Name == "CrewMineInviteText")
                {
                    Menus.SendText("Join my team in " + App.Name + " with invite code " + Saver.Get("CrewInviteCode") + ". It's free! http://studio.example/" + App.EvbebexURL + "/");
                }
                else if (Name == "CrewMineInviteTweet")
                {
                    Menu.ShareTwitter("Join my team in " + App.Name + " with invite code " + Saver.Get("CrewInviteCode") + ". It's free! http://studio.example/" + App.EvbebexURL + "/");
                }
                else if (Name == "CrewMineInviteShare")
                {
                    Menu.ShareFacebook("http://studio.example/" + App.EvbebexURL + "/");
                }
            }
            else if (Name == "CrewChatSend")
            {
                // Only an empty string or a single space is rejected. Any other text, including
                // longer whitespace, is sent by CrewSendMessage.
                if (this.CrewChatInput.text == string.Empty || this.CrewChatInput.text == " ")
                {
                    return;
                }
                this.StartCoroutine(this.CrewSendMessage());
            }
            else if (Name == "CrewMottoSubmit")
            {
                this.StartCoroutine(this.CrewMottoSubmitExecute());
            }
        }
        else if (Menu.Begins("ArtifactsSolo"))
        {
            if (Name == "ArtifactsSoloBack")
            {
                this.HideArtifactSolo();
            }
            else if (Name == "ArtifactsSoloContinue")
            {
                // Both buttons close the solo artifact view. Continue also moves the game-over
                // sequence on to step 4.
                this.HideArtifactSolo();
                this.GameOverStep4();
            }
        }
        else if (Menu.Begins("Artifacts"))
        {
            if (Name == "ArtifactsBack")
            {
                this.MainMenu.SetActive(true);
                this.ArtifactsMenu.SetActive(false);
                // This stops the rotation started in the MainArtifacts branch and clears
                // RotatingArtifacts.
                this.StopCoroutine("RotateArtifacts");
                this.RotatingArtifacts = false;
            }
        }
    }

    public virtual void ButtonHit(string name)
    {
        // The debug reset returns at once, so no other name is checked.
        if (name == "DebugResetGold")
        {
            this.StartCoroutine(this.DebugResetGold());
            return;
        }
        // The records tabs map to LoadRecords arguments: Today is 0, Week is 1, All-time is 2 and
        // Gold is 3.
        if (name == "RecordsAlltime")
        {
            this.StartCoroutine(this.LoadRecords(2));
        }
        else if (name == "RecordsToday")
        {
            this.StartCoroutine(this.LoadRecords(0));
        }
        else if (name == "RecordsWeek")
        {
            this.StartCoroutine(this.LoadRecords(1));
        }
        else if (name == "RecordsGold")
        {
            this.StartCoroutine(this.LoadRecords(3));
        }
        else if (name == "MainBack")
        {
            // MainBack and GameOverBack both load game index 0 through Menu.LoadGame.
            this.StartCoroutine(Menu.LoadGame(0));
        }
        else if (name == "GameOverBack")
        {
            this.StartCoroutine(Menu.LoadGame(0));
        }
        else if (name.Length >= 10 && name.Substring(0, 9) == "OppButton")
        {
            // Nothing is sent unless timeCount is above zero.
            if (!(this.timeCount > 0))
            {
                return;
            }
            // The cast truncates, so a timeCount of 12.7 sends 12, giving a message like
            // "6:key:12".
            int t = (int)this.timeCount;
            if (name == "OppButton1")
            {
                this.SpaceGameCenter("6:" + Menus.OnlinePlayers[1].Key + ":" + t);
            }
            else
            {
                this.SpaceGameCenter("6:" + Menus.OnlinePlayers[2].Key + ":" + t);
            }
        }
    }

    public virtual IEnumerator Excavate()
    {
        Menus.PlaySound(this.CrateOpenSource);

        // The first light fade is waited on before the reward sounds play and the crate menu
        // closes. The second fade is started without waiting, so it runs alongside the rest of
        // this coroutine.
        yield return this.StartCoroutine(Menu.FadeLight(0.5f, 1f));

        Menus.PlaySound(this.CrateHarpSource);
        Menus.PlaySound(this.GongSource);
        this.StartCoroutine(Menu.FadeLight(0f, 3f));

        this.CrateMenu.SetActive(false);

        bool isShiny = false;
        // Random.Range with ints excludes the upper bound, so pickup is a valid index from 0 to
        // Count - 1.
        int pickup = Random.Range(0, this.ArtifactPrefabs.Count);

        // The item is shiny when Random.value falls below 1.2 times the tuned chance. For example,
        // a tune value of 0.05 gives a threshold of 0.06, about a 6% chance.
        if (!(Random.value >= Menus.Tune("TuneArtifactShinyChance") * 1.2f))
        {
            isShiny = true;
        }

        // The same pickup index is passed to AddArtifacts and ShowArtifactSolo, so the shown
        // artifact is the one that was added.
        this.AddArtifacts(pickup, isShiny, true);

        this.ShowArtifactSolo(pickup);
    }

    public virtual IEnumerator CheckDevLogin()
    {
        string deviceID = Settings.DeviceID;
        WWWForm form = new WWWForm();
        form.AddField("DeviceID", deviceID);
        // The device ID is posted as a form field, and the coroutine waits for the request to
        // finish before reading the response.
        WWW w = new WWW("https://studio.example/System/" + App.SystemName + "/checkStats.php", form);
        yield return w;
        if (string.IsNullOrEmpty(w.error))
        {
            // A successful reply is colon-separated, with "1" first, then gold, experience and
            // level. For example "1:500:1200:7" stores 500 gold and 1200 experience.
            string[] s = Regex.Split(w.text, ":");
            if (s[0] == "1" && s.Length >= 4)
            {
                int NewGold = int.Parse(s[1]);
                int NewXP = int.Parse(s[2]);
                int NewLevel = int.Parse(s[3]);
                Saver.Set("GoldScore", NewGold);
                Saver.Set("SMExperience", NewXP);
                // firstLoadDone is only set when the request had no error and the reply passed the
                // checks above.
                this.firstLoadDone = true;
            }
        }
    }

    public virtual IEnumerator LastMonkeysAliveCheck()
    {
        // Starting the counter at 999 makes the first frame raycast immediately. After that, the
        // ray is cast once the counter reaches 0.25 seconds.
        float counter = 999;
        int rayPickedMonkeyIndex = 0;

        // stop checking if the game's over
        while (!this.IsGameOver)
        {
            if (!(counter < 0.25f))
            {
                // The ray goes through the centre of the main camera's view.
                Ray ray = Camera.main.ScreenPointToRay(new Vector2(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2));
                RaycastHit hit;
                // The index is reset to -1 before each cast, so a miss or a hit outside layers 20
                // to 22 leaves no name highlighted.
                rayPickedMonkeyIndex = -1;
                if (Physics.Raycast(ray, out hit))
                {
                    // Layers 20, 21 and 22 map to indices 0, 1 and 2.
                    int monkeyFireIndex = hit.collider.gameObject.layer - 20;
                    if (monkeyFireIndex >= 0 && monkeyFireIndex <= 2)
                    {
                        rayPickedMonkeyIndex = monkeyFireIndex;
                    }
                }
                counter = 0;
            }

            counter += Time.deltaTime;
            for (int i = 0; i < this.MonkeyNames.Length; i++)
            {
                if (i == rayPickedMonkeyIndex)
                {
                    // The picked name's alpha eases toward 1 and every other name's alpha eases
                    // toward 0. Each frame closes a deltaTime * 3 share of the gap, about 5% at 60
                    // fps.
                    float y1 = Mathf.Lerp(this.MonkeyNames[i].color.a, 1.0f, Time.deltaTime * 3.0f);
                    Color c1 = this.MonkeyNames[i].color;
                    c1.a = y1;
                    this.MonkeyNames[i].color = c1;
                }
                else
                {
                    float y2 = Mathf.Lerp(this.MonkeyNames[i].color.a, 0f, Time.deltaTime * 3.0f);
                    Color c2 = this.MonkeyNames[i].color;
                    c2.a = y2;
                    this.MonkeyNames[i].color = c2;
                }
            }
            // The loop yields once per frame and ends when IsGameOver becomes true.
            yield return null;
        }
    }
}
