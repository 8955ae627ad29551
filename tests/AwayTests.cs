using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Away time: a pause or a quit saves time and money; resume or the next start grants the robots' drops.</summary>
public class AwayTests
{
	static int parts() { return Object.FindObjectsOfType<dropPartsScript>().Length; }

	[Fact]
	public void pauseStopsTimeAndResumeGrantsEveryTiersDropsAsPartsAndMoney()
	{
		Host host = Scene.start(Scene.savedFolder(() => PlayerPrefs.SetInt("ENEMY_LEVEL", 1)));
		int before = parts();
		host.Run("pause");
		Assert.Equal(0f, Time.timeScale);
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("PAUSE_TIME"));
		Assert.Equal(0, PlayerPrefs.GetInt("MONEY", -1));
		float frozen = Time.time;
		host.Run("wait 900");
		Assert.Equal(frozen, Time.time);
		// 900 s: tier 0 gives 900/3*2.5/3 = 250, tier 1 900/5*5.4/3 = 324; 200 land as parts, 374 are paid.
		Assert.Contains("moneyLabel: 374", host.Run("resume"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(200, parts() - before);
	}

	[Fact]
	public void quitSavesTheTimeAndTheNextStartGrantsPartsWithoutPayingTheOverflow()
	{
		string dir = Scene.freshFolder();
		Host host = Scene.start(dir);
		host.Run("quit");
		Assert.True(PlayerLoop.quitRequested);
		PlayerLoop.AdvanceClock(900);
		host = Scene.start(dir);
		Assert.Equal(200, parts());
		Assert.Equal("0", host.planet.GetComponent<planetScript>().moneyLabel.text);
		Assert.Equal(0, host.planet.GetComponent<planetScript>().money);
	}

	[Fact]
	public void awayTimeIsCappedAndShortAbsencesOnlyDropParts()
	{
		Host host = Scene.start();
		host.Run("pause");
		host.Run("wait 60");
		host.Run("resume");
		// 60 s give 60/3*2.5/3 = 16 parts and no money.
		Assert.Equal(16, parts());
		planetScript planet = host.planet.GetComponent<planetScript>();
		Assert.Equal(0, planet.money);
		host.Run("wait 5");
		host.Run("pause");
		host.Run("wait 100000");
		int room = 200 - planet.dropPartsLength, before = parts(), money = planet.money;
		host.Run("resume");
		// Capped at 1500..2100 s: 416..583 drops; what finds no room under 200 landed parts is paid.
		Assert.Equal(room, parts() - before);
		Assert.InRange(planet.money - money, 416 - room, 583 - room);
	}
}
