// Shared by the tests: a fresh state folder and the host's scene over it; the engine is static, so
// tests run one at a time.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
	public static string freshFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "planet-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Writes saved values as a previous run would have left them.</summary>
	public static string savedFolder(Action save)
	{
		string dir = freshFolder();
		Application.persistentDataPath = dir;
		PlayerLoop.Reset();
		save();
		PlayerPrefs.Save();
		return dir;
	}

	public static Host start(string folder = null) { return new Host(folder ?? freshFolder()); }

	/// <summary>A later run (no first-run guide) past the title, on page 1 where the robots fight.</summary>
	public static Host onPage1(Action save = null)
	{
		Host host = start(savedFolder(() => { PlayerPrefs.SetInt("ID", 1); save?.Invoke(); }));
		host.Run("call planet startButton");
		host.Run("wait 2");
		host.Run("call planet transit 1");
		return host;
	}

	public static T field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
	}
}
