/*
 * Checks the quit dialog through Escape and its two buttons: the quit components in the scene
 * count the open dialogs, and planet.isQuitAlert must track them. Pressing quit must request an
 * exit and leave PAUSE_TIME saved.
 */
using UnityEngine;
using Xunit;

/// <summary>The quit dialog: Escape opens it once; cancel or Escape closes it; quit ends the app.</summary>
public class QuitTests
{
	static int dialogs() { return Object.FindObjectsOfType<quit>().Length; }

	[Fact]
	public void escapeOpensTheDialogOnceCancelOrEscapeClosesItAndQuitEndsTheApp()
	{
		Host host = Scene.start();
		planetScript planet = host.planet.GetComponent<planetScript>();
		host.Run("key Escape");
		Assert.Equal(1, dialogs());
		Assert.True(planet.isQuitAlert);
		host.Run("key Escape");
		Assert.Equal(0, dialogs());
		Assert.False(planet.isQuitAlert);
		host.Run("key Escape");
		host.Run("click cancelButton");
		Assert.Equal(0, dialogs());
		host.Run("key Escape");
		Assert.Equal(1, dialogs());
		// An open dialog is placed under the object tagged Canvas.
		Assert.Same(GameObject.FindWithTag("Canvas").transform, Object.FindObjectsOfType<quit>()[0].transform.parent);
		host.Run("click quitButton");
		Assert.True(PlayerLoop.quitRequested);
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("PAUSE_TIME"));
	}
}
