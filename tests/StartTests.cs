/*
 * Checks the scene's start: labels and prices from a saved state, the refund of surplus reception
 * points, the ID and clouds of a first run, the camera sizing by aspect2, and the start button's
 * slide with its first-run guide. Each test starts its own Scene. The scene loads either from a
 * savedFolder seeded by a callback or from a fresh folder. host.Run then drives waits, calls,
 * clicks and drags.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start from saved state, the title and the first-run guide.</summary>
public class StartTests
{
	static string label(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

	static Vector3 at(string name) { return GameObject.Find(name).transform.localPosition; }

	[Fact]
	public void savedStateShowsInLabelsAndPricesAndALaterRunGetsNoGuide()
	{
		// The money label shows MONEY2 (700), not MONEY (500).
		Host host = Scene.start(Scene.savedFolder(() =>
		{
			PlayerPrefs.SetInt("ID", 7);
			PlayerPrefs.SetInt("MONEY", 500);
			PlayerPrefs.SetInt("MONEY2", 700);
			PlayerPrefs.SetInt("LEVEL", 2);
			PlayerPrefs.SetInt("GREW_POINT", 100);
			PlayerPrefs.SetInt("SEND_ANTENNA_LEVEL", 1);
			PlayerPrefs.SetInt("SEND_ANTENNA_POINT", 800);
			PlayerPrefs.SetInt("ENEMY_LEVEL", 1);
			PlayerPrefs.SetInt("RADIOWAVE_LEVEL", 2);
		}));
		host.Run("wait 0.1");
		Assert.Equal("700", label("moneyLabel"));
		Assert.Equal("1100", label("antennaMeterLabal0"));
		Assert.Equal("", label("antennaMeterLabal1"));
		Assert.Equal("21000", label("antennaMeterLabal3"));
		// Robot tier 2 costs 290, as in the shop tests; radio level 3 costs 1000.
		Assert.Equal("290", label("itemPriceText0"));
		Assert.Equal("1000", label("itemPriceText1"));
		// At antenna level 1, part 1 is shown (alpha 1) and part 2 hidden (alpha 0).
		Assert.Equal(1f, GameObject.Find("antennaParts1").GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(0f, GameObject.Find("antennaParts2").GetComponent<SpriteRenderer>().color.a);

		host.Run("call planet startButton");
		host.Run("wait 2");
		// With an ID already saved, no guide circle exists two seconds after start, and the ID
		// stays 7.
		Assert.Null(GameObject.Find("tutorialCircle(Clone)"));
		Assert.Equal(7, PlayerPrefs.GetInt("ID"));
	}

	[Fact]
	public void receptionPointsOverTheNeedAreRefundedToOneShort()
	{
		// The 45 saved reception points are cut to 39. The 6 removed go to money: 500 + 6 = 506,
		// also saved as MONEY2. Meter 1 then shows 1.
		Host host = Scene.start(Scene.savedFolder(() =>
		{
			PlayerPrefs.SetInt("ID", 7);
			PlayerPrefs.SetInt("MONEY", 500);
			PlayerPrefs.SetInt("LEVEL", 1);
			PlayerPrefs.SetInt("ANTENNA_CONDITION", 1);
			PlayerPrefs.SetInt("RECEPTION_POINT", 45);
		}));
		host.Run("wait 0.1");
		Assert.Equal("506", label("moneyLabel"));
		Assert.Equal("1", label("antennaMeterLabal1"));
		Assert.Equal("", label("antennaMeterLabal0"));
		Assert.Equal(39, PlayerPrefs.GetInt("RECEPTION_POINT"));
		Assert.Equal(506, PlayerPrefs.GetInt("MONEY2"));
	}

	[Fact]
	public void firstRunSavesAnIdAndCloudsRingThePlanetAndTurn()
	{
		// On a fresh folder, the ID is written to PlayerPrefs.json during start, before any wait.
		string folder = Scene.freshFolder();
		Host host = Scene.start(folder);
		Assert.Contains("\"ID\"", System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "PlayerPrefs.json")));
		Assert.NotEqual(-1, PlayerPrefs.GetInt("ID", -1));

		host.Run("wait 0.1");
		cloudKeepMove[] clouds = host.planet.GetComponentsInChildren<cloudKeepMove>();
		// the turn so far, unwrapped: a cloud just short of 360 may already have passed it
		float[] angles = clouds.Select(c => c.rotate).OrderBy(a => a).ToArray();
		// There are between 30 and 52 clouds. The sorted angles run from near 0 to near 360 with
		// gaps of 6.9–12.1 degrees, so the clouds ring the planet.
		Assert.InRange(clouds.Length, 30, 52);
		Assert.InRange(angles.First(), 0f, 3f);
		Assert.InRange(angles.Last(), 345f, 361f);
		Assert.All(angles.Zip(angles.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 6.9f, 12.1f));
		float[] before = clouds.Select(c => c.rotate).ToArray();
		host.Run("wait 1");
		// One second later each cloud's rotate has grown by about 1 to 2.
		Assert.All(clouds.Select((c, i) => c.rotate - before[i]), turn => Assert.InRange(turn, 0.95f, 2.05f));
	}

	[Fact]
	public void aspect2SizesTheCameraFromTheAspectAndLeavesTheCameraAt16by9()
	{
		// At 1024x768 the orthographic size is 6.664. The finally restores 1280x720 even if an
		// assert fails.
		Screen.SetResolution(1024, 768, false);
		try
		{
			Host host = Scene.start();
			host.Run("wait 0.1");
			Assert.Equal(6.664f, Camera.main.orthographicSize, 3);
			Assert.NotNull(Camera.main.GetComponent<aspect2>());
		}
		finally { Screen.SetResolution(1280, 720, false); }
		// Two frames after the switch back to 1280x720, the size is 4.819 and aspect2 is gone,
		// while a MainCamera-tagged object remains.
		PlayerLoop.Frame();
		PlayerLoop.Frame();
		Assert.Equal(4.819f, Camera.main.orthographicSize, 3);
		Assert.Null(Camera.main.GetComponent<aspect2>());
		Assert.NotNull(GameObject.FindWithTag("MainCamera"));
	}

	[Fact]
	public void startButtonSlidesToThePlanetAndTheFirstRunGuideFollowsTheTurnsUntil10Money()
	{
		Host host = Scene.start();
		planetScript planet = host.planet.GetComponent<planetScript>();
		host.Run("call planet startButton");
		// The Stage object exists 0.4 s after the press and is gone at 0.8 s. By then the planet
		// sits at y -19.3, the back at the origin and the UI at -1390.
		host.Run("wait 0.4");
		Assert.NotNull(GameObject.FindWithTag("Stage"));
		host.Run("wait 0.4");
		Assert.Null(GameObject.FindWithTag("Stage"));
		Assert.Equal(new Vector3(0, -19.3f, 0), host.planet.transform.localPosition);
		Assert.Equal(Vector3.zero, planet.back.transform.localPosition);
		Assert.Equal(-1390f, planet.planetUi.transform.localPosition.y);

		host.Run("wait 0.5");
		// The guide circle appears at (-594, -226). Each page change in steps moves it to the
		// listed x within a second; after page 1 it sits at y 1500.
		Assert.Equal(new Vector3(-594, -226, 0), at("tutorialCircle(Clone)"));
		(string page, float x)[] steps = { ("3", -594), ("2", 594), ("3", 594), ("0", 594), ("1", 0) };
		foreach ((string page, float x) in steps)
		{
			host.Run("call planet transit " + page);
			host.Run("wait 1");
			Assert.Equal(x, at("tutorialCircle(Clone)").x);
		}
		Assert.Equal(1500f, at("tutorialCircle(Clone)").y);
		host.Run("wait 1");
		// The guide frame sits at y 100 and moves to -250 after the two drags.
		Assert.Equal(100f, at("tutorialFrame(Clone)").y);
		host.Run("drag 500 500 700 500");
		host.Run("drag 700 500 400 500");
		host.Run("wait 2");
		Assert.Equal(-250f, at("tutorialFrame(Clone)").y);

		// Adding 9 money keeps the frame. The tenth coin removes both the frame and the circle
		// within five seconds.
		planet.money += 9;
		host.Run("wait 5");
		Assert.NotNull(GameObject.Find("tutorialFrame(Clone)"));
		planet.money += 1;
		host.Run("wait 5");
		Assert.Null(GameObject.Find("tutorialFrame(Clone)"));
		Assert.Null(GameObject.Find("tutorialCircle(Clone)"));
	}
}
