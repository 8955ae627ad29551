// Stand-in for Unity's player loop, the one engine entry the host calls: a fixed-step frame of
// input, Start, Update, coroutines and invokes, 2D trigger checks and end of frame. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float at; public int frame; }

		internal static SceneObjects objects = new SceneObjects();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<Collider2D> colliders = new List<Collider2D>();
		static List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static List<Action> posted = new List<Action>();
		static Dictionary<long, (Collider2D, Collider2D)> touching = new Dictionary<long, (Collider2D, Collider2D)>();
		internal static Coroutine running;

		/// <summary>While true (the host building its scene), Awake waits for EndLoading.</summary>
		public static bool loading;
		/// <summary>Seconds of one frame: every frame is one fixed step.</summary>
		public static float frameTime = 1f / 60f;
		public static bool quitRequested { get; internal set; }

		/// <summary>An empty scene: objects, timers, input and time start over; PlayerPrefs are read again from their file.</summary>
		public static void Reset()
		{
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); colliders.Clear();
			destroyQueue.Clear(); pendingAwake.Clear(); posted.Clear(); touching.Clear();
			Time.reset();
			Input.reset();
			Resources.reset();
			Camera.main = null;
			quitRequested = false;
			PlayerPrefs.load();
		}

		public static void BeginLoading() { loading = true; }
		public static void EndLoading()
		{
			loading = false;
			foreach (MonoBehaviour b in pendingAwake.ToList()) awake(b);
			pendingAwake.Clear();
		}

		/// <summary>Runs action on the main loop at the start of the next frame, as SDK callbacks arrive.</summary>
		public static void Post(Action action) { posted.Add(action); }

		internal static void awake(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed || b.gameObject.isAsset) return;
			if (loading) { if (!pendingAwake.Contains(b)) pendingAwake.Add(b); return; }
			if (!b.gameObject.activeInHierarchy) return;
			b.awoken = true;
			behaviours.Add(b);
			message(b, "Awake");
		}

		internal static void message(MonoBehaviour b, string name, object arg = null)
		{
			try { b.callByName(name, arg, true); }
			catch (Exception e) { report(e); }
		}

		internal static void report(Exception e) { Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		/// <summary>Converts a command's argument to the parameter types; null when they don't fit.</summary>
		internal static object[] bind(ParameterInfo[] ps, object arg)
		{
			int given = arg == null ? 0 : 1;
			if (ps.Length < given || ps.Skip(given).Any(p => !p.IsOptional)) return null;
			object[] args = ps.Select(p => p.IsOptional ? p.DefaultValue : null).ToArray();
			if (given == 1)
			{
				Type t = ps[0].ParameterType;
				if (t.IsInstanceOfType(arg)) args[0] = arg;
				else if (arg is string s && t.IsEnum) args[0] = Enum.Parse(t, s);
				else if (arg is string s2 && t != typeof(string) && !typeof(Object).IsAssignableFrom(t))
				{
					try { args[0] = Convert.ChangeType(s2, t, System.Globalization.CultureInfo.InvariantCulture); }
					catch (FormatException) { return null; }
				}
				else return null;
			}
			return args;
		}

		/// <summary>One frame of the fixed step.</summary>
		public static void Frame()
		{
			Time.advance(frameTime);
			Input.nextFrame();
			List<Action> calls = posted.ToList();
			posted.Clear();
			foreach (Action a in calls) { try { a(); } catch (Exception e) { report(e); } }

			startNew();
			foreach (MonoBehaviour b in behaviours.ToList())
			{
				if (!b.started || b.update == null || b.destroyed || !b.isActiveAndEnabled) continue;
				try { b.update(); } catch (Exception e) { report(e); }
			}
			runCoroutines(false);
			foreach (Invocation i in invokes.Where(i => i.at <= Time.time && i.frame <= Time.frameCount).ToList())
			{
				invokes.Remove(i);
				if (!i.owner.destroyed) message(i.owner, i.method);
			}
			startNew();
			physics();
			runCoroutines(true);
			endOfFrame();
		}

		/// <summary>Start of behaviours not started yet; run again before the physics step, as Unity starts new objects before their first fixed update.</summary>
		static void startNew()
		{
			foreach (MonoBehaviour b in behaviours.ToList())
			{
				if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
				b.started = true;
				MethodInfo u = MonoBehaviour.methods(b.GetType(), "Update").FirstOrDefault(m => m.GetParameters().Length == 0);
				if (u != null) b.update = (Action)Delegate.CreateDelegate(typeof(Action), b, u);
				message(b, "Start");
			}
		}

		static void runCoroutines(bool endOfFramePhase)
		{
			foreach (Coroutine c in coroutines.OrderBy(c => c.dueAt).ToList())
			{
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
				if (c.ready(endOfFramePhase)) c.step();
			}
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>Circle overlaps by sort and sweep along x; a pair is keyed with the older collider first.</summary>
		static void physics()
		{
			List<Collider2D> live = new List<Collider2D>(colliders.Count);
			foreach (Collider2D c in colliders)
				if (!c.destroyed && c.enabled && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) live.Add(c);
			int n = live.Count;
			Vector2[] centre = new Vector2[n];
			float[] radius = new float[n], left = new float[n];
			int[] order = new int[n];
			for (int i = 0; i < n; i++)
			{
				centre[i] = live[i].worldCentre(); radius[i] = live[i].worldRadius();
				left[i] = centre[i].x - radius[i]; order[i] = i;
			}
			Array.Sort((float[])left.Clone(), order);
			Dictionary<long, (Collider2D, Collider2D)> now = new Dictionary<long, (Collider2D, Collider2D)>(touching.Count);
			List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
			for (int a = 0; a < n; a++)
			{
				int i = order[a];
				float right = centre[i].x + radius[i];
				for (int b = a + 1; b < n; b++)
				{
					int j = order[b];
					if (left[j] > right) break;
					if (!live[i].isTrigger && !live[j].isTrigger) continue;
					float r = radius[i] + radius[j];
					if ((centre[i] - centre[j]).sqrMagnitude > r * r) continue;
					(Collider2D, Collider2D) pair = live[i].serial < live[j].serial ? (live[i], live[j]) : (live[j], live[i]);
					long key = ((long)pair.Item1.serial << 32) | (uint)pair.Item2.serial;
					now[key] = pair;
					if (!touching.ContainsKey(key)) entered.Add(pair);
				}
			}
			entered.Sort((p, q) => p.Item1.serial != q.Item1.serial ? p.Item1.serial.CompareTo(q.Item1.serial) : p.Item2.serial.CompareTo(q.Item2.serial));
			List<(Collider2D, Collider2D)> exited = touching.Where(p => !now.ContainsKey(p.Key) && !p.Value.Item1.destroyed && !p.Value.Item2.destroyed).Select(p => p.Value).ToList();
			touching = now;
			foreach ((Collider2D a, Collider2D b) in entered) { send(a, b, "OnTriggerEnter2D"); send(b, a, "OnTriggerEnter2D"); }
			foreach ((Collider2D a, Collider2D b) in exited) { send(a, b, "OnTriggerExit2D"); send(b, a, "OnTriggerExit2D"); }
		}

		/// <summary>The scene's objects in creation order; Remove looks from the end, by reference (destroyed objects compare equal to each other).</summary>
		internal class SceneObjects : List<GameObject>
		{
			public new bool Remove(GameObject g)
			{
				for (int i = Count - 1; i >= 0; i--)
					if (ReferenceEquals(this[i], g)) { RemoveAt(i); return true; }
				return false;
			}
		}

		static void send(Collider2D to, Collider2D other, string name)
		{
			if (to.destroyed || other.destroyed) return;
			foreach (MonoBehaviour b in to.gameObject.GetComponents<MonoBehaviour>())
				if (b.has(name)) message(b, name, other);
		}

		static void endOfFrame()
		{
			foreach ((Object obj, float at) d in destroyQueue.Where(d => d.at <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				destroyNow(d.obj);
			}
		}

		internal static void queueDestroy(Object obj, float t) { destroyQueue.Add((obj, Time.time + t)); }

		internal static void destroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList()) destroyNow(child.gameObject);
				go.destroyed = true;
				foreach (Component c in go.components.ToList()) destroyNow(c);
				go.transform.detach();
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform && !c.gameObject.destroyed) return;
				if (c is MonoBehaviour b)
				{
					b.StopAllCoroutines();
					if (b.awoken && b.has("OnDestroy")) message(b, "OnDestroy");
					behaviours.Remove(b);
					invokes.RemoveAll(i => i.owner == (object)b);
				}
				c.destroyed = true;
				if (c is Collider2D col) colliders.Remove(col);
				if (!c.gameObject.destroyed) c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		/// <summary>Frames for the given seconds of game time (real time while paused moves only the clock).</summary>
		public static void Run(float seconds)
		{
			if (Time.timeScale == 0) { AdvanceClock(seconds); return; }
			for (int n = (int)Math.Round(seconds / frameTime); n > 0 && !quitRequested; n--) Frame();
		}

		/// <summary>Moves real time on without running frames, as the phone's clock runs while the app sleeps.</summary>
		public static void AdvanceClock(float seconds) { Time.realtime += seconds; }

		public static void Pause(bool paused) { broadcast("OnApplicationPause", paused); }

		public static void Quit()
		{
			broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
			quitRequested = true;
		}

		static void broadcast(string name, object arg)
		{
			foreach (MonoBehaviour b in behaviours.ToList()) if (!b.destroyed && b.has(name)) message(b, name, arg);
		}
	}
}
