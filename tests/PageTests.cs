/*
 * Drives the planet scene through the host's scripted commands to check page turns, the music
 * swap, writing mode and turning the planet by drag and flick. Each test begins with started,
 * which saves an ID as a previous run would, presses start and waits a second so the title is
 * gone. The planet's z rotation, read through z, measures both page turns and hand turns.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

/// <summary>Pages, writing mode and turning the planet by hand.</summary>
public class PageTests
{
	/// <summary>A later run (no guide) with the title gone.</summary>
	static Host started(out planetScript planet)
	{
		Host host = Scene.start(Scene.savedFolder(() => PlayerPrefs.SetInt("ID", 7)));
		planet = host.planet.GetComponent<planetScript>();
		host.Run("call planet startButton");
		host.Run("wait 1");
		return host;
	}

	static float z(planetScript planet) { return planet.transform.localEulerAngles.z; }

	[Fact]
	public void transitTurnsToThePageSwapsTheMusicAndADragInTheSkyTurnsThePlanet()
	{
		Host host = started(out planetScript planet);
		host.Run("call planet transit 1");
		host.Run("wait 0.25");
		Assert.InRange(z(planet), 1f, 89f);
		host.Run("wait 0.5");
		Assert.Equal(90f, z(planet), 3);
		Assert.Equal(90f, planet.planetUi.transform.localEulerAngles.z, 3);
		Assert.Equal("bgm1", planet.bgmPlayer.clip.name);
		Assert.True(planet.bgmPlayer.isPlaying);

		host.Run("drag 400 500 600 500");
		// 5 * 200 * 2 * 4.819 * 1280 / 720 / 1280 comes to about 13.39, so the 200-pixel drag to
		// the right leaves the planet near 76.6 degrees.
		Assert.Equal(90f - 5 * 200 * 2 * 4.819f * 1280 / 720 / 1280, z(planet), 1);
		float released = z(planet);
		// The 400-pixel leftward flick keeps turning the planet after release: at least 24 degrees
		// gained by the next reading, settling 36 degrees past the released angle 0.5 s later.
		host.Run("flick 640 500 240 500");
		float flicked = z(planet);
		host.Run("wait 0.5");
		Assert.InRange(flicked, released + 24, z(planet) - 1);
		Assert.Equal(released + 36, z(planet), 0);
	}

	[Fact]
	public void theTurnStaysWithin60And120AndOnlyOnPage1InTheSky()
	{
		Host host = started(out planetScript planet);
		host.Run("drag 400 500 600 500");
		Assert.Equal(0f, z(planet));
		host.Run("call planet transit 1");
		host.Run("wait 1");
		host.Run("drag 400 100 600 100");
		Assert.Equal(90f, z(planet), 3);
		// A 1000-pixel drag would carry it far past 60; it is held just above that lower limit
		// instead.
		host.Run("drag 200 500 1200 500");
		Assert.InRange(z(planet), 60f, 64f);
		host.Run("flick 200 500 600 500");
		host.Run("wait 0.5");
		Assert.Equal(60f, z(planet), 3);
		host.Run("flick 800 500 0 500");
		host.Run("wait 0.5");
		Assert.Equal(120f, z(planet), 3);
	}

	[Fact]
	public void leavingPage1StopsTheRobotsUntilTheReturnGrantsTheWritingTimeDrops()
	{
		Host host = started(out planetScript planet);
		host.Run("call planet transit 2");
		host.Run("wait 1");
		Assert.False(planet.writing);
		// Leaving page 1, for page 0 here and for page 2 later, is what switches writing on;
		// returning to page 1 switches it off.
		host.Run("call planet transit 1");
		host.Run("wait 6");
		host.Run("call planet transit 0");
		host.Run("wait 2");
		Assert.True(planet.writing);
		Assert.Equal("bgm0", planet.bgmPlayer.clip.name);
		// The creature (meScript) walks on; the robots stand still.
		enemyClass[] robots = Object.FindObjectsOfType<enemyClass>().Where(r => !(r is meScript)).ToArray();
		Assert.NotEmpty(robots);
		// The angles are recorded so the 30 s wait can show that no robot moved, broke or was
		// added.
		float[] angles = robots.Select(r => r.transform.localEulerAngles.z).ToArray();
		host.Run("wait 30");
		Assert.Equal(robots.Length + 1, Object.FindObjectsOfType<enemyClass>().Length);
		Assert.Equal(angles, robots.Select(r => r.transform.localEulerAngles.z).ToArray());
		int parts = Object.FindObjectsOfType<dropPartsScript>().Length;
		host.Run("call planet transit 1");
		Assert.False(planet.writing);
		// 31.5 s of tier 1 at one robot per 3 s, 2.5 parts each, a third granted: 8 parts.
		Assert.Equal(parts + 8, Object.FindObjectsOfType<dropPartsScript>().Length);

		host.Run("call planet transit 2");
		host.Run("wait 1");
		Assert.True(planet.writing);
	}

	[Fact]
	public void everyThirdReturnToPage0ShowsTheInterstitialButNotDuringTheGuide()
	{
		Host host = started(out planetScript planet);
		int shown = InterstitialAd.shownTotal;
		// The first return shows the ad, the second and third do not, and the fourth shows the
		// next one.
		int[] expected = { 1, 1, 1, 2 };
		foreach (int count in expected)
		{
			host.Run("call planet transit 1");
			host.Run("wait 1");
			host.Run("call planet transit 0");
			host.Run("wait 1.5");
			Assert.Equal(shown + count, InterstitialAd.shownTotal);
		}

		// A fresh folder with no saved ID is a first run with the guide, where returning to page 0
		// must not add to the total.
		host = Scene.start();
		host.Run("call planet startButton");
		host.Run("call planet transit 0");
		host.Run("wait 1.5");
		Assert.Equal(shown + 2, InterstitialAd.shownTotal);
	}
}
