/*
 * Drives the share button through the scene host and checks what the SocialConnector double
 * received: the level text, the image path and the PNG's width. With permission, the screenshot is
 * written one frame after the press, and each press first deletes the previous file. Without
 * permission, the alert appears first and nothing is sent until it is closed. The text then goes
 * without an image.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Sharing: the level's text with the links, with a downsized screenshot or, without storage permission, without.</summary>
public class ShareTests
{
	const string text0 = "きょう\u3000も\u3000ひとりぼっち\n#ひとりぼっち惑星\n【あいほん】http://store-ios.example/app \n【あんどろ】http://store-android.example/app";

	/// <summary>
	/// Reads the width from the PNG header. After the 8-byte signature come a 4-byte chunk length
	/// and the 4-byte IHDR type, so bytes 16–19 hold the width big-endian: 00 00 04 00 gives 1024.
	/// </summary>
	static int pngWidth(string path)
	{
		byte[] b = File.ReadAllBytes(path);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, b[0..4]);
		return b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
	}

	[Fact]
	public void shareSendsTheLevelTextAndAScreenshotDownsizedTo1024AndRenewsItLater()
	{
		Host host = Scene.start();
		planetScript planet = host.planet.GetComponent<planetScript>();
		string image = Path.Combine(Application.persistentDataPath, "screenShot.png");
		planet.tweetButton();
		// The camera button's alpha is 0 until the capture frame has run, then back to 1.
		Assert.Equal(0f, planet.cameraButton.GetComponent<CanvasGroup>().alpha);
		PlayerLoop.Frame();
		Assert.Equal(1f, planet.cameraButton.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(text0, SocialConnector.lastText);
		Assert.Equal(image, SocialConnector.lastImagePath);
		Assert.Equal(1024, pngWidth(image));
		Assert.Equal(1, PlayerPrefs.GetInt("TWEET"));
		// Overwriting the image with "old" lets the second press show that it deletes the file at
		// once. A fresh 1024-wide PNG appears only after the next frame.
		File.WriteAllText(image, "old");
		planet.tweetButton();
		Assert.False(File.Exists(image));
		PlayerLoop.Frame();
		Assert.Equal(1024, pngWidth(image));
	}

	[Fact]
	public void withoutPermissionTheAlertComesFirstThenTheShareGoesWithoutAnImage()
	{
		Host host = Scene.start();
		SocialConnector.lastText = null;
		UniAndroidPermission.granted = false;
		// The finally puts the static grant back, so later tests still run with permission.
		try
		{
			host.Run("call planet tweetButton");
			Assert.NotNull(GameObject.FindWithTag("permission"));
			// A full second with the alert open still sends nothing; only closing it grants
			// permission and shares.
			host.Run("wait 1");
			Assert.Null(SocialConnector.lastText);
			host.Run("click closeButton");
			host.Run("wait 0.1");
			Assert.True(UniAndroidPermission.granted);
			Assert.Equal(text0, SocialConnector.lastText);
			Assert.Null(SocialConnector.lastImagePath);
			Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "screenShot.png")));
		}
		finally { UniAndroidPermission.granted = true; }
	}
}
