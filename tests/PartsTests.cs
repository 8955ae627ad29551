using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Parts land, a tap flings one and it pays; the money label and MONEY2 follow.</summary>
public class PartsTests
{
	static GameObject[] landed() { return GameObject.FindGameObjectsWithTag("dropParts"); }

	[Fact]
	public void tapOnLandedPartFlingsItAndPaysWithinThreeSeconds()
	{
		Host host = Scene.onPage1();
		planetScript planet = host.planet.GetComponent<planetScript>();
		for (int s = 0; s < 60 && planet.dropPartsLength == 0; s++) host.Run("wait 1");
		GameObject[] before = landed();
		GameObject part = before[0];
		Vector3 at = Camera.main.WorldToScreenPoint(part.transform.position);
		int money = planet.money;

		host.Run(FormattableString.Invariant($"tap {at.x} {at.y}"));
		Assert.Equal("Finish", part.tag);
		int flung = before.Count(p => p.tag == "Finish");
		Assert.InRange(flung, 1, before.Length);
		Assert.Equal(money, planet.money);
		Assert.True(part.transform.localPosition.y > 11.4f);

		host.Run("wait 3");
		Assert.False(part);
		Assert.Equal(money + flung, planet.money);
		Assert.Equal(planet.money.ToString(), planet.moneyLabel.text);
		Assert.Equal(planet.money, PlayerPrefs.GetInt("MONEY2"));
	}

	[Fact]
	public void bandPaysAtOnceOtherwiseThreeSecondsAndOver200LandedTheSurplusGoes()
	{
		// an hour away: the start drops as many parts as fit, 200
		Host host = Scene.onPage1(() => PlayerPrefs.SetString("PAUSE_TIME", UnbiasedTime.Instance.Now().AddHours(-1).ToString()));
		planetScript planet = host.planet.GetComponent<planetScript>();
		host.Run("wait 3");
		Assert.Equal(200, planet.dropPartsLength);
		Assert.Equal(200, landed().Length);
		Assert.Equal(0, planet.money);

		// picked at 50 degrees, it is flung into the 60..100 band and pays there, before 3 s
		GameObject near = landed()[0];
		near.transform.parent.localRotation = Quaternion.Euler(0, 0, 50);
		near.GetComponentInParent<dropPartsScript>().getParts();
		PlayerLoop.Run(0.5f);
		Assert.False(near);
		Assert.Equal(1, planet.money);
		Assert.Equal("1", planet.moneyLabel.text);

		// flung where it never reaches the band: paid once, 3 s after the pick
		GameObject far = landed()[0];
		far.transform.parent.localRotation = Quaternion.Euler(0, 0, 180);
		dropPartsScript script = far.GetComponentInParent<dropPartsScript>();
		int count = planet.dropPartsLength;
		script.getParts();
		script.getParts();
		Assert.Equal(count - 1, planet.dropPartsLength);
		PlayerLoop.Run(2.9f);
		Assert.Equal(1, planet.money);
		PlayerLoop.Run(0.2f);
		Assert.False(far);
		Assert.Equal(2, planet.money);
		Assert.Equal(2, PlayerPrefs.GetInt("MONEY2"));

		// robots keep dropping: each surplus is removed the next frame
		int over = 0;
		for (int f = 0; f < 60 * 40; f++)
		{
			PlayerLoop.Frame();
			if (planet.dropPartsLength > 200) over++;
			Assert.InRange(planet.dropPartsLength, 190, 205);
		}
		Assert.InRange(over, 1, 60 * 40 / 10);
		host.Run("key F1");
		host.Run("wait 3");
		Assert.InRange(planet.dropPartsLength, 190, 200);
		Assert.Equal(planet.dropPartsLength, landed().Length);
	}
}
