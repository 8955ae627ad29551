/*
 * Tests sending a voice from the writing screen to the Voice rows on NCMBServer, whose rows the
 * tests read back, and the list of sent voices. writing saves money, send antenna level 1 and
 * 21799 points, then presses and releases the antenna button so the last point fills and the
 * writing screen opens. Keys go in through keybordPush and are posted through sendButton. Each
 * sent voice is also kept in SEND_VOICE, newest first, each one ending in '#'.
 */
using System.Linq;
using NCMB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The send antenna, sending a voice from the writing screen, the sent list.</summary>
public class SendTests
{
	internal static string label(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

	/// <summary>The writing screen after a later fill: the send antenna unlocked, its meter one point short.</summary>
	internal static Host writing(int money = 10)
	{
		Host host = Scene.start(Scene.savedFolder(() =>
		{
			PlayerPrefs.SetInt("MONEY", money);
			PlayerPrefs.SetInt("SEND_ANTENNA_LEVEL", 1);
			PlayerPrefs.SetInt("SEND_ANTENNA_POINT", 21799);
		}));
		host.Run("call planet startButton");
		host.Run("wait 2");
		host.Run("call planet sendAntennaButton true");
		host.Run("call planet sendAntennaButton false");
		host.Run("wait 1");
		return host;
	}

	static float alpha(GameObject g) { return g.GetComponent<SpriteRenderer>().color.a; }

	[Fact]
	public void firstFillUnlocksTheSendAntennaAndOpensWritingWithTheGuide()
	{
		// With 30000 money and no antenna level, holding the button for 6 s unlocks level 1 and
		// spends 21800, leaving 8200.
		Host host = Scene.start(Scene.savedFolder(() => PlayerPrefs.SetInt("MONEY", 30000)));
		planetScript planet = host.planet.GetComponent<planetScript>();
		host.Run("call planet startButton");
		host.Run("wait 2");
		Assert.Equal(0f, alpha(planet.sendAntenna));
		host.Run("call planet sendAntennaButton true");
		host.Run("wait 6");
		host.Run("call planet sendAntennaButton false");
		host.Run("wait 3");
		Assert.Equal("8200", label("moneyLabel"));
		Assert.Equal(1, PlayerPrefs.GetInt("SEND_ANTENNA_LEVEL"));
		Assert.Equal(0.5f, alpha(planet.sendAntenna));
		Assert.Equal(0.15f, alpha(planet.sendAntenna.transform.GetChild(0).gameObject), 3);
		// For writing the planet moves down to -29.66; after cancel or back it sits at -19.3.
		Assert.Equal(-29.66f, host.planet.transform.localPosition.y, 2);
		Assert.Same(planet.planetUi.transform, GameObject.Find("writingGroup(Clone)").transform.parent);
		Assert.NotNull(GameObject.Find("sendTutorial(Clone)"));
		Assert.Equal("21800", label("antennaMeterLabal3"));
		Assert.Equal(1952f, GameObject.FindWithTag("keybord").transform.localPosition.y);
	}

	[Fact]
	public void sendPostsTheNextNumberedVoiceAndListsItButNothingWrittenDoesNothing()
	{
		Host host = writing(30000);
		// The server already holds one Voice row; sending with nothing written must add none and
		// keep the screen open with the button enabled.
		host.Run("call keybord sendButton");
		host.Run("wait 2");
		Assert.Single(NCMBServer.Rows("Voice"));
		Assert.NotNull(GameObject.Find("writingGroup(Clone)"));
		Assert.True(GameObject.FindWithTag("keybord").GetComponent<keybordScript>().sendButtonEnabled);

		// These five presses store the text ば@あ; in the sent list it shows as ばあ, without the '@'.
		foreach (string key in new[] { "は", "tensho", "next", "next", "あ" }) host.Run("call keybord keybordPush " + key);
		host.Run("call keybord sendButton");
		host.Run("wait 2");
		NCMBObject sent = NCMBServer.Rows("Voice").Single(r => (int)r["number"] == 1);
		Assert.Equal("ば@あ", sent["voice"]);
		Assert.Equal(PlayerPrefs.GetInt("ID"), sent["id"]);
		Assert.Equal("ば@あ#", PlayerPrefs.GetString("SEND_VOICE"));
		Assert.Null(GameObject.Find("writingGroup(Clone)"));
		Assert.Equal(new[] { "ばあ" }, GameObject.FindGameObjectsWithTag("voice").Select(v => v.GetComponentInChildren<Text>().text));

		// The screen closes after a send, so the antenna is filled again for a second voice, which
		// gets number 2 and goes in front in SEND_VOICE.
		host.Run("call planet sendVoiceBack");
		host.Run("wait 1");
		host.Run("call planet sendAntennaButton true");
		host.Run("wait 6");
		host.Run("call planet sendAntennaButton false");
		host.Run("wait 1");
		host.Run("call keybord keybordPush う");
		host.Run("call keybord sendButton");
		host.Run("wait 2");
		Assert.Equal("う", NCMBServer.Rows("Voice").Single(r => (int)r["number"] == 2)["voice"]);
		Assert.Equal("う#ば@あ#", PlayerPrefs.GetString("SEND_VOICE"));
	}

	[Fact]
	public void cancelRefundsOnePointAndTheNextPressReopensWritingAtOnce()
	{
		Host host = writing();
		host.Run("call keybord keybordPush か");
		// Cancel gives the point back: SEND_ANTENNA_POINT returns to 21799 and money stays at 10.
		host.Run("call keybord cancelButton");
		host.Run("wait 1");
		Assert.Null(GameObject.Find("writingGroup(Clone)"));
		Assert.Equal("10", label("moneyLabel"));
		Assert.Equal("1", label("antennaMeterLabal3"));
		Assert.Equal(21799, PlayerPrefs.GetInt("SEND_ANTENNA_POINT"));
		Assert.Equal(-19.3f, host.planet.transform.localPosition.y, 2);

		// Because the point was refunded, the next press reopens writing within 0.6 s, with no
		// guide and an empty write space once cursor bars and spaces are trimmed.
		host.Run("call planet sendAntennaButton true");
		host.Run("call planet sendAntennaButton false");
		host.Run("wait 0.6");
		Assert.NotNull(GameObject.Find("writingGroup(Clone)"));
		Assert.Null(GameObject.Find("sendTutorial(Clone)"));
		Assert.Equal("", GameObject.FindWithTag("writeSpace").GetComponent<Text>().text.Trim('|', ' '));
	}

	[Fact]
	public void offlineOrFailingSendShowsTheErrorAndLetsSendAgain()
	{
		Host host = writing();
		host.Run("call keybord keybordPush な");
		keybordScript keys = GameObject.FindWithTag("keybord").GetComponent<keybordScript>();
		GameObject error = GameObject.FindWithTag("error");
		try
		{
			Application.internetReachability = NetworkReachability.NotReachable;
			host.Run("call keybord sendButton");
			host.Run("wait 1");
			Assert.StartsWith("えらー", error.GetComponent<Text>().text);
			Assert.Equal(new Vector3(480, 38, 0), error.transform.localPosition);
			Assert.True(keys.sendButtonEnabled);
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

			// After 5 s a failing server gives the same error at the same place; by now money
			// reads 9 and RECEPTION_POINT is still 0.
			host.Run("wait 5");
			NCMBServer.failing = true;
			host.Run("call keybord sendButton");
			host.Run("wait 1");
			Assert.Equal(new Vector3(480, 38, 0), error.transform.localPosition);
			Assert.True(keys.sendButtonEnabled);
			Assert.Equal("9", label("moneyLabel"));
			Assert.Equal(0, PlayerPrefs.GetInt("RECEPTION_POINT"));
		}
		finally
		{
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			NCMBServer.failing = false;
		}
		// Neither failure stored anything, so a retry with the text still written posts it as
		// number 1.
		Assert.Single(NCMBServer.Rows("Voice"));
		Assert.Equal("", PlayerPrefs.GetString("SEND_VOICE"));
		host.Run("call keybord sendButton");
		host.Run("wait 2");
		Assert.Equal("な", NCMBServer.Rows("Voice").Single(r => (int)r["number"] == 1)["voice"]);
	}

	[Fact]
	public void sentListOpensOnlyAfterTheUnlockWithPulsingWavesAndBackStopsThem()
	{
		// Without SEND_ANTENNA_LEVEL the sent list stays closed even with voices saved.
		Host host = Scene.start(Scene.savedFolder(() => PlayerPrefs.SetString("SEND_VOICE", "いち#に@さん#")));
		host.Run("call planet sendVoiceTransit");
		host.Run("wait 2");
		Assert.Empty(GameObject.FindGameObjectsWithTag("voice"));

		host = Scene.start(Scene.savedFolder(() =>
		{
			// Saved voices split at '#' and show without '@', so the list gets two entries: いち and
			// にさん.
			PlayerPrefs.SetString("SEND_VOICE", "いち#に@さん#");
			PlayerPrefs.SetInt("SEND_ANTENNA_LEVEL", 1);
		}));
		planetScript planet = host.planet.GetComponent<planetScript>();
		Transform wave = planet.wave[1].transform;
		host.Run("call planet startButton");
		host.Run("wait 2");
		host.Run("call planet sendVoiceTransit");
		host.Run("wait 1.2");
		Assert.Equal(new[] { "いち", "にさん" }, GameObject.FindGameObjectsWithTag("voice").Select(v => v.GetComponentInChildren<Text>().text));
		Assert.All(GameObject.FindGameObjectsWithTag("voice"), v => Assert.Same(planet.sendVoiceGroup.transform, v.transform.parent));
		// wave[1] pulses while the list is open: large at 1.2 s, down to 0.032 by 3.5 s and up
		// again by 4.2 s; after back it must hold still.
		Assert.InRange(wave.localScale.x, 1.5f, 5f);
		host.Run("wait 2.3");
		Assert.Equal(0.032f, wave.localScale.x, 3);
		host.Run("wait 0.7");
		Assert.InRange(wave.localScale.x, 0.5f, 5f);

		host.Run("click voiceButton(Clone) 1");
		host.Run("wait 6");
		Assert.Equal("に", label("mainText1"));
		host.Run("call planet sendVoiceBack");
		host.Run("wait 3");
		Assert.Empty(GameObject.FindGameObjectsWithTag("voice"));
		Assert.Equal(-19.3f, host.planet.transform.localPosition.y, 2);
		float rest = wave.localScale.x;
		host.Run("wait 4");
		Assert.Equal(rest, wave.localScale.x);
	}
}
