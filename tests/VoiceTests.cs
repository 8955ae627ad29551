/*
 * Drives the received-voices list and the scenarioScript viewer through the scene host. Voices are
 * saved as one VOICE string: each ends with '#', '@' splits pages, and '|' brackets action
 * segments. Chained steps are joined by '>'. withVoices seeds the save and opens the list; opened
 * also clicks the first button and waits past its start. The helpers count visible labels and
 * buttons, read the list's turn, tap the viewer and fling with queued pointer input between waits.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The list of received voices and the viewer that types a voice out.</summary>
public class VoiceTests
{
	/// <summary>The received list open on these voices.</summary>
	static Host withVoices(string voices, int level = 1)
	{
		Host host = Scene.start(Scene.savedFolder(() =>
		{
			PlayerPrefs.SetInt("ID", 7);
			PlayerPrefs.SetInt("LEVEL", level);
			PlayerPrefs.SetString("VOICE", voices);
		}));
		host.Run("call planet voiceTransit");
		host.Run("wait 1.2");
		return host;
	}

	/// <summary>Voice 0 of these voices open in the viewer, past its start.</summary>
	static (Host, scenarioScript) opened(string voices)
	{
		Host host = withVoices(voices);
		host.Run("click voiceButton(Clone) 0");
		host.Run("wait 2");
		return (host, GameObject.FindWithTag("Canvas").GetComponent<scenarioScript>());
	}

	/// <summary>
	/// numbered(3) gives "v0@p#v1@p#v2@p#"; each entry shows in the list as "v0p", "v1p" and so on.
	/// </summary>
	static string numbered(int n) { return string.Concat(Enumerable.Range(0, n).Select(i => "v" + i + "@p#")); }

	static string[] shownVoices()
	{
		// Only non-empty voiceText labels count, since slots without a voice keep a blank label.
		return Object.FindObjectsOfType<Text>().Where(t => t.gameObject.name == "voiceText" && t.text != string.Empty).Select(t => t.text).ToArray();
	}

	static int buttons() { return Object.FindObjectsOfType<Button>().Count(b => b.gameObject.name == "voiceButton(Clone)"); }

	static float angle(Host host) { return host.planet.GetComponent<planetScript>().receptionVoiceGroup.transform.localEulerAngles.z; }

	static void tap(Host host, float wait = 0)
	{
		// The main button is called directly. A positive wait then runs the player loop for that
		// many seconds.
		host.Run("call Canvas mainButton");
		if (wait > 0) PlayerLoop.Run(wait);
	}

	static void fling(float x1, float x2, float x3)
	{
		// Three queued positions along y 400 end the pointer while it still moves. The last step
		// of 80 or 180 pixels gives the release its speed.
		Input.QueuePointer(new Vector2(x1, 400), 0);
		Input.QueuePointer(new Vector2(x2, 400), 1);
		Input.QueuePointer(new Vector2(x3, 400), 2);
		PlayerLoop.Run(0.05f);
	}

	[Fact]
	public void theListShowsTheVoicesScrollsByDragAndGoesBack()
	{
		// In the list preview '@', '|', the ideographic space and the newline are dropped while
		// kogura stays. The preview is cut at 45 characters: 16 letters plus 29 k's, so TAIL never
		// shows.
		string first = "ab@cd|kogura|ef\u3000gh\nij" + new string('k', 40) + "TAIL@x";
		Host host = withVoices(first + "#" + numbered(9));
		// Ten voices show seven buttons at first. A 300-pixel drag turns the group 25–40 degrees,
		// brings v6p into view and adds an eighth button.
		Assert.Equal(7, buttons());
		Assert.Equal("abcdkoguraefghij" + new string('k', 29), shownVoices()[0]);
		Assert.DoesNotContain("v6p", shownVoices());
		host.Run("drag 800 400 500 400");
		Assert.InRange(angle(host), 25f, 40f);
		Assert.Contains("v6p", shownVoices());
		Assert.Equal(8, buttons());
		// Going back puts the planet at y -19.3, shows the banner and removes every voice object.
		host.Run("call planet voiceBack");
		host.Run("wait 0.6");
		Assert.Equal(-19.3f, host.planet.transform.localPosition.y, 2);
		Assert.True(BannerView.last.isShown);
		Assert.Empty(GameObject.FindGameObjectsWithTag("voice"));
	}

	[Fact]
	public void theListKeepsSixSlotsScrollsWithinItsEndsWithInertiaAndSwapsButtons()
	{
		// two voices: six slots, buttons only on the two; the drag stops at 20 * 6
		Host host = withVoices("one#two#");
		Assert.Equal(6, GameObject.FindGameObjectsWithTag("voice").Length);
		Assert.Equal(2, buttons());
		// A drag past the start is held at 0 degrees.
		host.Run("drag 300 400 1000 400");
		Assert.Equal(0f, angle(host), 1);
		for (int i = 0; i < 6; i++) host.Run("drag 1000 400 300 400");
		Assert.InRange(angle(host), 100f, 120f);

		// ten voices: a fling runs on after release and ends exactly at 20 * 9
		host = withVoices(numbered(10));
		fling(800, 780, 700);
		float released = angle(host);
		PlayerLoop.Run(0.5f);
		// Turning continues for half a second after release, more than 20 degrees past the release
		// angle.
		Assert.True(angle(host) > released + 20, "inertia carries the list on");
		for (int i = 0; i < 3; i++) fling(800, 780, 600);
		PlayerLoop.Run(1f);
		Assert.Equal(180f, angle(host), 1);
		string[] shown = shownVoices();
		// At the end seven voices are shown, v9p among them and v2p gone.
		Assert.Equal(7, shown.Length);
		Assert.Contains("v9p", shown);
		Assert.DoesNotContain("v2p", shown);
	}

	[Fact]
	public void tappingAVoiceDimsTheHighPartsAndTypesItOutPageByPage()
	{
		// Level 6 lets antenna part 5 exist. It dims to 0.27 while a voice is viewed; part 3 stays
		// at 1.
		Host host = withVoices("abcdefghij@klm#", level: 6);
		planetScript p = host.planet.GetComponent<planetScript>();
		scenarioScript s = GameObject.FindWithTag("Canvas").GetComponent<scenarioScript>();
		Text main = p.mainText[0];
		host.Run("click voiceButton(Clone) 0");
		host.Run("wait 1.2");
		Assert.Equal(0.27f, p.antennaParts[5].GetComponent<SpriteRenderer>().color.a, 2);
		Assert.Equal(1f, p.antennaParts[3].GetComponent<SpriteRenderer>().color.a);
		Assert.Empty(GameObject.FindGameObjectsWithTag("voice"));
		Assert.Equal(string.Empty, main.text);
		int clicks = s.sePlayerArray.Sum(a => a.playCount);
		host.Run("wait 0.5");
		// Half a second types 3 to 9 characters as a prefix of the page, with a click sound for
		// each character.
		Assert.InRange(main.text.Length, 3, 9);
		Assert.Equal("abcdefghij".Substring(0, main.text.Length), main.text);
		Assert.True(s.sePlayerArray.Sum(a => a.playCount) >= clicks + 3, "a key click a character");
		// Space completes the page at once. A tap turns to "klm", and a tap at the end clears the
		// text. After 1.2 s the list is back with its one voice, and part 5 is at full alpha.
		host.Run("key Space");
		Assert.Equal("abcdefghij", main.text);
		tap(host, 0.5f);
		Assert.Equal("klm", main.text);
		tap(host);
		Assert.Equal(string.Empty, main.text);
		host.Run("wait 1.2");
		Assert.Single(shownVoices());
		Assert.Equal(1f, p.antennaParts[5].GetComponent<SpriteRenderer>().color.a, 2);
	}

	[Fact]
	public void actionSegmentsRunWhenTheirPartStarts()
	{
		(Host host, scenarioScript s) = opened("a|kogura|b|rainS|c|rainS|d@e|slide:2|f|letterbox|g|wait:1|h|wait:1:true>next|i@j#");
		Text main = host.planet.GetComponent<planetScript>().mainText[0];
		Assert.Equal("a", main.text);
		tap(host, 0.5f);
		Assert.InRange(s.Back.transform.localPosition.x, -5f, -0.5f);
		tap(host);
		Assert.Equal("ab", main.text);
		host.Run("wait 0.6");
		Assert.Equal(0f, s.Back.transform.localPosition.x);
		tap(host);
		Assert.NotNull(GameObject.Find("rainS(Clone)"));
		host.Run("wait 0.5");
		tap(host, 0.5f);
		Assert.Null(GameObject.Find("rainS(Clone)"));
		Assert.Equal("abcd", main.text);

		tap(host, 0.5f);
		tap(host, 1.5f);
		Assert.Equal(1.5f, s.Back.transform.localScale.x, 2);
		Assert.InRange(s.Back.transform.localPosition.x, -400f, 0f);
		tap(host, 1.1f);
		Assert.Equal(1f, GameObject.Find("ConditionLetterBox(Clone)").GetComponent<CanvasGroup>().alpha);
		tap(host);
		Assert.Equal("efgh", main.text);
		// A tap 0.5 s into the wait:1 part adds nothing; one after a further 0.6 s adds "i". The
		// page then turns to "j" within 1.2 s without a tap.
		host.Run("wait 0.5");
		tap(host);
		Assert.Equal("efgh", main.text);
		host.Run("wait 0.6");
		tap(host);
		Assert.Equal("efghi", main.text);
		host.Run("wait 1.2");
		Assert.Equal("j", main.text);
		tap(host, 1.2f);
		Assert.Single(shownVoices());
	}

	[Fact]
	public void rotationsAddUpAndARemovedLetterboxComesBack()
	{
		(Host host, scenarioScript s) = opened("a|rotateBy:back:30:0|b|rotateBy:back:30:0|c|letterbox|d|letterbox|e|letterbox|f#");
		tap(host, 0.5f);
		tap(host, 0.5f);
		Assert.Equal(60f, s.Back.transform.eulerAngles.z, 1);
		for (int i = 0; i < 3; i++) tap(host, 1.2f);
		Assert.Equal(1f, GameObject.Find("ConditionLetterBox(Clone)").GetComponent<CanvasGroup>().alpha);
	}

	[Fact]
	public void sequenceStepsWaitForAnAnimationAndRunBesideAnotherSequence()
	{
		(Host host, scenarioScript s) = opened("a|animation:back:p^q:0.5:false:0>rotateBy:back:30:0|b|wait:0.5:true>moveBy:back:100:0:0|c#");
		tap(host, 0.3f);
		Assert.Equal(0f, s.Back.transform.eulerAngles.z);
		tap(host, 1.5f);
		Assert.Equal(100f, s.Back.transform.localPosition.x);
		Assert.Equal(30f, s.Back.transform.eulerAngles.z, 1);
	}

	[Fact]
	public void skipAndAutoEndWithTheVoiceOrATapOnTheOptionButton()
	{
		(Host host, scenarioScript s) = opened("\u3044\u3061@\u306b@\u3055\u3093#\u3088\u3093@\u3054@\u308d\u304f@\u306a\u306a#");
		Text main = host.planet.GetComponent<planetScript>().mainText[0];
		host.Run("call Canvas skipButton");
		host.Run("wait 3");
		host.Run("click voiceButton(Clone) 1");
		host.Run("wait 2.5");
		Assert.Equal("\u3088\u3093", main.text);
		Assert.Equal(1f, s.optionButton.transform.localScale.x);

		// Auto turns to the next page within 1.6 s. optionSetup then stops it: the page holds for
		// 4 s, the private optionCount read by reflection is 0 and the option button is at scale
		// 1.
		host.Run("call Canvas autoButton");
		host.Run("wait 1.6");
		Assert.Equal("\u3054", main.text);
		host.Run("call Canvas optionSetup");
		host.Run("wait 4");
		Assert.Equal("\u3054", main.text);
		Assert.Equal(0, Scene.field<int>(s, "optionCount"));
		Assert.Equal(1f, s.optionButton.transform.localScale.x);
	}
}
