/*
 * Drives scenarioScript's viewer menus through Canvas method calls and key presses. Whether a menu
 * is open is judged by sibling order: front means after the viewer and every other listed menu,
 * back means before BackRectTransform. open starts a saved scene, starts a voice script on
 * mainText0 directly and waits past its start; step presses mainButton until a given page text
 * appears. Voice scripts are '@'-separated pages, and save slots are '@'-separated strings in
 * SAVEDATA plus the slot number. Several tests set TEXTSPEED to 0 so that pages come up whole and
 * can be matched exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The viewer's menus: option, backlog, config, save slots, skip, auto, title.</summary>
public class MenuTests
{
	/// <summary>
	/// Sibling index under the shared parent; a later index draws on top.
	/// </summary>
	static int at(string name) { return Host.find(name).transform.GetSiblingIndex(); }

	/// <summary>In front of the viewer and the other menus, or behind the viewer's background.</summary>
	static bool front(string name)
	{
		// m == name leaves the menu itself out of the comparison.
		return new[] { "frontGroup", "MainButton", "Option", "backlog", "Config", "saveLoad", "saloKakunin", "titleKakunin" }.All(m => m == name || at(m) < at(name));
	}
	static bool back(string name) { return at(name) < at("BackRectTransform"); }

	/// <summary>A voice opened in the viewer straight through the scenario, past its 1.5 s start.</summary>
	static (Host, scenarioScript, Text) open(string voice, Action save = null)
	{
		Host host = Scene.start(Scene.savedFolder(save ?? (() => { })));
		scenarioScript s = Host.find("Canvas").GetComponent<scenarioScript>();
		Text page = Host.find("mainText0").GetComponent<Text>();
		s.start(voice, page);
		host.Run("wait 1.6");
		return (host, s, page);
	}

	static void step(Host host, Text page, string to)
	{
		// At most 80 presses, so a page that never comes fails the assertion instead of looping
		// forever.
		for (int i = 0; i < 80 && page.text != to; i++) host.Run("call Canvas mainButton");
		Assert.Equal(to, page.text);
	}

	[Fact]
	public void menusRunFromTheHostWhileAVoiceIsOpen()
	{
		Host host = Scene.start(Scene.savedFolder(() => PlayerPrefs.SetString("VOICE", "first page@second page#")));
		// Starts the game, moves to the voice page and opens the first saved voice.
		foreach (string c in new[] { "call planet startButton", "wait 1", "call planet voiceTransit", "wait 1.5", "click voiceButton(Clone) 0", "wait 3" }) host.Run(c);
		Text page = Host.find("mainText0").GetComponent<Text>();
		Assert.Equal("first page", page.text);
		host.Run("call Canvas optionSetup");
		Assert.True(front("Option"));
		// Space does not advance the page while Option is in front.
		host.Run("key Space");
		Assert.Equal("first page", page.text);
		host.Run("call Canvas configSetup");
		host.Run("call Canvas updateBgmVolume 0.25");
		host.Run("call Canvas configBack");
		host.Run("call Canvas saveSetup");
		host.Run("call Canvas saloKakuninSetup 4");
		host.Run("call Canvas saveLoadKakuninTrue");
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("BGMVOLUME"));
		// Field 2 of slot 4 reads 0 when saved on the first page.
		Assert.Equal("0", PlayerPrefs.GetString("SAVEDATA4").Split('@')[2]);
		// A confirmed save closes Option as well.
		Assert.True(back("Option"));
		host.Run("key Space");
		host.Run("wait 1");
		Assert.Equal("second page", page.text);

		host.Run("call Canvas titleKakuninSetup");
		Assert.True(front("titleKakunin"));
		host.Run("call Canvas titleKakuninFalse");
		Assert.True(back("titleKakunin"));
		// Cleared so that the Null check proves no scene has loaded yet.
		SceneManager.lastLoaded = null;
		host.Run("call Canvas transitTitleScene");
		host.Run("wait 1");
		Assert.True(front("transitBlack"));
		// After 1 s the black cover is partway in and Title is not loaded; 1 s later it is.
		Assert.InRange(Host.find("transitBlack").GetComponent<CanvasGroup>().alpha, 0.1f, 0.6f);
		Assert.Null(SceneManager.lastLoaded);
		host.Run("wait 1");
		Assert.Equal("Title", SceneManager.lastLoaded);
	}

	[Fact]
	public void optionFinishesTypingFirstAndResumesOnlyMusicItPaused()
	{
		(Host host, scenarioScript s, Text page) = open("a page long enough to be typed@next");
		host.Run("call Canvas optionSetup");
		// The first optionSetup only finishes typing the page; it does not open the menu.
		Assert.Equal("a page long enough to be typed", page.text);
		Assert.False(front("Option"));

		host.Run("call Canvas optionSetup");
		Assert.True(front("Option"));
		host.Run("call Canvas optionSetup");
		Assert.True(back("Option"));
		// Music that was not playing is not started when Option closes.
		Assert.False(s.bgmPlayer.isPlaying);

		s.bgmPlayer.Play();
		// Each open/close pair pauses the music and resumes it; selectOption works as both open
		// and close.
		foreach ((string open, string close) in new[] { ("optionSetup", "backlogExit"), ("selectOption", "configExit"), ("optionSetup", "saveLoadExit"), ("selectOption", "selectOption") })
		{
			host.Run("call Canvas " + open);
			Assert.True(front("Option"));
			Assert.False(s.bgmPlayer.isPlaying);
			host.Run("key Space");
			Assert.Equal("a page long enough to be typed", page.text);
			host.Run("call Canvas " + close);
			Assert.True(back("Option"));
			Assert.True(s.bgmPlayer.isPlaying, open + "/" + close);
		}
		host.Run("key Space");
		host.Run("wait 0.2");
		// Once Option is closed, Space starts typing the next page.
		Assert.StartsWith("n", page.text);
	}

	[Fact]
	public void backlogShowsUpToFiftyEarlierNovelLinesWithoutActionsAndScrollsBack()
	{
		// 52 pages, with "now" last. The 50 before it run from index 1 to 50, so "Zed" at index 0
		// drops out and only the novel lines are listed.
		string[] lines = new[] { "b/0/0/Zed/dropped", "b/0/0/Ann/hi|x|there/y" }
			.Concat(Enumerable.Repeat("plain page", 48)).Concat(new[] { "b/0/0/0/last", "now" }).ToArray();
		(Host host, scenarioScript s, Text page) = open(string.Join("@", lines), () => PlayerPrefs.SetFloat("TEXTSPEED", 0));
		step(host, page, "now");
		Transform panel = s.backlogPanel.transform;
		// Moved off first, so the reset to -560 on opening is visible.
		panel.localPosition = new Vector3(0, 300, 0);
		host.Run("call Canvas backlogSetup");
		Assert.True(front("backlog"));
		Assert.Equal("\nAnnhithere\nlast", s.backlogText.text);
		Assert.Equal(new Vector3(0, -560, 0), panel.localPosition);
		host.Run("key Space");
		Assert.Equal("now", page.text);
		host.Run("call Canvas backlogExit");
		Assert.True(back("backlog"));
	}

	[Fact]
	public void configShowsSavedValuesAndTheyTakeEffectWhenAVoiceOpens()
	{
		Host fresh = Scene.start();
		fresh.Run("call Canvas configSetup");
		scenarioScript d = Host.find("Canvas").GetComponent<scenarioScript>();
		// The defaults with no saved values.
		Assert.Equal(new[] { 0.05f, 0.5f, 0.5f, 0.5f }, new[] { d.textSpeedSlider.value, d.bgmVolumeSlider.value, d.seVolumeSlider.value, d.cvVolumeSlider.value });

		(Host host, scenarioScript s, Text page) = open("abcdefghij@k", () => { PlayerPrefs.SetFloat("TEXTSPEED", 0.2f); PlayerPrefs.SetFloat("CVVOLUME", 0.3f); });
		host.Run("wait 0.3");
		// At speed 0.2, 0.3 s more shows only 1 to 3 characters.
		Assert.InRange(page.text.Length, 1, 3);
		Assert.Equal(0.3f, s.cvPlayer.volume);
		Assert.Equal(0.5f, s.bgmPlayer.volume);
		host.Run("call Canvas configSetup");
		Assert.True(front("Config"));
		Assert.Equal(new[] { 0.2f, 0.5f, 0.5f, 0.3f }, new[] { s.textSpeedSlider.value, s.bgmVolumeSlider.value, s.seVolumeSlider.value, s.cvVolumeSlider.value });
		host.Run("call Canvas updateTextSpeed 0");
		host.Run("call Canvas updateSeVolume 0.7");
		host.Run("call Canvas updateCvVolume 0.1");
		host.Run("call Canvas configExit");
		Assert.True(back("Config"));
		// Changed settings take effect and are saved on configExit.
		Assert.Equal(0.7f, s.sePlayer.volume);
		Assert.Equal(0.1f, PlayerPrefs.GetFloat("CVVOLUME"));
		host.Run("key Space");
		host.Run("key Space");
		Assert.Equal("k", page.text);
	}

	[Fact]
	public void slotsShowDatesAndTheLastLineSavesAsTheOneBefore()
	{
		(Host host, scenarioScript s, Text page) = open("one@two@three", () => PlayerPrefs.SetFloat("TEXTSPEED", 0));
		Text[] slots = Enumerable.Range(1, 12).Select(i => Host.find("saloText" + i).GetComponent<Text>()).ToArray();
		host.Run("call Canvas loadSetup");
		// Empty slots show the zero date placeholder.
		Assert.All(slots, t => Assert.Equal("00/00/00 00:00", t.text));
		host.Run("call Canvas saloKakuninSetup 2");
		host.Run("call Canvas saveLoadKakuninTrue");
		// Confirming a load of an empty slot closes the confirm dialog but leaves the slot list
		// open.
		Assert.True(back("saloKakunin"));
		Assert.True(front("saveLoad"));
		host.Run("call Canvas saveLoadBack");
		Assert.True(back("saveLoad"));

		step(host, page, "three");
		host.Run("call Canvas optionSetup");
		host.Run("call Canvas saveSetup");
		host.Run("call Canvas saloKakuninSetup 2");
		Assert.True(front("saloKakunin"));
		host.Run("call Canvas saveLoadKakuninFalse");
		Assert.True(back("saloKakunin"));
		// Cancelling writes nothing.
		Assert.Equal("none", PlayerPrefs.GetString("SAVEDATA2", "none"));
		host.Run("call Canvas saveLoadBack");
		// Backing out returns to Option, from which the save list was opened.
		Assert.True(front("Option"));
		host.Run("call Canvas saveSetup");
		host.Run("call Canvas saloKakuninSetup 2");
		host.Run("call Canvas saveLoadKakuninTrue");
		string[] saved = PlayerPrefs.GetString("SAVEDATA2").Split('@');
		Assert.Equal(17, saved.Length);
		// Saved at "three" (index 2), the slot holds 0 and 1: the line before the current one.
		Assert.Equal(new[] { "0", "1" }, saved.Skip(1).Take(2));
		Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d$", saved[0]);
		Assert.True(back("Option"));
		host.Run("call Canvas saveSetup");
		// Slot 2 now shows its saved date; slot 1 keeps the placeholder.
		Assert.Equal(saved[0], slots[1].text);
		Assert.Equal("00/00/00 00:00", slots[0].text);
	}

	[Fact]
	public void loadingASlotBringsBackItsLineAndPortraits()
	{
		(Host host, scenarioScript s, Text page) = open("one@two@three|tachie:ann|m|moveTo:tachie1:100:50:0|x@four|moveTo:tachie1:-200:0:0|y@five", () => PlayerPrefs.SetFloat("TEXTSPEED", 0));
		// Action segments between '|' are not shown, so page three reads "threemx"; its portrait
		// is placed at 100, 50.
		step(host, page, "threemx");
		foreach (string c in new[] { "optionSetup", "saveSetup", "saloKakuninSetup 2", "saveLoadKakuninTrue" }) host.Run("call Canvas " + c);
		step(host, page, "foury");
		foreach (string c in new[] { "optionSetup", "loadSetup", "saloKakuninSetup 2", "saveLoadKakuninTrue" }) host.Run("call Canvas " + c);
		host.Run("wait 6");
		Assert.Equal("threemx", page.text);
		// Loading restores the portrait's position, and the name frame stays hidden.
		Assert.Equal(new Vector3(100, 50, 0), s.Tachie1.transform.localPosition);
		Assert.Equal(0f, s.NameFrame.GetComponent<CanvasGroup>().alpha);
		foreach (string c in new[] { "optionSetup", "saveSetup", "saloKakuninSetup 4", "saveLoadKakuninTrue" }) host.Run("call Canvas " + c);
		// Field 4 now starts with the portrait state that was brought back.
		Assert.StartsWith("1/ann^100^50^", PlayerPrefs.GetString("SAVEDATA4").Split('@')[4]);
		// The story can still go on from the loaded line.
		step(host, page, "foury");
	}

	[Fact]
	public void skipAndAutoAdvanceThePagesByThemselves()
	{
		(Host host, scenarioScript s, Text page) = open("one@two@three");
		host.Run("call Canvas skipButton");
		List<string> seen = new List<string> { page.text };
		for (int i = 0; i < 60; i++)
		{
			PlayerLoop.Frame();
			if (seen.Last() != page.text) seen.Add(page.text);
		}
		// Skip moves through every page on its own within 60 frames and hides the option button.
		Assert.Equal(new[] { "one", "two", "three", "" }, seen);
		Assert.Equal(0f, s.optionButton.GetComponent<CanvasGroup>().alpha);

		(host, s, page) = open("ab@cd");
		host.Run("call Canvas autoButton");
		host.Run("wait 0.9");
		Assert.Equal("ab", page.text);
		host.Run("wait 0.5");
		// Auto holds "ab" at 0.9 s, starts "cd" by 1.4 s, and reaches the end by 2.9 s.
		Assert.StartsWith("c", page.text);
		host.Run("wait 1.5");
		Assert.Equal("", page.text);
	}
}
