/*
 * Tests the character, gun, badge and artifact screens by pressing their buttons and touching the
 * screen. The diamond balance is seeded in PlayerPrefs before launch and checked through
 * Game.Currency and the saved prefs.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CollectionTests : GameTest
{
	[Fact]
	public void CharactersAreBrowsedUnlockedWithDiamondsWhenAffordableAndChosen()
	{
		Launch(setup: () => PlayerPrefs.SetInt("Currency", 10));
		Press("MainCharacter");
		Assert.Equal("Naked Light", Text("CharacterName"));
		Press("CharacterNext");
		Assert.Equal("Naked Medium", Text("CharacterName"));
		// With 10 diamonds, unlocking the 9-diamond character leaves 1, and the unlocked one
		// becomes the current character at once.
		Assert.Equal("9", Text("CharacterUnlockButtonValue"));
		Press("CharacterUnlock");
		Assert.Equal(1, Game.Currency());
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentCharacter"));
		Assert.True(Shown("CharacterChoose"));
		Press("CharacterNext");
		Press("CharacterUnlock");
		Wait(1);
		// The next character costs 36: the 1 owned plus the 35 named in the popup. Nothing is
		// spent, and the model is hidden while the popup is up.
		Assert.Equal("You need 35 more diamonds.", Popup());
		Assert.Equal(1, Game.Currency());
		Assert.False(Shown("CharacterModelHolder"));
		Press("PopupOK");
		Press("CharacterPrevious");
		Press("CharacterPrevious");
		Press("CharacterChoose");
		Assert.Equal(0, PlayerPrefs.GetInt("CurrentCharacter"));
		Assert.True(Shown("MainMenu"));
	}

	[Fact]
	public void GunsAreBrowsedUnlockedAndChosen()
	{
		Launch(setup: () => PlayerPrefs.SetInt("Currency", 25));
		Press("MainGun");
		Assert.Equal("Unequipped", Text("GunName"));
		Assert.True(Shown("GunNone"));
		// Previous from Unequipped reaches RKP80, and two Nexts pass back over Unequipped to PP8,
		// so the list wraps round.
		Press("GunPrevious");
		Assert.Equal("RKP80", Text("GunName"));
		Press("GunNext");
		Press("GunNext");
		Assert.Equal("PP8", Text("GunName"));
		Assert.True(Shown("GunChoose"));
		Press("GunNext");
		Assert.Equal("20", Text("GunUnlockButtonValue"));
		// 25 minus the price of 20 leaves 5, and the new gun is saved as CurrentGun 2.
		Press("GunUnlock");
		Assert.Equal(5, Game.Currency());
		Assert.Equal(2, PlayerPrefs.GetInt("CurrentGun"));
		Press("GunChoose");
		Assert.True(Shown("MainMenu"));
	}

	[Fact]
	public void TheBadgeEditorDrawsUndoesRedoesAndSavesOnlyOnDone()
	{
		Launch();
		NDraw draw = Host.GetComponent<NDraw>();
		Assert.All(NDraw.kColors, c => Assert.True(c.r >= 0 && c.g >= 0 && c.b >= 0));
		Press("MainCharacter");
		Press("CharacterBadge");
		Assert.True(Shown("DrawMenu"));
		string opened = draw.CurDrawString();
		Color second = draw.DrawColors[2].color;
		// Picking palette slot 2 copies its color into slot 0, the one drawn with.
		Press("DrawColor2");
		Assert.Equal(second, draw.DrawColors[0].color);
		Touch(667, 375, TouchPhase.Began);
		Touch(747, 375, TouchPhase.Moved);
		Touch(747, 375, TouchPhase.Ended);
		// A horizontal drag paints the cells it passes, 78 to 80. CurDraw holds each color as the
		// int kColorToInt gives, and -1 for an empty cell.
		int painted = NDraw.kColorToInt(second);
		foreach (int cell in new[] { 78, 79, 80 })
			Assert.Equal(painted, draw.CurDraw()[cell]);
		Assert.True(Find("DrawUndo").GetComponent<Button>().interactable);
		Press("DrawUndo");
		Assert.Equal(opened, draw.CurDrawString());
		Press("DrawRedo");
		Assert.Equal(painted, draw.CurDraw()[79]);
		Press("DrawSizerLarge");
		Touch(507, 215, TouchPhase.Began);
		Touch(507, 215, TouchPhase.Ended);
		foreach (int cell in new[] { 26, 27, 38, 39 })
			Assert.Equal(painted, draw.CurDraw()[cell]);
		Press("DrawEraser");
		Touch(507, 215, TouchPhase.Began);
		Touch(507, 215, TouchPhase.Ended);
		foreach (int cell in new[] { 26, 27, 38, 39 })
			Assert.Equal(-1, draw.CurDraw()[cell]);
		Press("DrawDone");
		string saved = PlayerPrefs.GetString("flag_Draw");
		Assert.Equal(draw.CurDrawString(), saved);
		Assert.True(Shown("CharacterMenu"));

		Press("CharacterBadge");
		Touch(507, 215, TouchPhase.Began);
		Touch(507, 215, TouchPhase.Ended);
		Assert.NotEqual(saved, draw.CurDrawString());
		// Back drops the unsaved tap, so both the drawing and flag_Draw match what Done saved.
		Press("DrawBack");
		Assert.Equal(saved, draw.CurDrawString());
		Assert.Equal(saved, PlayerPrefs.GetString("flag_Draw"));
		Assert.True(Shown("CharacterMenu"));
	}

	[Fact]
	public void ArtifactsShowOwnedCountsFormulaPowerAndOneAtATime()
	{
		Launch(setup: () =>
		{
			PlayerPrefs.SetInt("Artifact0", 1);
			PlayerPrefs.SetInt("Artifact1", 2);
			PlayerPrefs.SetString("CrewArtifacts", "Ann,3,104");
		});
		Press("MainArtifacts");
		Assert.True(Shown("ArtifactsMenu"));
		// Power is the formula summed: 0.4% x 2 + 0.8% x 2 = 2.4%.
		Assert.Equal("0.4% x 2 regular\n0.8% x 2 shiny", Text("ArtifactsFormula"));
		Assert.Equal("+2.4%", Text("ArtifactsPower"));
		Assert.Equal("4/6", Text("ScoreArtifacts"));
		// The button named 3 opens that artifact alone, over the hidden panel.
		Press("3");
		Assert.True(Shown("ArtifactSoloBackdrop"));
		Assert.Equal("RELIC3", Text("ArtifactSoloBackdropName"));
		Assert.False(Shown("ArtifactPanel"));
		Wait(0.5f);
		Press("ArtifactsSoloBack");
		Assert.False(Shown("ArtifactSoloBackdrop"));
		Assert.True(Shown("ArtifactPanel"));
		Press("ArtifactsBack");
		Assert.True(Shown("MainMenu"));
	}
}
