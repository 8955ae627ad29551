/*
 * Exercises the tween, audio, UI and device helpers that planetScript and publicAction expose.
 * Each test starts a scene, calls a helper on fresh GameObjects, and steps PlayerLoop by fixed
 * amounts. Most checks come in pairs: a range check at about half the duration, then an exact
 * value once the duration is over. A zero-duration call must take effect at once, with no frame in
 * between. A trailing true makes rotateBy loop, and makes fade and fadeSprite destroy their object
 * at the end.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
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
		// The three helpers run on separate objects during the same loop steps.
		planet.moveTo(a, 3, 4, 0.5f);
		planet.fade(b, 1, 0.25f, 0.5f);
		planet.rotateBy(c, 90, 0.5f);
		PlayerLoop.Run(0.25f);
		// Wide bounds at the halfway point allow for easing; only the end value is checked
		// exactly.
		Assert.InRange(a.transform.localPosition.x, 0.5f, 2.5f);
		PlayerLoop.Run(0.4f);
		Assert.Equal(new Vector3(3, 4, 0), a.transform.localPosition);
		// b was created without a CanvasGroup, so fade must have added one.
		Assert.Equal(0.25f, b.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(90f, c.transform.localEulerAngles.z, 3);
		// Zero duration applies synchronously, before any frame runs.
		planet.moveTo(a, -1, -2, 0);
		Assert.Equal(new Vector3(-1, -2, 0), a.transform.localPosition);
	}

	[Fact]
	public void spriteColourScaleAndTurnHelpersEndOnTimeSnapAtZeroAndDestroyWhenAsked()
	{
		Host host = Scene.start();
		planetScript p = host.planet.GetComponent<planetScript>();
		SpriteRenderer s = new GameObject("s").AddComponent<SpriteRenderer>(), d = new GameObject("d").AddComponent<SpriteRenderer>();
		GameObject r = new GameObject("r"), l = new GameObject("l"), f = new GameObject("f");
		// Starting at 350°, rotateTo 10 takes the short 20° turn through 0, so halfway through it
		// is within 5° of 0.
		r.transform.localRotation = Quaternion.Euler(0, 0, 350);
		f.AddComponent<CanvasGroup>().alpha = 0.4f;
		p.fadeSprite(s.gameObject, 1, 0.5f, 0.5f);
		p.coloration(d.gameObject, 255, 0, 0, 255, 0.5f);
		p.scaleTo(r, 2, 3, 0.5f);
		p.rotateTo(r, 10, 0.5f);
		p.moveBy(l, 1, 2, 0.5f);
		p.rotateBy(l, 90, 0.5f, true);
		// A start of -1 begins from the current alpha of 0.4, so halfway to 0 it is about 0.2.
		p.fade(f, -1, 0, 0.5f, true);
		PlayerLoop.Run(0.25f);
		Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(r.transform.localEulerAngles.z, 0)), 0f, 5f);
		Assert.InRange(f.GetComponent<CanvasGroup>().alpha, 0.1f, 0.3f);
		PlayerLoop.Run(0.35f);
		Assert.Equal(0.5f, s.color.a);
		Assert.Equal(new Color(1, 0, 0, 1), d.color);
		Assert.Equal(new Vector3(2, 3, 1), r.transform.localScale);
		Assert.Equal(10f, r.transform.localEulerAngles.z, 3);
		Assert.Equal(new Vector3(1, 2, 0), l.transform.localPosition);
		// A destroyed object compares equal to null through Unity's overloaded ==.
		Assert.True(f == null);
		PlayerLoop.Run(0.6f);
		// By now l has looped for 1.2 s at 90° per 0.5 s, which is 216°, inside 181..270.
		Assert.InRange(l.transform.localEulerAngles.z, 181f, 270f);
		p.fadeSprite(s.gameObject, 1, 0.2f, 0);
		p.coloration(d.gameObject, 0, 0, 255, 0, 0);
		p.scaleTo(r, 4, 4, 0);
		p.rotateTo(r, 30, 0);
		// moveBy is relative: r's x goes from 0 to 5.
		p.moveBy(r, 5, 0, 0);
		Assert.Equal(0.2f, s.color.a);
		Assert.Equal(new Color(0, 0, 1, 0), d.color);
		Assert.Equal(new Vector3(4, 4, 1), r.transform.localScale);
		Assert.Equal(30f, r.transform.localEulerAngles.z, 3);
		Assert.Equal(5f, r.transform.localPosition.x);
		p.fadeSprite(s.gameObject, 1, 0, 0.2f, true);
		PlayerLoop.Run(0.3f);
		Assert.True(s.gameObject == null);
	}

	[Fact]
	public void loopingTurnStopsWithTheHandleItReturned()
	{
		Host host = Scene.start();
		planetScript p = host.planet.GetComponent<planetScript>();
		GameObject g = new GameObject("g");
		// The Coroutine handle that rotateBy returns is the only way to stop a looping turn.
		Coroutine turn = p.rotateBy(g, 90, 0.2f, true);
		PlayerLoop.Run(0.5f);
		Assert.NotEqual(0f, g.transform.localEulerAngles.z);
		p.StopCoroutine(turn);
		float at = g.transform.localEulerAngles.z;
		PlayerLoop.Run(0.5f);
		Assert.Equal(at, g.transform.localEulerAngles.z);
	}

	[Fact]
	public void audioFadesEndOnTheirVolumeAndBgmFadeStopsThenPlaysTheNextClip()
	{
		Host host = Scene.start();
		planetScript p = host.planet.GetComponent<planetScript>();
		AudioSource a = new GameObject("a").AddComponent<AudioSource>(), b = new GameObject("b").AddComponent<AudioSource>(), c = new GameObject("c").AddComponent<AudioSource>();
		AudioClip next = PlanetScene.clip("next");
		b.volume = 0.6f; b.Play(); c.Play();
		p.fadeAudio(a, 0, 0.8f, 0.5f);
		// b fades out, then switches to next and plays it again at its earlier 0.6 volume;
		// playCount reaches 2 counting the first Play. c is given false and stays stopped at 0.
		p.bgmFade(b, 0.5f, next);
		p.bgmFade(c, 0.5f, null, false);
		PlayerLoop.Run(0.25f);
		Assert.InRange(a.volume, 0.2f, 0.6f);
		Assert.InRange(b.volume, 0.15f, 0.45f);
		PlayerLoop.Run(0.35f);
		Assert.Equal(0.8f, a.volume);
		Assert.Equal((0.6f, true, next, 2), (b.volume, b.isPlaying, b.clip, b.playCount));
		Assert.Equal((0f, false), (c.volume, c.isPlaying));
		p.fadeAudio(a, 0.3f, 0.1f, 0);
		Assert.Equal(0.1f, a.volume);
	}

	[Fact]
	public void whiteFlashCoversItsParentThenGoesAndNewImageIsAFreeFullScreenImage()
	{
		Scene.start();
		GameObject panel = new GameObject("panel");
		panel.AddComponent<RectTransform>();
		// The existing child makes the white flash land at index 1, after it.
		new GameObject("first").transform.SetParent(panel.transform);
		publicAction act = panel.AddComponent<publicAction>();
		act.startWhite(0.5f);
		Transform white = panel.transform.GetChild(1);
		Assert.Equal(1f, white.GetComponent<CanvasGroup>().alpha);
		Assert.NotNull(white.GetComponent<Image>());
		Assert.Equal(new Vector2(1920, 1080), ((RectTransform)white).sizeDelta);
		PlayerLoop.Run(0.6f);
		// By 0.6 s the flash has destroyed itself and the panel has its single child again.
		Assert.True(white.gameObject == null);
		Assert.Equal(1, panel.transform.childCount);
		RectTransform img = act.newImage();
		Assert.Null(img.parent);
		Assert.Equal((new Vector2(1920, 1080), true, true), (img.sizeDelta, img.GetComponent<Image>() != null, img.GetComponent<CanvasGroup>() != null));
	}

	[Fact]
	public void pushAndCancelPushReachTheDeviceWithTheirArguments()
	{
		Host host = Scene.start();
		AndroidJavaObject.calls.Clear();
		// push passes its three arguments straight through. cancelPush takes none and sends a
		// fixed id.
		host.planet.GetComponent<planetScript>().push("hi", 1700000000, 7);
		host.planet.GetComponent<planetScript>().cancelPush();
		Assert.Equal(new[] { "[device] com.example.localNotification.sendNotification(hi, 1700000000, 7)", "[device] com.example.localNotification.cancelNotification(12071207)" }, AndroidJavaObject.calls);
	}

	[Fact]
	public void soundsRotateOverSixSourcesNoiseLoopsAndF1TogglesWriting()
	{
		Host host = Scene.start();
		planetScript p = host.planet.GetComponent<planetScript>();
		// Two sePlay calls per frame for seven frames.
		for (int i = 0; i < 7; i++) { p.sePlay(); p.sePlay(); PlayerLoop.Frame(); }
		// A second call while the loop runs only extends it by one play: 8 plays, the 7th and 8th on sources 0 and 1.
		Assert.Equal(new[] { 2, 2, 1, 1, 1, 1 }, p.getSePlayers.Select(s => s.playCount));
		bool heard = false, silent = false;
		// Over 3000 frames, the noise volume must stay within 0..0.7, be heard, then fall silent,
		// and start at least three times.
		for (int i = 0; i < 50 * 60; i++)
		{
			PlayerLoop.Frame();
			Assert.InRange(p.noise.volume, 0f, 0.7f);
			heard |= p.noise.isPlaying && p.noise.volume > 0;
			silent |= heard && !p.noise.isPlaying && p.noise.volume == 0;
		}
		Assert.True(heard && silent && p.noise.playCount >= 3);
		// Each F1 press flips writing.
		host.Run("key F1");
		Assert.True(p.writing);
		host.Run("key F1");
		Assert.False(p.writing);
	}
}
