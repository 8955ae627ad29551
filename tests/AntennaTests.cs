/*
 * Tests the antenna by starting scenes from prepared save folders, holding the planet's buttons
 * for set amounts of loop time, and reading PlayerPrefs, meter labels and fill heights. Growing
 * pours money into GREW_POINT tick by tick until the level's need is met. Filling the reception
 * meter starts a timed wait for a voice, which comes from a bundled resource at level 1 and from
 * the NCMB server stub at level 7. A fill's height runs linearly from -351 over 221.7 units.
 */
using System;
using System.Linq;
using NCMB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Growing the antenna with money, then receiving a voice.</summary>
public class AntennaTests
{
	static planetScript planetOf(Host host) { return host.planet.GetComponent<planetScript>(); }

	/// <summary>
	/// state returns the folder itself, so a test can start the same save again to simulate a
	/// restart.
	/// </summary>
	static Host saved(int level, int money, int condition = 0, int grew = 0, int reception = 0)
	{
		return Scene.start(state(level, money, condition, grew, reception));
	}

	static string state(int level, int money, int condition = 0, int grew = 0, int reception = 0)
	{
		return Scene.savedFolder(() =>
		{
			PlayerPrefs.SetInt("ID", 7);
			PlayerPrefs.SetInt("LEVEL", level);
			PlayerPrefs.SetInt("MONEY", money);
			PlayerPrefs.SetInt("ANTENNA_CONDITION", condition);
			PlayerPrefs.SetInt("GREW_POINT", grew);
			PlayerPrefs.SetInt("RECEPTION_POINT", reception);
		});
	}

	/// <summary>
	/// Only the press is sent here; the release is a separate "false" call, so the button stays
	/// held until a test releases it.
	/// </summary>
	static void hold(Host host, string button, float seconds)
	{
		host.Run("call planet " + button + " true");
		PlayerLoop.Run(seconds);
	}

	static float fillY(planetScript p, int i) { return p.antennaMeterFill[i].transform.localPosition.y; }

	[Fact]
	public void holdingGrowPoursMoneyInUntilTheAntennaGrowsAndReceptionTakesOver()
	{
		Host host = saved(0, 100);
		planetScript p = planetOf(host);
		hold(host, "antennaGrewButton", 0.1f);
		// After 0.1 s at level 0, the grow fill is partway up, between -340 and -320.
		Assert.InRange(fillY(p, 0), -340f, -320f);
		Assert.True(p.getSePlayers.Sum(a => a.playCount) > 0, "clicks while pouring");
		host.Run("wait 1");
		host.Run("call planet antennaGrewButton false");
		Assert.Equal(1, PlayerPrefs.GetInt("LEVEL"));
		Assert.Equal(1, PlayerPrefs.GetInt("ANTENNA_CONDITION"));
		// Level 0 with 100 money costs 60 to grow, leaving 40.
		Assert.Equal(40, PlayerPrefs.GetInt("MONEY"));
		host.Run("wait 1.2");
		Assert.Equal(1f, p.antennaParts[0].GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(-351f, fillY(p, 0), 2);
		Assert.Equal(string.Empty, p.antennaMeterLabal[0].text);
		Assert.Equal("40", p.antennaMeterLabal[1].text);
	}

	[Fact]
	public void growTicksAreCeilOfNeedOver300CappedByNeedAndMoneyAndSavedOnRelease()
	{
		// need 310: 2 a tick; 5 money go 2, 2, 1 and the loop stops with nothing left
		Host host = saved(1, 5);
		planetScript p = planetOf(host);
		hold(host, "antennaGrewButton", 0.5f);
		// The label shows the need left: 310 - 5 = 305.
		Assert.Equal("305", p.antennaMeterLabal[0].text);
		Assert.Equal(5, PlayerPrefs.GetInt("GREW_POINT"));
		Assert.Equal(0, PlayerPrefs.GetInt("MONEY"));
		// 5 of 310 points filled puts the fill at -351 + 221.7 × 5/310.
		Assert.Equal(-351f + 221.7f * 5 / 310, fillY(p, 0), 2);

		// one point short of 310: the tick gives 1, not 2
		host = saved(1, 100, grew: 309);
		// With 309 of 310 poured, the tick is capped at the 1 point left, so money goes from 100
		// to 99 and the level reaches 2.
		hold(host, "antennaGrewButton", 0.5f);
		Assert.Equal(2, PlayerPrefs.GetInt("LEVEL"));
		Assert.Equal(99, PlayerPrefs.GetInt("MONEY"));

		// a release part way saves points and money; the grow button does nothing while reception is active
		host = saved(0, 100);
		hold(host, "antennaGrewButton", 0.2f);
		host.Run("call planet antennaGrewButton false");
		host.Run("wait 0.1");
		int poured = PlayerPrefs.GetInt("GREW_POINT");
		Assert.InRange(poured, 10, 20);
		// However long the hold ran, poured points and remaining money always add up to the
		// original 100.
		Assert.Equal(100 - poured, PlayerPrefs.GetInt("MONEY"));
		host = saved(1, 100, condition: 1);
		hold(host, "antennaGrewButton", 0.2f);
		// Condition 1 marks reception as active, and money is left untouched.
		Assert.Equal(100, planetOf(host).money);

		// level 7 (need 18500, 62 a tick): the last part fills, the reception guide opens
		host = saved(6, 1000, grew: 18450);
		// 18500 - 18450 = 50 left, so the tick of 62 is capped at 50 and money drops to 950.
		hold(host, "antennaGrewButton", 0.2f);
		Assert.Equal(7, PlayerPrefs.GetInt("LEVEL"));
		Assert.Equal(950, PlayerPrefs.GetInt("MONEY"));
		Assert.NotNull(GameObject.Find("receptionTutorial(Clone)"));
		Assert.Equal(1, PlayerPrefs.GetInt("ANTENNA_CONDITION"));
	}

	[Fact]
	public void fillingReceptionWaitsForTheBundledVoiceAcrossARestartThenListsIt()
	{
		// The folder is kept so that the same save can be restarted partway through the wait.
		string folder = state(1, 50, condition: 1, reception: 30);
		Host host = Scene.start(folder);
		planetScript p = planetOf(host);
		// Cleared so that only the notification sent by this hold is checked.
		AndroidJavaObject.calls.Clear();
		hold(host, "antennaReceptionButton", 0.5f);
		string voice = Resources.Load<TextAsset>("voice/1").text;
		Assert.Equal(voice, PlayerPrefs.GetString("WAIT_VOICE"));
		Assert.Equal(1, PlayerPrefs.GetInt("WAIT"));
		Assert.True(DateTime.TryParse(PlayerPrefs.GetString("WAIT_START_TIME"), out _));
		// The 180 in the notification matches the three-minute wait shown as 03:00.
		Assert.Contains(AndroidJavaObject.calls, c => c.Contains("sendNotification(") && c.EndsWith(", 180, 7)"));
		Assert.Equal("03:00", p.waitTimeLabel.text);
		host.Run("wait 60");
		Assert.Equal("02:00", p.waitTimeLabel.text);
		Assert.Equal(fillY(p, 0), fillY(p, 1));
		// After 60 of 180 s, the fill is between 0.6 and 0.7 of full, in line with 120 s
		// remaining.
		Assert.InRange(fillY(p, 1), -351f + 221.7f * 0.6f, -351f + 221.7f * 0.7f);

		host = Scene.start(folder);
		p = planetOf(host);
		// The restart keeps counting from WAIT_START_TIME, so the label resumes somewhere between
		// 01:xx and 02:xx.
		Assert.Matches("^0[12]:[0-5][0-9]$", p.waitTimeLabel.text);
		host.Run("wait 125");
		Assert.Equal(voice + "#", PlayerPrefs.GetString("VOICE"));
		Assert.Equal(0, PlayerPrefs.GetInt("WAIT"));
		Assert.Equal(0, PlayerPrefs.GetInt("ANTENNA_CONDITION"));
		Assert.Equal(string.Empty, p.waitTimeLabel.text);
		// Once the voice arrives, the grow meter shows 310, the need at level 1.
		Assert.Equal("310", p.antennaMeterLabal[0].text);
	}

	[Fact]
	public void levelSevenTakesACloudVoiceAndOfflineOrNoRowShowsTheErrorAndRefundsTheLastPoint()
	{
		// the seeded row, number 0, is found; reception stays the active meter
		Host host = saved(7, 10, condition: 1, reception: 14799);
		// One more point takes reception from 14799 to 14800 and triggers a lookup of the seeded
		// row.
		hold(host, "antennaReceptionButton", 0.5f);
		Assert.Equal("とおく@の\u3000こえ", PlayerPrefs.GetString("WAIT_VOICE"));
		Assert.Equal("25:00", planetOf(host).waitTimeLabel.text);
		// The 1500 s jump matches the 25:00 label; the 1.5 s of frames that follow let the wait
		// finish.
		PlayerLoop.AdvanceClock(1500);
		host.Run("wait 1.5");
		Assert.Equal(1, PlayerPrefs.GetInt("ANTENNA_CONDITION"));
		Assert.Equal("14800", planetOf(host).antennaMeterLabal[1].text);

		try
		{
			// Reachability is static, so the finally block restores it for later tests.
			Application.internetReachability = NetworkReachability.NotReachable;
			expectError(saved(7, 10, condition: 1, reception: 14790), 0.5f);
		}
		finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }

		// rows only above the numbers tried (0..2): ten lookups find nothing
		host = saved(7, 10, condition: 1, reception: 14790);
		NCMBServer.Clear();
		// The only row left is number 3, which is above the numbers tried.
		NCMBServer.Seed("Voice", ("number", 3), ("voice", "x"), ("id", 0));
		expectError(host, 0.5f);

		// an empty store: the highest number never comes, the error follows after 3 s
		host = saved(7, 10, condition: 1, reception: 14790);
		NCMBServer.Clear();
		expectError(host, 3.5f);
	}

	/// <summary>
	/// Starting from 14790 with 10 money, the hold pours up to 14800 and spends everything; the
	/// failure then refunds one point, leaving 14799 points and 1 money.
	/// </summary>
	static void expectError(Host host, float seconds)
	{
		planetScript p = planetOf(host);
		// Looked up before the hold, so the same label object is the one checked afterwards.
		GameObject error = GameObject.FindWithTag("error");
		// 0.7 s more than the expected delay, so the error has time to appear and move into place.
		hold(host, "antennaReceptionButton", seconds + 0.7f);
		Assert.StartsWith("えらー", error.GetComponent<Text>().text);
		Assert.Equal(-466f, error.transform.localPosition.x, 1);
		Assert.Equal(14799, PlayerPrefs.GetInt("RECEPTION_POINT"));
		Assert.Equal(1, PlayerPrefs.GetInt("MONEY"));
		Assert.Equal("1", p.antennaMeterLabal[1].text);
	}
}
