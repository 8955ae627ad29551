// The host: does Unity's part for the scene that PlanetScene builds. It runs the player loop,
// turns typed commands into calls, touches and keys, and reports the texts on screen that changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
	readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();
	public GameObject planet { get; private set; }

	public Host(string stateFolder)
	{
		planet = PlanetScene.Build(stateFolder);
		PlayerLoop.Frame();
	}

	/// <summary>Runs one command line; returns the lines it prints (the changed texts).</summary>
	public List<string> Run(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return new List<string>();
		switch (w[0])
		{
			case "call": call(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null); PlayerLoop.Frame(); break;
			case "click": click(w[1], w.Length > 2 ? int.Parse(w[2]) : 0); PlayerLoop.Frame(); break;
			case "key": Input.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); frames(); break;
			case "tap": Input.QueuePointer(point(w, 1), 0); Input.QueuePointer(point(w, 1), 2); frames(); break;
			case "drag": drag(point(w, 1), point(w, 3)); break;
			case "flick": drag(point(w, 1), point(w, 3), true); break;
			case "wait": PlayerLoop.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
			case "pause": PlayerLoop.Pause(true); break;
			case "resume": PlayerLoop.Pause(false); PlayerLoop.Frame(); break;
			case "quit": PlayerLoop.Quit(); break;
			case "permission": UniAndroidPermission.granted = w[1] == "on"; break;
			case "offline": Application.internetReachability = NetworkReachability.NotReachable; break;
			case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
			default: Console.WriteLine("unknown command: " + w[0]); break;
		}
		return changedTexts();
	}

	static Vector2 point(string[] w, int i)
	{
		return new Vector2(float.Parse(w[i], CultureInfo.InvariantCulture), float.Parse(w[i + 1], CultureInfo.InvariantCulture));
	}

	static void frames()
	{
		while (Input.pending) PlayerLoop.Frame();
		PlayerLoop.Frame();
	}

	/// <summary>A drag in 10 steps; a flick's finger lifts while still moving: the release comes one step on from the last move.</summary>
	static void drag(Vector2 from, Vector2 to, bool flick = false)
	{
		const int steps = 10;
		Input.QueuePointer(from, 0);
		for (int i = 1; i < steps || (i == steps && !flick); i++) Input.QueuePointer(from + (to - from) * ((float)i / steps), 1);
		Input.QueuePointer(to, 2);
		frames();
	}

	/// <summary>An object by name, else by tag.</summary>
	public static GameObject find(string name)
	{
		GameObject g = GameObject.Find(name);
		if (g == null)
		{
			try { g = GameObject.FindWithTag(name); } catch (ArgumentException) { }
		}
		if (g == null) throw new ArgumentException("no object " + name);
		return g;
	}

	/// <summary>A UI button or hold-trigger wired to that public method (or a GameObject method).</summary>
	public static void call(string name, string method, string arg)
	{
		GameObject g = find(name);
		foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour>())
		{
			System.Reflection.MethodInfo m = b.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length >= (arg == null ? 0 : 1));
			if (m == null) continue;
			g.SendMessage(method, arg);
			return;
		}
		if (!GameObjectCommands.call(g, method, arg)) throw new ArgumentException(name + " has no public " + method);
	}

	/// <summary>The n-th live Button on objects of that name.</summary>
	public static void click(string name, int n)
	{
		Button[] buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.gameObject.name == name).ToArray();
		if (n >= buttons.Length) throw new ArgumentException("no button " + name + " " + n);
		buttons[n].onClick.Invoke();
	}

	List<string> changedTexts()
	{
		List<string> lines = new List<string>();
		foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			if (shown.TryGetValue(t, out string before) && before == t.text) continue;
			if (!shown.ContainsKey(t) && t.text == string.Empty) { shown[t] = t.text; continue; }
			shown[t] = t.text;
			lines.Add(t.gameObject.name + ": " + t.text.Replace("\n", "\\n"));
		}
		return lines;
	}
}
