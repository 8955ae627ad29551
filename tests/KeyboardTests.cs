/*
 * Types on the kana keyboard by calling keybordPush with key names on the writing screen that
 * SendTests.writing opens. typed pushes its keys in order and returns the text with the trailing
 * '|' cursor trimmed, so each assertion sees the text built up so far. Each page keeps its own
 * text, pages are clamped to 1..50, and sending joins the non-empty pages.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The kana keyboard's rules: tensho cycles, delete, page bounds.</summary>
public class KeyboardTests
{
	[Fact]
	public void tenshoCyclesDeleteTakesTrailingBangsNeighbourAndPagesStayIn1To50()
	{
		Host host = SendTests.writing();
		Text space = GameObject.FindWithTag("writeSpace").GetComponent<Text>();
		string typed(params string[] keys)
		{
			foreach (string key in keys) host.Run("call keybord keybordPush " + key);
			return space.text.TrimEnd('|');
		}
		// tensho cycles a kana through its forms and back to the plain one.
		Assert.Equal("ば", typed("は", "tensho"));
		Assert.Equal("ぱ", typed("tensho"));
		Assert.Equal("は", typed("tensho"));
		Assert.Equal("はっ", typed("つ", "tensho"));
		Assert.Equal("はづ", typed("tensho"));
		Assert.Equal("はつ", typed("tensho"));
		// On あ and ゆ, tensho gives the small form; on x it does nothing.
		Assert.Equal("はつぁ", typed("あ", "tensho"));
		Assert.Equal("はつあゅ", typed("tensho", "ゆ", "tensho"));
		Assert.Equal("はつあゆx", typed("tensho", "x", "tensho"));
		Assert.Equal("はつあゆ", typed("delete"));
		// One delete removes the trailing ! together with the kana before it.
		Assert.Equal("はつあゆ", typed("よ", "!", "delete"));
		Assert.Equal("はつあゆ\n", typed("enter"));

		// The new page is empty; back at page 1 does nothing, next goes to 2.
		Assert.Equal("", typed("back", "next", "delete", "tensho"));
		Assert.Equal("2", SendTests.label("pageLabel"));
		for (int i = 0; i < 50; i++) host.Run("call keybord keybordPush next");
		Assert.Equal("50", SendTests.label("pageLabel"));
		Assert.Equal("ご", typed("こ", "tensho"));
		for (int i = 0; i < 50; i++) host.Run("call keybord keybordPush back");
		Assert.Equal("1", SendTests.label("pageLabel"));
		Assert.Equal("はつあゆ\n", space.text.TrimEnd('|'));
		host.Run("wait 0.8");
		// After 0.8 s the cursor blinks to a space.
		Assert.Equal("はつあゆ\n ", space.text);

		host.Run("call keybord sendButton");
		host.Run("wait 2");
		// Only pages 1 and 50 hold text, so the empty pages are left out; the pages are joined
		// with '@' and the result ends with '#'.
		Assert.Equal("はつあゆ\n@ご#", PlayerPrefs.GetString("SEND_VOICE"));
	}
}
