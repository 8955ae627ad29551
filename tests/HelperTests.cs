using UnityEngine;
using Xunit;

/// <summary>publicAction's helpers on the player loop.</summary>
public class HelperTests
{
	[Fact]
	public void movesFadesAndTurnsReachTheirEndValuesAndZeroDurationSnaps()
	{
		Host host = Scene.start();
		planetScript planet = host.planet.GetComponent<planetScript>();
		GameObject a = new GameObject("a"), b = new GameObject("b"), c = new GameObject("c");
		planet.moveTo(a, 3, 4, 0.5f);
		planet.fade(b, 1, 0.25f, 0.5f);
		planet.rotateBy(c, 90, 0.5f);
		PlayerLoop.Run(0.25f);
		Assert.InRange(a.transform.localPosition.x, 0.5f, 2.5f);
		PlayerLoop.Run(0.4f);
		Assert.Equal(new Vector3(3, 4, 0), a.transform.localPosition);
		Assert.Equal(0.25f, b.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(90f, c.transform.localEulerAngles.z, 3);
		planet.moveTo(a, -1, -2, 0);
		Assert.Equal(new Vector3(-1, -2, 0), a.transform.localPosition);
	}
}
