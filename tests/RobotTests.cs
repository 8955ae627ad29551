/*
 * Runs the robot fight on page 1 frame by frame through PlayerLoop.Frame and PlayerLoop.Run,
 * reading results from tags, components and private fields. create calls planetScript's private
 * robotCreate by reflection with a zero-based index, so 3, 4 and 6 give the robot 4, robot 5 and
 * robot 7 that the tests' comments name. hits and lostAfterLeaving plant bare enemyClass targets
 * with a tagged trigger body to time the damage from robot 7's area and robot 4's beam. Tests that
 * rely on random draws seed UnityEngine.Random first, because the game and the tests share it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Robots spawn, fight, break into parts; robot 7 and writing mode.</summary>
public class RobotTests
{
	/// <summary>
	/// Mathf.DeltaAngle(0, z) maps the 0..360 euler angle to -180..180, so a robot just left of the
	/// top reads as a small negative angle rather than near 360.
	/// </summary>
	static float angle(GameObject robot) { return Mathf.DeltaAngle(0, robot.transform.localEulerAngles.z); }

	static int meters() { return UnityEngine.Object.FindObjectsOfType<Slider>().Count(s => s.gameObject.name == "lifeMeter(Clone)"); }

	static GameObject create(planetScript planet, int index)
	{
		return (GameObject)typeof(planetScript).GetMethod("robotCreate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(planet, new object[] { index });
	}

	[Fact]
	public void spawnedRobot1PairFightsUntilOneBreaksAndItsPartsLand()
	{
		Host host = Scene.onPage1();
		planetScript planet = host.planet.GetComponent<planetScript>();
		host.Run("wait 5");
		GameObject[] pair = GameObject.FindGameObjectsWithTag("robot1");
		Assert.True(pair.Length >= 2);
		Assert.All(pair, r => Assert.InRange(angle(r), -40.5f, 40.5f));
		Assert.Equal(pair.Length, meters());
		Assert.Empty(GameObject.FindGameObjectsWithTag("robot2"));

		robot1 a = pair[0].GetComponent<robot1>(), b = pair[1].GetComponent<robot1>();
		// lowest only needs to start above 0; a destroyed robot tests false, so the loop stops at
		// the first break or after 3600 frames, one minute at 60 frames a second.
		float lowest = 10;
		int frames = 0;
		while (a && b && frames++ < 60 * 60)
		{
			PlayerLoop.Frame();
			lowest = Math.Min(lowest, Math.Min(a.life, b.life));
		}
		Assert.True(!a || !b, "one of the pair broke");
		Assert.True(lowest <= 0);
		Assert.Equal(GameObject.FindGameObjectsWithTag("robot1").Length, meters());

		host.Run("wait 3");
		Assert.True(planet.dropPartsLength >= 1);
		GameObject[] landed = GameObject.FindGameObjectsWithTag("dropParts");
		Assert.Equal(planet.dropPartsLength, landed.Length);
		// 11.4..12.8, and a part just landed bounces once by up to 1 * 1 / (2 * 7) = 0.07
		Assert.All(landed, p => Assert.InRange(p.transform.localPosition.y, 11.38f, 12.88f));
		Assert.All(landed, p => Assert.StartsWith("dig_item1_", p.GetComponent<SpriteRenderer>().sprite.name));
	}

	[Fact]
	public void writingModeStopsAllButRobot7WhichKeepsItsLifeAndBreaksIntoMoneyAndParts()
	{
		Host host = Scene.onPage1(() => PlayerPrefs.SetInt("ROBOT7_LIFE", 1234));
		planetScript planet = host.planet.GetComponent<planetScript>();
		host.Run("wait 4");
		host.Run("key F1");
		Assert.True(planet.writing);
		host.Run("wait 2");
		GameObject[] small = GameObject.FindGameObjectsWithTag("robot1");
		float[] at = small.Select(angle).ToArray();
		// Index 6 creates robot 7, which must take its life from the 1234 saved in ROBOT7_LIFE.
		robot7 big = create(planet, 6).GetComponent<robot7>();
		host.Run("wait 0.5");
		Assert.Equal(1234f, big.life, 0);
		float bigAt = angle(big.gameObject);
		host.Run("wait 8");
		Assert.Equal(at, small.Select(angle).ToArray());
		Assert.Equal(small, GameObject.FindGameObjectsWithTag("robot1"));
		Assert.NotEqual(bigAt, angle(big.gameObject));

		// faded out alive: its life is kept, rounded up
		big.life = 777.5f;
		// Fading out with 777.5 life left saves 778, showing that the kept life is rounded up.
		big.removeRobot();
		host.Run("wait 1.2");
		Assert.False(big);
		Assert.Equal(778, PlayerPrefs.GetInt("ROBOT7_LIFE"));

		big = create(planet, 6).GetComponent<robot7>();
		host.Run("wait 0.5");
		Assert.Equal(778f, big.life, 0);
		int money = planet.money, parts = UnityEngine.Object.FindObjectsOfType<dropPartsScript>().Length;
		// Dropping life to 0 breaks it rather than fading it, which is the path that pays money
		// and parts and clears ROBOT7_LIFE.
		big.life = 0;
		host.Run("wait 0.4");
		Assert.InRange(planet.money - money, 25000, 34999);
		Assert.Equal(parts + 100, UnityEngine.Object.FindObjectsOfType<dropPartsScript>().Length);
		Assert.Equal(planet.money.ToString(), planet.moneyLabel.text);
		Assert.Equal(planet.money, PlayerPrefs.GetInt("MONEY2"));
		Assert.Equal(0, PlayerPrefs.GetInt("ROBOT7_LIFE"));
		host.Run("wait 1.2");
		Assert.False(big);
	}

	/// <summary>Times a bare target (life 300, a body tagged robot, no rival tag) kept at the attacker's angle plus offset loses damage.</summary>
	static List<float> hits(GameObject attacker, float offset, float damage, int frames)
	{
		GameObject root = new GameObject("target"), body = new GameObject("body");
		root.transform.SetParent(GameObject.FindWithTag("robotGroup").transform, false);
		enemyClass target = root.AddComponent<enemyClass>();
		target.life = 300;
		body.tag = "robot";
		body.transform.SetParent(root.transform, false);
		body.transform.localPosition = new Vector3(0, 12.8f, 0);
		CircleCollider2D c = body.AddComponent<CircleCollider2D>();
		c.radius = 0.4f;
		c.isTrigger = true;
		List<float> at = new List<float>();
		float life = 300;
		for (int f = 0; f < frames; f++)
		{
			// The rotation is set again before every frame because the attacker may move;
			// afterwards any drop in the target's life must equal damage, and its time is
			// recorded.
			root.transform.localRotation = Quaternion.Euler(0, 0, attacker.transform.localEulerAngles.z + offset);
			PlayerLoop.Frame();
			if (target.life < life) { at.Add(Time.time); Assert.Equal(damage, life - target.life, 0); life = target.life; }
		}
		// Destroy takes effect at the end of a frame, so one more frame runs to remove the target
		// before returning.
		UnityEngine.Object.Destroy(root);
		PlayerLoop.Frame();
		return at;
	}

	[Fact]
	public void beamHitsEveryTenthAndRobot7AreaEveryFifthSecond()
	{
		// a fixed draw: the beam faces the target only while robot 4's rival keeps it turned that way
		UnityEngine.Random.InitState(7);
		Host host = Scene.onPage1();
		planetScript planet = host.planet.GetComponent<planetScript>();
		GameObject big = create(planet, 6);
		// At offset 0 with damage 30 over 61 frames, just over a second, the area lands 5 or 6
		// hits about 0.2 s apart.
		List<float> area = hits(big, 0, 30, 61);
		Assert.InRange(area.Count, 5, 6);
		Assert.All(area.Skip(1).Zip(area, (later, earlier) => later - earlier), d => Assert.InRange(d, 0.19f, 0.22f));
		UnityEngine.Object.Destroy(big);
		PlayerLoop.Frame();

		// robot 4 opens its beam 2 s in, towards its body's right, about 6 units long
		float start = Time.time;
		// Robot 4 at offset -28 with damage 3 over 4 s: its first hit comes 2 to 2.4 s in, then
		// about every 0.1 s, so 15 to 21 hits fit.
		List<float> beam = hits(create(planet, 3), -28, 3, 60 * 4);
		Assert.InRange(beam.Count, 15, 21);
		Assert.InRange(beam[0] - start, 2f, 2.4f);
		Assert.All(beam.Skip(1).Zip(beam, (later, earlier) => later - earlier), d => Assert.InRange(d, 0.09f, 0.12f));
	}

	/// <summary>A bare target (life 300, a body tagged robot at bodyAt) under parent.</summary>
	static enemyClass bare(Transform parent, Vector3 bodyAt)
	{
		GameObject root = new GameObject("target"), body = new GameObject("body");
		root.transform.SetParent(parent, false);
		enemyClass target = root.AddComponent<enemyClass>();
		target.life = 300;
		body.tag = "robot";
		body.transform.SetParent(root.transform, false);
		body.transform.localPosition = bodyAt;
		CircleCollider2D c = body.AddComponent<CircleCollider2D>();
		c.radius = 0.4f;
		c.isTrigger = true;
		return target;
	}

	/// <summary>Life a target loses in the second after it leaves the attacker's trigger, just after a hit, while another takes its slot the next frame (with back set, it comes back itself instead).</summary>
	static float lostAfterLeaving(Transform attacker, Vector3 inside, bool back = false)
	{
		Vector3 away = new Vector3(0, 100, 0);
		enemyClass left = bare(attacker, inside), next = bare(attacker, inside);
		next.transform.localPosition = away;
		PlayerLoop.Run(0.5f);
		float life = left.life;
		// Waiting for a fresh drop makes left leave right after a hit, at the start of a damage
		// interval.
		for (int f = 0; f < 60 && left.life == life; f++) PlayerLoop.Frame();
		Assert.True(left.life < life);
		left.transform.localPosition = away;
		PlayerLoop.Frame();
		(back ? left : next).transform.localPosition = Vector3.zero;
		PlayerLoop.Frame();
		life = left.life;
		PlayerLoop.Run(1);
		Assert.True(back || next.life < 300);
		return life - left.life;
	}

	[Fact]
	public void beamAndRobot7AreaStopHittingARobotThatLeft()
	{
		// fixed draws here and below: the game's Random is shared with the tests that follow
		UnityEngine.Random.InitState(7);
		Host host = Scene.onPage1();
		GameObject beam = new GameObject("beam");
		beam.transform.position = new Vector3(500, 0, 0);
		CircleCollider2D c = beam.AddComponent<CircleCollider2D>();
		c.radius = 1;
		c.isTrigger = true;
		beam.AddComponent<robot4Beam>().me = beam;
		Assert.Equal(0f, lostAfterLeaving(beam.transform, Vector3.zero));
		// one loop of 3 every 0.1 s, not a second one beside it
		Assert.InRange(lostAfterLeaving(beam.transform, Vector3.zero, true), 27f, 33f);

		// robot 7 kept away from the fight
		GameObject big = create(host.planet.GetComponent<planetScript>(), 6);
		// Robot 7 is moved to x -500 so only the planted targets are in its area; 120 to 150 is 4
		// to 5 hits of 30.
		big.transform.localPosition = new Vector3(-500, 0, 0);
		Assert.Equal(0f, lostAfterLeaving(big.transform, new Vector3(0, 12.8f, 0)));
		Assert.InRange(lostAfterLeaving(big.transform, new Vector3(0, 12.8f, 0), true), 120f, 150f);
	}

	[Fact]
	public void beamDealsItsThreeAgainAfterTheSongAndMissilesKeepToTheirTopSpeed()
	{
		UnityEngine.Random.InitState(7);
		Host host = Scene.onPage1();
		planetScript planet = host.planet.GetComponent<planetScript>();
		robot4Beam beam = create(planet, 3).GetComponentInChildren<robot4Beam>();
		host.Run("wait 0.2");
		// Setting song by hand triples the beam's damage to 9, and clearing it must bring it back
		// to 3.
		planet.song = true;
		host.Run("wait 0.2");
		Assert.Equal(9, beam.damageValue);
		planet.song = false;
		host.Run("wait 0.2");
		Assert.Equal(3, beam.damageValue);

		// Index 4 creates robot 5; its missiles' private speed is sampled every frame for 10 s,
		// and the fastest seen must be exactly 1.5.
		create(planet, 4);
		float fastest = 0;
		for (int f = 0; f < 60 * 10; f++)
		{
			PlayerLoop.Frame();
			foreach (missileScript m in UnityEngine.Object.FindObjectsOfType<missileScript>())
				fastest = Math.Max(fastest, Scene.field<float>(m, "speed"));
		}
		Assert.Equal(1.5f, fastest);
	}

	[Fact]
	public void missilesFlyBeforeTheyExplodeOnRobotsOrThePlanet()
	{
		// a robot 5 among the robot 1s
		Host host = Scene.onPage1();
		create(host.planet.GetComponent<planetScript>(), 4);
		// Missiles are keyed by reference, so Unity's own equality for destroyed objects plays no
		// part in the lookups.
		Dictionary<missileScript, float> born = new Dictionary<missileScript, float>(ReferenceEqualityComparer.Instance);
		Dictionary<missileScript, float> ages = new Dictionary<missileScript, float>(ReferenceEqualityComparer.Instance);
		for (int f = 0; f < 60 * 20; f++)
		{
			PlayerLoop.Frame();
			foreach (missileScript m in UnityEngine.Object.FindObjectsOfType<missileScript>())
				if (!born.ContainsKey(m)) born[m] = Time.time;
			foreach (missileScript m in born.Keys.Where(m => !ages.ContainsKey(m)).ToList())
				if (!m || !Scene.field<bool>(m, "run")) ages[m] = Time.time - born[m];
		}
		Assert.True(ages.Count >= 20);
		Assert.All(ages.Values, a => Assert.InRange(a, 0.05f, 4.2f));
		Assert.Contains(ages.Values, a => a < 3.9f);
	}

	[Fact]
	public void creatureWalksWithin25DegreesAndPauses()
	{
		Host host = Scene.onPage1();
		Transform me = GameObject.Find("me").transform;
		for (int s = 0; s < 90 && Mathf.Abs(angle(me.gameObject)) > 25; s++) host.Run("wait 1");
		float last = angle(me.gameObject), longest = 0, still = 0;
		for (int f = 0; f < 60 * 60; f++)
		{
			PlayerLoop.Frame();
			float now = angle(me.gameObject);
			Assert.InRange(now, -25.5f, 25.5f);
			// still adds up time while the angle is unchanged and resets on any move; the longest
			// such stretch must exceed 0.5 s.
			still = now == last ? still + Time.deltaTime : 0;
			longest = Math.Max(longest, still);
			last = now;
		}
		Assert.True(longest > 0.5f, "it paused");
	}
}
