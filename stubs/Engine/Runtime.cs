// Stand-in for Unity's runtime services: Time, Input, Screen, Application, Debug, PlayerPrefs (kept
// in a file under persistentDataPath), Resources, LayerMask, SceneManager and the Android bridge.
// Written from the scripts' calls; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)realtime; } }
		/// <summary>Kept in double: the clock runs on across restarts and fast-forwards, where a float would lose the frame step.</summary>
		internal static double realtime;
		public static float timeScale = 1f;
		public static int frameCount { get; private set; }

		/// <summary>A restart: game time starts over; real time runs on, as the phone's clock does.</summary>
		internal static void reset() { time = 0; deltaTime = 0; unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
		internal static void advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtime += dt;
		}
	}

	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, F1, F2, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>Mouse and keys from the host: each queued input takes one frame.</summary>
	public static class Input
	{
		class Step { public Vector2? pointer; public int phase = -1; public List<KeyCode> keys = new List<KeyCode>(); }
		static Queue<Step> queue = new Queue<Step>();
		static bool held, down, up;
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetButtonDown(string name) { return GetKeyDown(button(name)); }
		static KeyCode button(string name)
		{
			switch (name)
			{
				case "Jump": return KeyCode.Space;
				case "Submit": return KeyCode.Return;
				case "Cancel": return KeyCode.Escape;
				default: throw new ArgumentException("Input Button " + name + " is not setup.");
			}
		}

		/// <summary>Host: the pointer at a screen position: phase 0 press, 1 move while held, 2 release.</summary>
		public static void QueuePointer(Vector2 screenPosition, int phase) { queue.Enqueue(new Step { pointer = screenPosition, phase = phase }); }
		/// <summary>Host: a key pressed for one frame.</summary>
		public static void QueueKey(KeyCode key) { Step s = new Step(); s.keys.Add(key); queue.Enqueue(s); }
		public static bool pending { get { return queue.Count > 0; } }

		internal static void reset() { queue.Clear(); held = down = up = false; keysDown.Clear(); keysHeld.Clear(); keysUp.Clear(); mousePosition = Vector3.zero; }

		internal static void nextFrame()
		{
			down = up = false;
			keysUp = new HashSet<KeyCode>(keysHeld);
			keysHeld.Clear();
			keysDown.Clear();
			if (queue.Count == 0) return;
			Step s = queue.Dequeue();
			if (s.pointer.HasValue) mousePosition = s.pointer.Value;
			if (s.phase == 0) { down = true; held = true; }
			if (s.phase == 2) { up = true; held = false; }
			foreach (KeyCode k in s.keys) { keysDown.Add(k); keysHeld.Add(k); keysUp.Remove(k); }
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>Settable by the host and tests: NotReachable is offline.</summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>The folder that survives a restart; the host sets it.</summary>
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "planet-state");
		public static bool isPlaying { get { return true; } }
		public static void Quit() { PlayerLoop.Quit(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void load()
		{
			values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
		static void set(string key, object value) { values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetInt(string key, int value) { set(key, value); }
		public static void SetFloat(string key, float value) { set(key, value); }
		public static void SetString(string key, string value) { set(key, value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
	}

	/// <summary>Assets by path: text files from the Resources folder beside the program, and what the host registers.</summary>
	public static class Resources
	{
		static List<(string path, Object asset)> registered = new List<(string, Object)>();
		static Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

		/// <summary>Host: makes an asset loadable under path (several assets may share one path, as a texture's sprites do).</summary>
		public static void Register(string path, Object asset) { registered.Add((path, asset)); }
		internal static void reset() { registered.Clear(); texts.Clear(); }

		public static T Load<T>(string path) where T : Object
		{
			T found = registered.Where(r => r.path == path).Select(r => r.asset).OfType<T>().FirstOrDefault();
			if (found != null || (typeof(T) != typeof(TextAsset) && typeof(T) != typeof(Object))) return found;
			return text(path) as T;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return registered.Where(r => r.path == path || r.path.StartsWith(path.TrimEnd('/') + "/")).Select(r => r.asset).OfType<T>().ToArray();
		}

		static TextAsset text(string path)
		{
			if (texts.TryGetValue(path, out TextAsset t)) return t;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			return texts[path] = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}
	}

	public static class LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "back", "front", "foremost", "AddImage", "Back", "Tachie" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
	}

	/// <summary>Device stand-in for the Android Java bridge: prints each call.</summary>
	public class AndroidJavaObject
	{
		string className;
		public static List<string> calls = new List<string>();
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string methodName, params object[] args)
		{
			string line = "[device] " + className + "." + methodName + "(" + string.Join(", ", args) + ")";
			calls.Add(line);
			Debug.Log(line);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static string lastLoaded;
		/// <summary>Scene stand-in: there is one scene here, so loading another only prints.</summary>
		public static void LoadScene(string sceneName)
		{
			lastLoaded = sceneName;
			UnityEngine.Debug.Log("[scene] LoadScene " + sceneName);
		}
	}
}
