/*
 * Sets up the game controller at startup and runs the artifact collection. Start caches sibling
 * components and builds pooled reward indicators and space-monkey slots. It gathers the scene
 * objects named Artifact0, Artifact1 and so on as prefabs, fills the name and stat tables, then
 * clones each prefab into a UI panel whose button, stars and display name go into parallel lists
 * indexed by artifact number. Ownership of artifact i is the saved integer "Artifact"+i (1
 * regular, 2 shiny), merged with crew data parsed once into ClanArtifactCache, where shiny is
 * written as index+100. ShowArtifactSolo moves one panel's clone onto a backdrop and
 * HideArtifactSolo restores it from fields Show saved, so the two must alternate; Start must run
 * first because it creates every list the other methods index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

public partial class Game : MonoBehaviour
{
    public virtual void Start()
    {
        // The three GetComponent lookups assume Menus, NDraw and Guns sit on this same GameObject;
        // a missing one leaves its field null and the first call through it, such as
        // Gun.Initialize below, throws.
        Menu = (Menus) GetComponent(typeof(Menus));
        nDraw = (NDraw) GetComponent(typeof(NDraw));
        Gun = (Guns) GetComponent(typeof(Guns));
        RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        // MonkeyLights must hold at least one entry or this indexing throws; only the first
        // light's colour is captured.
        MonkeyLightsDefaultColor = MonkeyLights[0].color;
        Gun.Initialize();
        Guns.CameraGuns.gameObject.AddComponent(typeof(FlareLayer));
        InGamePlusOriginalPosition = InGamePlus.localPosition.y;
        nDraw.Initialize(12);
        // The template is hidden before cloning so that only the ten clones can appear. Each clone
        // shares the template's parent, and SetSiblingIndex(i) puts clone i at sibling position i,
        // so clone 0 comes first.
        InGameRewardIndicators = new GameObject[10];
        InGameRewardIndicator.SetActive(false);
        var indicatorIndex = 0;
        for (; indicatorIndex < Extensions.get_length(InGameRewardIndicators); indicatorIndex++)
        {
            InGameRewardIndicators[indicatorIndex] = Instantiate(InGameRewardIndicator, InGameRewardIndicator.transform.parent, true);
            InGameRewardIndicators[indicatorIndex].transform.SetSiblingIndex(indicatorIndex);
        }
        // The three Previous…Rotations arrays take their length from SpaceMonkeys, so index k in
        // each belongs to the same monkey.
        SpaceMonkeys = new SpaceMonkey[3];
        var monkeyIndex = 0;
        for (; monkeyIndex < Extensions.get_length(SpaceMonkeys); monkeyIndex++)
            SpaceMonkeys[monkeyIndex] = new SpaceMonkey();
        PreviousHeadRotations = new Quaternion[Extensions.get_length(SpaceMonkeys)];
        PreviousArmRotations = new Quaternion[Extensions.get_length(SpaceMonkeys)];
        PreviousForearmRotations = new Quaternion[Extensions.get_length(SpaceMonkeys)];
        ArtifactPrefabs = new List<GameObject>();
        var prefabIndex = 0;
        GameObject new_artifact;
        // The scan stops at the first missing number or at 999, so numbering must be contiguous:
        // if Artifact3 is absent, Artifact4 and later are never collected. Each found object is
        // hidden and renamed to its bare index, so a later Find for "Artifact"+i no longer matches
        // it.
        for (; prefabIndex < 999; prefabIndex++)
        {
            new_artifact = GameObject.Find(RuntimeServices.op_Addition("Artifact", prefabIndex.ToString()));
            if (new_artifact == null)
            {
                break;
            }
            new_artifact.SetActive(false);
            new_artifact.name = prefabIndex.ToString();
            ArtifactPrefabs.Add(new_artifact);
        }
        // An empty prefab list is only logged, not stopped; every artifact list built below then
        // stays empty.
        if (ArtifactPrefabs.Count == 0)
            Debug.LogWarning("Empty artifact prefabs!!!");
        UpdateUnlockCosts();
        // CharacterNames and CharacterStats take Monkeys' length but are filled for indices 0 to
        // 21, so Monkeys needs at least 22 entries; any further entries keep null names and zero
        // stats. The stats are fractions in 0 to 1 that rise with the index.
        CharacterNames = new string[Extensions.get_length(Monkeys)];
        CharacterNames[0] = "Naked Light";
        CharacterNames[1] = "Naked Medium";
        CharacterNames[2] = "Naked Dark";
        CharacterNames[3] = "Casual Buttons";
        CharacterNames[4] = "Casual Tee";
        CharacterNames[5] = "Casual Plaid";
        CharacterNames[6] = "Construction";
        CharacterNames[7] = "Office Worker";
        CharacterNames[8] = "Office Boss";
        CharacterNames[9] = "Police";
        CharacterNames[10] = "Scientist";
        CharacterNames[11] = "Suit";
        CharacterNames[12] = "Doctor";
        CharacterNames[13] = "Navy";
        CharacterNames[14] = "Surgeon";
        CharacterNames[15] = "Hazmat";
        CharacterNames[16] = "Pilot";
        CharacterNames[17] = "Secret Agent";
        CharacterNames[18] = "Thief";
        CharacterNames[19] = "Astronaut";
        CharacterNames[20] = "Clown";
        CharacterNames[21] = "Diver";
        CharacterStats = new float[Extensions.get_length(Monkeys)];
        CharacterStats[0] = 0;
        CharacterStats[1] = 0;
        CharacterStats[2] = 0;
        CharacterStats[3] = 0.13f;
        CharacterStats[4] = 0.14f;
        CharacterStats[5] = 0.15f;
        CharacterStats[6] = 0.24f;
        CharacterStats[7] = 0.35f;
        CharacterStats[8] = 0.39f;
        CharacterStats[9] = 0.42f;
        CharacterStats[10] = 0.46f;
        CharacterStats[11] = 0.49f;
        CharacterStats[12] = 0.52f;
        CharacterStats[13] = 0.57f;
        CharacterStats[14] = 0.65f;
        CharacterStats[15] = 0.68f;
        CharacterStats[16] = 0.72f;
        CharacterStats[17] = 0.75f;
        CharacterStats[18] = 0.77f;
        CharacterStats[19] = 0.8f;
        CharacterStats[20] = 0.84f;
        CharacterStats[21] = 0.97f;
        // GunNames needs MonkeyGunObjects to have at least six entries. GunStats0 and GunStats1
        // take GunNames' length, so all three arrays line up by gun index.
        GunNames = new string[Extensions.get_length(MonkeyGunObjects)];
        GunNames[0] = "Unequipped";
        GunNames[1] = "PP8";
        GunNames[2] = "DD33";
        GunNames[3] = "KF8";
        GunNames[4] = "ZGM";
        GunNames[5] = "RKP80";
        // For any language other than English, slot 0's label becomes the empty string.
        if (Settings.Language != "English")
            GunNames[0] = string.Empty;
        GunStats0 = new float[Extensions.get_length(GunNames)];
        GunStats0[0] = 0;
        GunStats0[1] = 0;
        GunStats0[2] = 0.37f;
        GunStats0[3] = 0.59f;
        GunStats0[4] = 0.75f;
        GunStats0[5] = 1f;
        GunStats1 = new float[Extensions.get_length(GunNames)];
        GunStats1[0] = 0;
        GunStats1[1] = 0;
        GunStats1[2] = 0.35f;
        GunStats1[3] = 0.62f;
        GunStats1[4] = 0.71f;
        GunStats1[5] = 0.97f;
        // Panels, UI objects, buttons and names gain exactly one entry per artifact, so index i in
        // each refers to artifact i. ArtifactStars instead gains one entry per child Image of each
        // panel, so its length depends on the panel template.
        ArtifactUIObjects = new List<GameObject>();
        ArtifactPanels = new List<RectTransform>();
        ArtifactStars = new List<Image>();
        ArtifactButtons = new List<Button>();
        ArtifactNames = new List<string>();
        var artifactIndex = 0;
        Transform child;
        IEnumerator panelChildren;
        RectTransform artifactRect;
        Transform artifactChild;
        Transform partChild;
        IEnumerator partChildren;
        IEnumerator artifactChildren;
        Vector3 panelPosition;
        Vector3 artifactPosition;
        for (; artifactIndex < ArtifactPrefabs.Count; artifactIndex++)
        {
            // Each pass clones the panel template and the i-th prefab. The panel goes under
            // ArtifactPanel at scale 1, local z 0 and no rotation, and is named by its index.
            ArtifactPanels.Add((RectTransform) Instantiate<GameObject>(Artifact3DPanel).GetComponent(typeof(RectTransform)));
            ArtifactUIObjects.Add(Instantiate<GameObject>(ArtifactPrefabs[artifactIndex]));
            ArtifactPanels[artifactIndex].gameObject.SetActive(true);
            ArtifactPanels[artifactIndex].transform.SetParent(ArtifactPanel);
            ArtifactPanels[artifactIndex].transform.localScale = Vector3.one;
            panelPosition = ArtifactPanels[artifactIndex].transform.localPosition;
            panelPosition.z = 0;
            ArtifactPanels[artifactIndex].transform.localPosition = panelPosition;
            ArtifactPanels[artifactIndex].transform.localEulerAngles = Vector3.zero;
            ArtifactPanels[artifactIndex].name = artifactIndex.ToString();
            ArtifactButtons.Add((Button) ArtifactPanels[artifactIndex].GetComponent(typeof(Button)));
            // The listener is given artifactIndex, so tapping panel i calls ShowArtifactSolo(i)
            // with zero delay.
            Menus.AddButtonListener(ArtifactButtons[artifactIndex], ShowArtifactSolo, artifactIndex);
            // Only direct children of the panel are checked; each one carrying an Image is added
            // to ArtifactStars.
            panelChildren = UnityRuntimeServices.GetEnumerator(ArtifactPanels[artifactIndex].transform);
            while (panelChildren.MoveNext())
            {
                object panelCurrent = panelChildren.Current;
                if (!(panelCurrent is Transform))
                    panelCurrent = RuntimeServices.Coerce(panelCurrent, typeof(Transform));
                child = (Transform) panelCurrent;
                if ((Image) child.GetComponent(typeof(Image)) != null)
                {
                    ArtifactStars.Add((Image) child.GetComponent(typeof(Image)));
                    UnityRuntimeServices.Update(panelChildren, child);
                }
            }
            // The prefab clone sits inside its panel at scale 200 and local z 100. It gets a
            // RectTransform anchored at the panel centre with zero offset.
            ArtifactUIObjects[artifactIndex].transform.SetParent(ArtifactPanels[artifactIndex]);
            ArtifactUIObjects[artifactIndex].transform.localScale = Vector3.one * 200;
            artifactPosition = ArtifactUIObjects[artifactIndex].transform.localPosition;
            artifactPosition.z = 100;
            ArtifactUIObjects[artifactIndex].transform.localPosition = artifactPosition;
            ArtifactUIObjects[artifactIndex].transform.localEulerAngles = Vector3.zero;
            ArtifactUIObjects[artifactIndex].AddComponent(typeof(RectTransform));
            artifactRect = (RectTransform) ArtifactUIObjects[artifactIndex].GetComponent(typeof(RectTransform));
            artifactRect.anchoredPosition = Vector2.zero;
            artifactRect.anchorMin = Vector2.one * 0.5f;
            artifactRect.anchorMax = Vector2.one * 0.5f;
            ArtifactUIObjects[artifactIndex].SetActive(true);
            // Children of the clone on layer 28 are kept: the child's name becomes the display
            // name and it moves to layer 14. Every other child is deactivated. ArtifactNames
            // therefore grows by the number of layer-28 children, and ShowArtifactSolo's lookup by
            // index assumes exactly one per prefab.
            artifactChildren = UnityRuntimeServices.GetEnumerator(ArtifactUIObjects[artifactIndex].transform);
            while (artifactChildren.MoveNext())
            {
                object artifactCurrent = artifactChildren.Current;
                if (!(artifactCurrent is Transform))
                    artifactCurrent = RuntimeServices.Coerce(artifactCurrent, typeof(Transform));
                artifactChild = (Transform) artifactCurrent;
                if (artifactChild.gameObject.layer == 28)
                {
                    ArtifactNames.Add(artifactChild.name);
                    UnityRuntimeServices.Update(artifactChildren, artifactChild);
                    artifactChild.gameObject.layer = 14;
                    UnityRuntimeServices.Update(artifactChildren, artifactChild);
                    partChildren = UnityRuntimeServices.GetEnumerator(artifactChild);
                    UnityRuntimeServices.Update(artifactChildren, artifactChild);
                    // Each grandchild under the kept child replaces ArtifactUIObjects[i] in turn,
                    // so after the loop the entry is the last grandchild, not the clone root. From
                    // there parent is the kept child, parent.parent is the clone root and
                    // parent.parent.parent is the panel, which is the chain that ShowArtifactSolo
                    // and RotateArtifacts climb. If the kept child has no children, the entry
                    // stays the clone root and that chain reaches other objects.
                    while (partChildren.MoveNext())
                    {
                        object partCurrent = partChildren.Current;
                        if (!(partCurrent is Transform))
                            partCurrent = RuntimeServices.Coerce(partCurrent, typeof(Transform));
                        partChild = (Transform) partCurrent;
                        ArtifactUIObjects[artifactIndex] = partChild.gameObject;
                        UnityRuntimeServices.Update(partChildren, partChild);
                        ArtifactUIObjects[artifactIndex].layer = 14;
                    }
                }
                else
                {
                    artifactChild.gameObject.SetActive(false);
                    UnityRuntimeServices.Update(artifactChildren, artifactChild);
                }
            }
        }
        // Thirty-four rank titles, indices 0 to 33.
        RankNames = new string[34];
        RankNames[0] = "Conscript";
        RankNames[1] = "Private";
        RankNames[2] = "Pvt First Class";
        RankNames[3] = "Commander General";
        RankNames[4] = "Lance Corporal";
        RankNames[5] = "Corporal";
        RankNames[6] = "Sergeant";
        RankNames[7] = "Staff Sergeant";
        RankNames[8] = "Gunnery Sergeant";
        RankNames[9] = "Master Sergeant";
        RankNames[10] = "First Sergeant";
        RankNames[11] = "Master Chief";
        RankNames[12] = "Sergeant Major";
        RankNames[13] = "Ensign";
        RankNames[14] = "Lance Lieutenant";
        RankNames[15] = "Sr Lieutenant";
        RankNames[16] = "Lieutenant";
        RankNames[17] = "Staff Lieutenant";
        RankNames[18] = "Senior Captain";
        RankNames[19] = "Major";
        RankNames[20] = "Senior Major";
        RankNames[21] = "Commander";
        RankNames[22] = "Colonel";
        RankNames[23] = "Brigadier";
        RankNames[24] = "Brigadier General";
        RankNames[25] = "Major General";
        RankNames[26] = "Lt General";
        RankNames[27] = "General";
        RankNames[28] = "Commander General";
        RankNames[29] = "Fld Vice Marshall";
        RankNames[30] = "Field Marshall";
        RankNames[31] = "Vice Commander";
        RankNames[32] = "Supreme Commander";
        RankNames[33] = "Special Force";
        AddCurrency(0);
        AddXP(0);
        AddWeekly(0);
        AddCareer(0);
        CrewStart();
        BadgeMeshes = new Mesh[3];
        // In debug builds the saved Currency is reset to 500 on every launch, overwriting any
        // earned amount.
        if (Debug.isDebugBuild)
            Saver.SetInt("Currency", 500);
        // On first launch the player and planet names get a random suffix from 1 to 98, since the
        // integer Random.Range excludes its maximum. A planet is generated and stored, and
        // LaunchedBefore is set so this branch runs only once; later launches call Menu.FirstAd
        // instead.
        if (!Saver.GetBoolean("LaunchedBefore"))
        {
            Menus.SetPlayerName(RuntimeServices.op_Addition(Loc.L("Player"), UnityEngine.Random.Range(1, 99).ToString()));
            Saver.Set("YourPlanetName", RuntimeServices.op_Addition(Loc.L("Planet"), UnityEngine.Random.Range(1, 99).ToString()));
            ChoosePlanetGenerate(false);
            Saver.Set("YourPlanet", PlanetToString(ChoosePlanetPlanet));
            Saver.Set("LaunchedBefore", true);
            Saver.Save();
        }
        else
            Menu.FirstAd();
        if (!Menus.MuteMusic)
            MenuMusic.Play();
        // LoadGame(0) runs as a coroutine, so Start returns before it finishes.
        StartCoroutine_Auto(Menu.LoadGame(0));
    }
    /// <summary>
    /// Zero delay means FinishBackdrop re-enables the backdrop button at its first resume.
    /// </summary>
    public virtual void ShowArtifactSolo(int Index)
    {
        ShowArtifactSolo(Index, 0);
    }
    /// <summary>
    /// After game over only the continue button is shown, otherwise only the back button.
    /// StopCoroutine by name only stops coroutines started by name, which is why the rotation is
    /// started with the string form; stopping first keeps a single RotateArtifacts running.
    /// </summary>
    public virtual void ShowArtifactSolo(int Index, float Delay)
    {
        if (IsGameOver)
        {
            ArtifactsSoloContinue.SetActive(true);
            ArtifactsSoloBack.SetActive(false);
        }
        else
        {
            ArtifactsSoloContinue.SetActive(false);
            ArtifactsSoloBack.SetActive(true);
        }
        StopCoroutine("RotateArtifacts");
        StartCoroutine("RotateArtifacts", ArtifactUIObjects);
        SetupArtifacts();
        Saver.Set("SeenArtifactsTapText", true);
        Saver.Save();
        ArtifactsTapText.SetActive(false);
        ArtifactSoloIndex = Index;
        // The clone root's panel, scale and position are saved before the move, and
        // HideArtifactSolo restores from these fields. A second Show without a Hide in between
        // records the backdrop as the parent, so the panel can't be restored.
        OriginalParent = ArtifactUIObjects[ArtifactSoloIndex].transform.parent.parent.parent;
        OriginalScale = ArtifactUIObjects[ArtifactSoloIndex].transform.parent.parent.localScale;
        OriginalPosition = ArtifactUIObjects[ArtifactSoloIndex].transform.parent.parent.localPosition;
        ArtifactUIObjects[ArtifactSoloIndex].transform.parent.parent.SetParent(ArtifactSoloBackdrop.transform);
        // The clone root is reparented to the backdrop at scale 1100 and local z 2400, and the
        // grid's container is hidden while it is shown.
        ArtifactUIObjects[ArtifactSoloIndex].transform.parent.parent.localScale = Vector3.one * 1100;
        ArtifactUIObjects[ArtifactSoloIndex].transform.parent.parent.localPosition = new Vector3(0, 0, 2400);
        Artifact3DPanel.transform.parent.gameObject.SetActive(false);
        ArtifactSoloBackdrop.SetActive(true);
        ArtifactSoloBackdropName.text = ArtifactNames[Index].ToUpper();
        StartCoroutine_Auto(FinishBackdrop(Delay));
    }
    /// <summary>
    /// The backdrop button stays non-interactable for Delay seconds and is then enabled again.
    /// </summary>
    public virtual IEnumerator FinishBackdrop(float Delay)
    {
        ((Button) ArtifactSoloBackdrop.GetComponent(typeof(Button))).interactable = false;
        yield return new WaitForSeconds(Delay);
        ((Button) ArtifactSoloBackdrop.GetComponent(typeof(Button))).interactable = true;
    }
    /// <summary>
    /// Uses ArtifactSoloIndex, which ShowArtifactSolo set, and the three saved fields to put the
    /// clone root back into its panel.
    /// </summary>
    public virtual void HideArtifactSolo()
    {
        ArtifactUIObjects[ArtifactSoloIndex].transform.parent.parent.SetParent(OriginalParent);
        ArtifactUIObjects[ArtifactSoloIndex].transform.parent.parent.localScale = OriginalScale;
        ArtifactUIObjects[ArtifactSoloIndex].transform.parent.parent.localPosition = OriginalPosition;
        Artifact3DPanel.transform.parent.gameObject.SetActive(true);
        ArtifactSoloBackdrop.SetActive(false);
    }
    /// <summary>
    /// The shiny multiplier is rounded to a whole number before use. Example: boost 0.01,
    /// multiplier 2.6 → 3, with 5 regular and 2 shiny: 5×0.01 + 2×0.01×3 = 0.11, then rounded to
    /// three decimals.
    /// </summary>
    public virtual float ToolArtifactPercentageBoost()
    {
        float boost = (ArtifactsOwnedRegular() * Menus.Tune("TuneArtifactBoost")) + (ArtifactsOwnedShiny() * Menus.Tune("TuneArtifactBoost") * Mathf.Round(Menus.Tune("TuneArtifactShinyMultiplier")));
        return Mathf.Round(boost * 1000) / 1000;
    }
    public virtual void UpdateArtifacts()
    {
        // Regular and shiny never overlap, since the regular count excludes any artifact that is
        // shiny on either side, so their sum is the number of distinct artifacts held by the
        // player or crew. Example: 7 held of 20 prefabs shows "7/20".
        ScoreArtifacts.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition((ArtifactsOwnedRegular() + ArtifactsOwnedShiny()).ToString(), "/"), ArtifactPrefabs.Count.ToString());
    }
    public virtual void ShowArtifacts()
    {
        ArtifactsMenu.SetActive(true);
        // Example with boost 0.01 and multiplier 3: the first line reads "1% x 5" plus the
        // localized regular word, the second "3% x 2" plus the shiny word, and the power text
        // "+11%".
        ArtifactsFormula.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition((Mathf.Round(Menus.Tune("TuneArtifactBoost") * 1000) / 10).ToString(), "% x "), ArtifactsOwnedRegular().ToString()), " "), Loc.L("Regular").ToLower()), "\n"), (Mathf.Round(Menus.Tune("TuneArtifactBoost") * Mathf.Round(Menus.Tune("TuneArtifactShinyMultiplier")) * 1000) / 10).ToString()), "% x "), ArtifactsOwnedShiny().ToString()), " "), Loc.L("Shiny").ToLower());
        ArtifactsPower.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("+", (ToolArtifactPercentageBoost() * 100).ToString()), "%");
        SetupArtifacts();
    }
    /// <summary>
    /// The very first call returns 0 and records that, so the first generated artifact is always
    /// artifact 0. Later calls pick uniformly from 0 to Count−1.
    /// </summary>
    public virtual int GenerateArtifact()
    {
        int result;
        if (!Saver.GetBoolean("GeneratedArtifact"))
        {
            Saver.Set("GeneratedArtifact", true);
            Saver.Save();
            result = 0;
        }
        else
            result = UnityEngine.Random.Range(0, ArtifactPrefabs.Count);
        return result;
    }
    /// <summary>
    /// Shiny finds score and award the achievement before any other check. A regular find never
    /// downgrades a stored shiny (value 2), so it returns early without saving.
    /// </summary>
    public virtual void AddArtifacts(int Index, bool Shiny, bool Report)
    {
        if (Shiny)
        {
            Menus.Score("shinies");
            Menu.Achievement("shiny", 100);
        }
        if (!Shiny && Saver.GetInt(RuntimeServices.op_Addition("Artifact", Index.ToString())) == 2)
            return;
        if (Shiny)
            Saver.Set(RuntimeServices.op_Addition("Artifact", Index.ToString()), 2);
        else
            Saver.Set(RuntimeServices.op_Addition("Artifact", Index.ToString()), 1);
        Saver.Save();
        // The string lists every held artifact joined by "-", with shiny ones written as
        // index+100. Example: artifact 0 regular and 2 shiny give "0-102", which splits into 2
        // parts. That part count is sent to boardArtifacts and equals the number of held artifacts
        // whenever at least one is held.
        string scoring = string.Empty;
        var i = 0;
        int artifact;
        for (; i < ArtifactPrefabs.Count; i++)
        {
            artifact = Saver.GetInt(RuntimeServices.op_Addition("Artifact", i.ToString()));
            if (artifact != 0)
            {
                if (scoring != string.Empty)
                    scoring = RuntimeServices.op_Addition(scoring, "-");
                if (artifact == 1)
                    scoring = RuntimeServices.op_Addition(scoring, i.ToString());
                else
                    scoring = RuntimeServices.op_Addition(scoring, (i + 100).ToString());
            }
        }
        string[] temp = System.Text.RegularExpressions.Regex.Split(scoring, "-");
        Menus.HighScore("boardArtifacts", Extensions.get_length(temp));
    }
    public virtual void ShowCrate()
    {
        CrateMenu.SetActive(true);
        // The description names the first space monkey's planet. For languages other than English,
        // the description's parent is hidden and the open icon replaces the open text.
        CrateDescription.text = RuntimeServices.op_Addition("You delivered an artifact from ", SpaceMonkeys[0].PlanetName);
        if (Settings.Language != "English")
        {
            ((CrateDescription).transform.parent).gameObject.SetActive(false);
            CrateOpenText.SetActive(false);
            CrateOpenIcon.SetActive(true);
        }
        else
        {
            CrateOpenText.SetActive(true);
            CrateOpenIcon.SetActive(false);
        }
        StopCoroutine("RotateExcavate");
        StartCoroutine("RotateExcavate");
    }
    /// <summary>
    /// Spins the crate about its own up axis at 60 degrees per second with no exit; only
    /// StopCoroutine("RotateExcavate") or deactivating this object ends it.
    /// </summary>
    public virtual IEnumerator RotateExcavate()
    {
        (ExcavateCrate.parent).gameObject.SetActive(true);
        for (; ; )
        {
            (ExcavateCrate).transform.Rotate(Vector3.up * Time.deltaTime * 60f);
            yield return null;
        }
    }
    public virtual IEnumerator CloseExcavateFinish()
    {
        Menus.PlaySound(CrateOpenSource);
        // Waits for the first FadeLight to finish before the harp and gong; the second fade runs
        // on without being awaited.
        yield return StartCoroutine_Auto(Menu.FadeLight(0.5f, 1f));
        Menus.PlaySound(CrateHarpSource);
        Menus.PlaySound(GongSource);
        StartCoroutine_Auto(Menu.FadeLight(0, 3f));
        CrateMenu.SetActive(false);
        bool ArtifactShiny;
        ArtifactShiny = false;
        // The artifact is uniform over all prefabs, and the shiny chance is the tuned chance times
        // 1.2. Example: 0.05 gives 6%. The find is saved, then shown solo with no delay.
        int ArtifactFound = UnityEngine.Random.Range(0, ArtifactPrefabs.Count);
        if (UnityEngine.Random.value < (Menus.Tune("TuneArtifactShinyChance") * 1.2f))
            ArtifactShiny = true;
        AddArtifacts(ArtifactFound, ArtifactShiny, true);
        ShowArtifactSolo(ArtifactFound);
    }
    /// <summary>
    /// Counts artifacts held by the player or by any crew member. The loop runs over
    /// ArtifactUIObjects, whose count equals the prefab count after Start.
    /// </summary>
    public virtual int ArtifactsOwned()
    {
        int artifacts_owned = 0;
        var i = 0;
        for (; i < ArtifactUIObjects.Count; i++)
        {
            int clan_owned = ClanOwnsArtifact(i);
            int owned = Saver.GetInt(RuntimeServices.op_Addition("Artifact", i.ToString()));
            if (owned != 0 || clan_owned != 0)
                artifacts_owned++;
        }
        return artifacts_owned;
    }
    /// <summary>
    /// Counts only the player's saved values; any nonzero value counts, regular or shiny.
    /// </summary>
    public virtual int ArtifactsOwnedYou()
    {
        int artifacts_owned = 0;
        var i = 0;
        for (; i < ArtifactUIObjects.Count; i++)
        {
            int owned = Saver.GetInt(RuntimeServices.op_Addition("Artifact", i.ToString()));
            if (owned != 0)
                artifacts_owned++;
        }
        return artifacts_owned;
    }
    /// <summary>
    /// Only a saved value of exactly 1 counts.
    /// </summary>
    public virtual int ArtifactsOwnedRegularYou()
    {
        int artifacts_owned = 0;
        var i = 0;
        for (; i < ArtifactUIObjects.Count; i++)
        {
            int owned = Saver.GetInt(RuntimeServices.op_Addition("Artifact", i.ToString()));
            if (owned == 1)
                artifacts_owned++;
        }
        return artifacts_owned;
    }
    /// <summary>
    /// Only a saved value of exactly 2 counts.
    /// </summary>
    public virtual int ArtifactsOwnedShinyYou()
    {
        int artifacts_owned = 0;
        var i = 0;
        for (; i < ArtifactUIObjects.Count; i++)
        {
            int owned = Saver.GetInt(RuntimeServices.op_Addition("Artifact", i.ToString()));
            if (owned == 2)
                artifacts_owned++;
        }
        return artifacts_owned;
    }
    /// <summary>
    /// Counts an artifact when neither side has it shiny and at least one side has it regular.
    /// Example: player 1 and crew 2 is skipped here and counted by ArtifactsOwnedShiny.
    /// </summary>
    public virtual int ArtifactsOwnedRegular()
    {
        int artifacts_owned = 0;
        var i = 0;
        int clan_owned;
        int owned;
        for (; i < ArtifactUIObjects.Count; i++)
        {
            clan_owned = ClanOwnsArtifact(i);
            owned = Saver.GetInt(RuntimeServices.op_Addition("Artifact", i.ToString()));
            if ((owned == 1 && (clan_owned == 1 || clan_owned == 0)) || (clan_owned == 1 && (owned == 1 || owned == 0)))
                artifacts_owned++;
        }
        return artifacts_owned;
    }
    /// <summary>
    /// Counts an artifact when either the player or the crew holds it shiny.
    /// </summary>
    public virtual int ArtifactsOwnedShiny()
    {
        int artifacts_owned = 0;
        var i = 0;
        int clan_owned;
        int owned;
        for (; i < ArtifactUIObjects.Count; i++)
        {
            clan_owned = ClanOwnsArtifact(i);
            owned = Saver.GetInt(RuntimeServices.op_Addition("Artifact", i.ToString()));
            if (owned == 2 || clan_owned == 2)
                artifacts_owned++;
        }
        return artifacts_owned;
    }
    /// <summary>
    /// On first call, parses the saved CrewArtifacts string into the cache. Entries are split on
    /// "~" and each is "name,code,code,…", where a code is an artifact index or index+100 for
    /// shiny; for example "A,3,105~B,7" gives A holding 3 and shiny 5, and B holding 7. An empty
    /// string gives an empty cache. Nothing in this code resets the cache, so later calls reuse it.
    /// int.Parse throws on a non-numeric code.
    /// </summary>
    public virtual int ClanOwnsArtifact(int Art)
    {
        bool artifact_owned = false;
        string[] artifacts;
        int cr;
        string[] crew_artifacts;
        int art;
        if (ClanArtifactCache == null)
        {
            artifacts = System.Text.RegularExpressions.Regex.Split(Saver.Get("CrewArtifacts"), "~");
            if (artifacts[0] == null || artifacts[0] == string.Empty)
                ClanArtifactCache = new ClanArtifact[0];
            else
            {
                ClanArtifactCache = new ClanArtifact[Extensions.get_length(artifacts)];
                artifact_owned = false;
                cr = 0;
                for (; cr < Extensions.get_length(artifacts); cr++)
                {
                    crew_artifacts = System.Text.RegularExpressions.Regex.Split(artifacts[cr], ",");
                    ClanArtifactCache[cr] = new ClanArtifact();
                    ClanArtifactCache[cr].Name = crew_artifacts[0];
                    ClanArtifactCache[cr].Artifacts = new int[Extensions.get_length(crew_artifacts) - 1];
                    art = 1;
                    for (; art < Extensions.get_length(crew_artifacts); art++)
                        ClanArtifactCache[cr].Artifacts[art - 1] = int.Parse(crew_artifacts[art]);
                }
            }
        }
        // Returns 2 at the first shiny match in any member. Returns 1 if only a regular match is
        // found and 0 if none is. Indices must stay below 100 or the codes collide: 105 would mean
        // both regular 105 and shiny 5.
        if (!RuntimeServices.EqualityOperator(ClanArtifactCache, null))
        {
            cr = 0;
            for (; cr < Extensions.get_length(ClanArtifactCache); cr++)
            {
                art = 0;
                for (; art < Extensions.get_length(ClanArtifactCache[cr].Artifacts); art++)
                {
                    if (ClanArtifactCache[cr].Artifacts[art] == Art + 100)
                        return 2;
                    if (ClanArtifactCache[cr].Artifacts[art] == Art)
                        artifact_owned = true;
                }
            }
        }
        return !artifact_owned ? 0 : 1;
    }
    public virtual List<string> ArtifactMembersOwned(int Art)
    {
        // ClanOwnsArtifact is called only to fill the cache; its result is discarded.
        if (ClanArtifactCache == null)
            ClanOwnsArtifact(0);
        List<string> members_owned = new List<string>();
        // The player is listed first, with a ★ prefix when the saved value is 2.
        if (Saver.GetInt(RuntimeServices.op_Addition("Artifact", Art.ToString())) == 1)
            members_owned.Add(Menus.PlayerName);
        else if (Saver.GetInt(RuntimeServices.op_Addition("Artifact", Art.ToString())) == 2)
            members_owned.Add(RuntimeServices.op_Addition("★", Menus.PlayerName));
        if (!RuntimeServices.EqualityOperator(ClanArtifactCache, null))
        {
            var member = 0;
            int slot;
            for (; member < Extensions.get_length(ClanArtifactCache); member++)
            {
                slot = 0;
                // A regular match adds the member's name and stops scanning that member. A shiny
                // match adds "★" plus the name and keeps scanning, so a member whose shiny code
                // comes before a regular code for the same artifact is listed twice.
                for (; slot < Extensions.get_length(ClanArtifactCache[member].Artifacts); slot++)
                {
                    if (ClanArtifactCache[member].Artifacts[slot] == Art)
                    {
                        members_owned.Add(ClanArtifactCache[member].Name);
                        break;
                    }
                    if (ClanArtifactCache[member].Artifacts[slot] == Art + 100)
                        members_owned.Add(RuntimeServices.op_Addition("★", ClanArtifactCache[member].Name));
                }
            }
        }
        return members_owned;
    }
    /// <summary>
    /// Sets RotatingArtifacts, which this coroutine never clears. Every frame it rotates each
    /// entry's parent about world up at 60 degrees per second. With ArtifactUIObjects that parent
    /// is the kept layer-28 child, so every artifact spins in place.
    /// </summary>
    public virtual IEnumerator RotateArtifacts(List<GameObject> Arr)
    {
        RotatingArtifacts = true;
        for (; ; )
        {
            var i = 0;
            for (; i < Arr.Count; i++)
            {
                Arr[i].transform.parent.Rotate(Vector3.up * Time.deltaTime * 60f, Space.World);
            }
            yield return null;
        }
    }
    public virtual void UpdateDistance(float dist)
    {
    }
    public virtual void PlayerExperience(int pIndex, int exp)
    {
        int medalIndex = MedalFor(exp);
    }
    public virtual void PlayerLook(int pIndex, Quaternion lookRot)
    {
    }
    /// <summary>
    /// LoadGame(0) restarts whether or not the user caused the cancel.
    /// </summary>
    public virtual void CancelledMatchmaking(bool byUser)
    {
        StartCoroutine_Auto(Menu.LoadGame(0));
    }
    /// <summary>
    /// Inclusive thresholds: ≤10 → 0, ≤100 → 1, ≤1000 → 2, ≤10000 → 3, ≤100000 → 4, above → 5.
    /// Example: 100 → 1, 250 → 2.
    /// </summary>
    public virtual int MedalFor(float score)
    {
        return score <= 100000 ? score <= 10000 ? score <= 1000 ? score <= 100 ? score <= 10 ? 0 : 1 : 2 : 3 : 4 : 5;
    }
    public virtual string MedalString(int medalIndex)
    {
        return medalIndex != 1 ? medalIndex != 2 ? medalIndex != 3 ? medalIndex != 4 ? medalIndex != 5 ? string.Empty : "V" : "IV" : "III" : "II" : "I";
    }
    public virtual void TutorialLaunch()
    {
        Launch();
    }
}
