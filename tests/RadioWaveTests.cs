/*
 * Exercises the radio-wave boost started by radioWaveButton: the giant robot7 it brings, the
 * damage boost, the ten-minute recharge shown on antennaMeterLabal2 and the reward-video offer
 * that can end the recharge early. started saves an ID and any NAME=value pairs as ints before the
 * host starts. PlayerLoop.AdvanceClock jumps the clock forward, and a short wait afterwards lets
 * the label and meter catch up.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The radio-wave boost, its recharge and the reward-video offer.</summary>
public class RadioWaveTests
{
	static string label() { return GameObject.Find("antennaMeterLabal2").GetComponent<Text>().text; }
	static float alpha(string name) { return GameObject.Find(name).GetComponent<CanvasGroup>().alpha; }
	static Host started(params string[] keys)
	{
		// Each key is split at '='; a value that is not an int makes int.Parse throw before the
		// host starts.
		return Scene.start(Scene.savedFolder(() => { PlayerPrefs.SetInt("ID", 1); foreach (string k in keys) PlayerPrefs.SetInt(k.Split('=')[0], int.Parse(k.Split('=')[1])); }));
	}

	[Fact]
	public void waveSpawnsTheGiantAndBoostsTheFightThenRechargesForTenMinutes()
	{
		Host host = started("RADIOWAVE_LEVEL=1", "ROBOT7_LIFE=12345");
		planetScript planet = host.planet.GetComponent<planetScript>();
		// Reachability is set before the boost and put back in finally so that later tests start
		// online.
		Application.internetReachability = NetworkReachability.NotReachable;
		try
		{
			host.Run("wait 1");
			Assert.Equal(1f, alpha("radioWaveIcon"));
			host.Run("call planet radioWaveButton");
			host.Run("wait 1");
			// One second in the label reads 00:25; it reaches 00:00 after 24 more seconds and the
			// boost ends one second after that.
			Assert.Equal("00:25", label());
			Assert.True(planet.song);
			robot7 giant = Assert.Single(Object.FindObjectsOfType<robot7>());
			Assert.InRange(giant.life, 1, 12345);
			Assert.Equal(90, giant.damageValue);
			// a robot1 spawned in the last frame has not had its first Update yet
			Assert.All(Object.FindObjectsOfType<robot1>().Where(r => Scene.field<Slider>(r, "lifeMeter") != null), r => Assert.Equal(6, r.damageValue));
			host.Run("wait 2");
			Assert.InRange(GameObject.Find("wave0").transform.localScale.x, 1.5f, 15f);
			host.Run("wait 23");
			Assert.Equal("00:00", label());
			host.Run("wait 1");
			Assert.Empty(Object.FindObjectsOfType<robot7>());
			Assert.False(planet.song);
			Assert.InRange(PlayerPrefs.GetInt("ROBOT7_LIFE"), 1, 12345);
			Assert.StartsWith("09:5", label());
			// Each AdvanceClock(300) moves five minutes: 09:5x becomes 04:5x with the fill part
			// way up, then after ten minutes in all the label empties and the fill is back at
			// -129.3.
			PlayerLoop.AdvanceClock(300);
			host.Run("wait 1");
			Assert.StartsWith("04:5", label());
			Assert.InRange(GameObject.Find("antennaMeterFill2").transform.localPosition.y, -245f, -235f);
			PlayerLoop.AdvanceClock(300);
			host.Run("wait 2");
			Assert.Equal("", label());
			Assert.Equal(1f, alpha("radioWaveIcon"));
			Assert.Equal(-129.3f, GameObject.Find("antennaMeterFill2").transform.localPosition.y, 2);
		}
		finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	[Fact]
	public void watchedRewardVideoCompletesTheChargeAtOnce()
	{
		Host host = started();
		host.Run("call planet radioWaveButton");
		host.Run("wait 23");
		// With no offers yet, the offer replaces the radio-wave icon at 23 s; pressing the button
		// accepts it and the charge is full three seconds later.
		Assert.Equal(1f, alpha("rewardIcon"));
		Assert.Equal(0f, alpha("radioWaveIcon"));
		host.Run("call planet radioWaveButton");
		Assert.Equal(0f, alpha("rewardIcon"));
		host.Run("wait 3");
		Assert.Equal("", label());
		Assert.Equal(1f, alpha("radioWaveIcon"));
		host.Run("call planet radioWaveButton");
		host.Run("wait 1");
		// Without a saved RADIOWAVE_LEVEL the run is shorter than at level 1: 00:20 one second in,
		// against 00:25.
		Assert.Equal("00:20", label());
	}

	[Fact]
	public void offerChanceFallsWithOffersInARowAndAdRemovalRechargesAtOnce()
	{
		// No offer yet: chance 1. Left unwatched for 16 s, the normal recharge runs.
		Host host = started();
		planetScript planet = host.planet.GetComponent<planetScript>();
		host.Run("call planet radioWaveButton");
		host.Run("wait 23");
		Assert.Equal(1f, alpha("rewardIcon"));
		host.Run("wait 17");
		Assert.Equal(0f, alpha("rewardIcon"));
		Assert.StartsWith("09:4", label());
		Assert.Equal(0, Scene.field<int>(planet, "adsCount"));
		// After four offers in a row the chance is 1 - 1.2: none, straight to the recharge.
		typeof(planetScript).GetField("adsCount", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(planet, 4);
		PlayerLoop.AdvanceClock(600);
		host.Run("wait 2");
		host.Run("call planet radioWaveButton");
		host.Run("wait 23");
		Assert.Equal(0f, alpha("rewardIcon"));
		Assert.StartsWith("09:5", label());
		Assert.Equal(0, Scene.field<int>(planet, "adsCount"));

		// With ad removal (saved) the offer becomes a full charge at once.
		host = started("ADSLESS=1");
		host.Run("call planet radioWaveButton");
		host.Run("wait 23");
		Assert.Equal("", label());
		Assert.Equal(1f, alpha("radioWaveIcon"));
		// With ADSLESS the charge is full at 23 s with no offer shown, and adsCount still counts
		// one.
		Assert.Equal(1, Scene.field<int>(host.planet.GetComponent<planetScript>(), "adsCount"));
	}
}
