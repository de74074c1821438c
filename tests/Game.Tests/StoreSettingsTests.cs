/*
 * Drives the store and settings screens by pressing named buttons, and checks the popups, the
 * currency, the URLs opened and the store requests that were recorded. Seeding TimeSinceSale
 * before launch makes a sale countdown show, and each minute waited lowers it by one. The settings
 * test relaunches to check that names and toggles persist, and that the music toggle takes effect
 * again.
 */
using System.Linq;
using SocialService;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreSettingsTests : GameTest
{
	[Fact]
	public void TheStoreBuysNothingUnpaidRestoresRatesRewardsFollowsAndCountsDownASale()
	{
		Launch(setup: () => PlayerPrefs.SetInt("TimeSinceSale", 7200));
		Wait(1.5f);
		Assert.True(Shown("MainStoreBanner"));
		Press("MainStore");
		Assert.Equal("200 diamonds", Text("StoreIAPTitles0"));
		// The countdown reads minutes and seconds, so 60 seconds later it drops from 3:57 to 2:57.
		Assert.Equal("SALE - 3:57", Text("StoreSaleHeaderText"));
		Wait(60);
		Assert.Equal("SALE - 2:57", Text("StoreSaleHeaderText"));
		Press("StoreIAP1");
		Wait(0.5f);
		Assert.Equal("The purchase was not completed.", Popup());
		Assert.Equal(0, Game.Currency());
		Press("PopupOK");
		Press("StoreRestore");
		Wait(0.5f);
		Assert.Equal("There were no purchases to restore.", Popup());
		Press("PopupOK");
		// Only the unpaid purchase and the restore reached the store, with nothing credited.
		Assert.Equal(new[] { "diamonds1", "restore" }, StoreController.Requests);

		Press("StoreRate");
		Assert.EndsWith("/rate/", Headless.OpenedURLs.Last());
		Assert.False(Find("StoreRate").GetComponent<Button>().interactable);
		Press("StoreFacebook");
		Press("StoreTwitter");
		// Facebook and Twitter together credit 40 diamonds; a second Twitter press is refused, so
		// three URLs were opened in all.
		Assert.Equal(40, Game.Currency());
		Assert.Equal("40", Text("StoreDiamondsCounter"));
		Assert.False(Headless.Press("StoreTwitter"));
		Assert.Equal(3, Headless.OpenedURLs.Count);
		Press("StoreBack");
		Assert.True(Shown("MainMenu"));
	}

	[Fact]
	public void SettingsRenameToggleWhatPersistsAndOpenBoardsAndLinks()
	{
		Launch();
		Press("MainSettings");
		Press("SettingsPlayerName");
		Type("TextInputField", "Zed");
		Press("TextInputOK");
		Press("SettingsPlanetName");
		Type("TextInputField", "Zed Prime");
		Press("TextInputOK");
		Press("SettingsGyroscope");
		Press("SettingsVibration");
		Press("SettingsMusic");
		Press("SettingsSounds");
		// Turning music off stops the menu music at once.
		Assert.False(Find("MenuMusic").GetComponent<AudioSource>().isPlaying);
		Press("SettingsLeaderboards");
		Press("SettingsAchievements");
		Press("SettingsHelp");
		Press(Headless.Roots.SelectMany(r => r.GetComponentsInChildren<Button>(true)).First(b => b.name.StartsWith("SettingsMore")).name);
		Assert.Equal(1, GameCenterPlugin.LeaderboardsShown);
		Assert.Equal(1, GameCenterPlugin.AchievementsShown);
		Assert.Equal(new[] { "http://studio.example/game/support/", "http://studio.example/more/More0/" }, Headless.OpenedURLs);

		Relaunch();
		Press("MainSettings");
		Assert.Equal("Zed", Menus.PlayerName);
		Assert.Equal("Zed Prime", PlayerPrefs.GetString("YourPlanetName"));
		// After the gyroscope toggle the control mode reads Swipe; vibration, music and sounds
		// show their off state.
		Assert.Equal("Swipe", Text("SettingsGyroscopeText"));
		Assert.True(Shown("SettingsVibrationCancel"));
		Assert.True(Shown("SettingsMusicCancel"));
		Assert.True(Shown("SettingsSoundsCancel"));
		Assert.False(Find("MenuMusic").GetComponent<AudioSource>().isPlaying);
		Press("SettingsMusic");
		Assert.True(Find("MenuMusic").GetComponent<AudioSource>().isPlaying);
	}
}
