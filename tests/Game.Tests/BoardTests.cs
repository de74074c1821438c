/*
 * Tests the records and logs boards against the in-process server. Flights are posted straight to
 * its state through CrewAdvance.php, then each board is opened by its button and its text columns
 * are compared line by line.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class BoardTests : GameTest
{
	void Flight(string device, string name, int progress, int missionProgress) =>
		Server.State.Handle("CrewAdvance.php", new Dictionary<string, string>
		{
			["DeviceID"] = device, ["PlayerName"] = name, ["Progress"] = progress.ToString(), ["MissionProgress"] = missionProgress.ToString(),
		});

	[Fact]
	public void RecordsShowEachBoardFromTheServerAndDashesWhenEmptyOrFailed()
	{
		Launch();
		Press("MainRecords");
		Assert.True(Shown("RecordsMenu"));
		Assert.Equal("--", Text("RecordsText0"));

		Flight("device-x", "Ann", 30, 100);
		Flight(Device, "Zorg", 12, -40);
		Flight("device-y", "Bob", 50, 70);
		Press("RecordsAlltime");
		// Alltime ranks by mission progress with the sign dropped (100, 70, 40). The block after
		// the blank line holds Zorg, this device's player, and the rank above.
		Assert.Equal("1. Ann\n2. Bob\n3. Zorg\n\n2. Bob\n3. Zorg\n", Text("RecordsText0"));
		Assert.Equal("100 LY\n70 LY\n40 LY\n\n70 LY\n40 LY\n", Text("RecordsText1"));
		Assert.Equal(Game.DateStringFromUnix((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()) + "\n", Text("RecordsText2").Substring(0, Text("RecordsText2").IndexOf('\n') + 1));
		Press("RecordsGold");
		// Gold ranks by progress instead: 50, 30, 12.
		Assert.StartsWith("1. Bob\n2. Ann\n3. Zorg\n", Text("RecordsText0"));
		Assert.False(Find("RecordsGold").GetComponent<UnityEngine.UI.Button>().interactable);

		// With the server gone the request fails, and the board falls back to --.
		Server.Dispose();
		Press("RecordsToday");
		Assert.Equal("--", Text("RecordsText0"));
		Press("MainBack");
		Assert.True(Shown("MainMenu"));
	}

	[Fact]
	public void LogsListTheDevicesFlightsNewestFirst()
	{
		Launch();
		Flight(Device, "Zorg", 20, 100);
		Flight(Device, "Zorg", 0, -35);
		Press("MainLogs");
		Assert.True(Shown("LogsMenu"));
		string today = Game.DateStringFromUnix((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		Assert.Equal(today + "\n" + today + "\n", Text("LogsText0"));
		// Newest first: the -35 flight shows as 35 LY marked N, and the earlier 100 shows marked
		// Y.
		Assert.Equal("35 LY\n100 LY\n", Text("LogsText1"));
		Assert.Equal("N\nY\n", Text("LogsText2"));
	}
}
