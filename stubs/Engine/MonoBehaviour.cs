// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions: messages called by name
// (private too), StartCoroutine/StopCoroutine, Invoke. Driven by PlayerLoop; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int readyFrame;
		internal float resumeAt;
		/// <summary>When it fell due (the yield's time, plus the wait); due coroutines resume in this order, as Unity's delayed calls do.</summary>
		internal float dueAt;
		internal bool endOfFrame;
		internal Coroutine waitFor;

		internal bool ready(bool endOfFramePhase)
		{
			if (done || endOfFrame != endOfFramePhase) return false;
			if (waitFor != null && !waitFor.done) return false;
			return Time.frameCount >= readyFrame && Time.time >= resumeAt;
		}

		internal void step()
		{
			PlayerLoop.running = this;
			try
			{
				while (!done)
				{
					IEnumerator top = stack.Peek();
					if (!top.MoveNext())
					{
						stack.Pop();
						if (stack.Count == 0) { done = true; break; }
						continue;
					}
					object y = top.Current;
					if (y is IEnumerator nested) { stack.Push(nested); continue; }
					endOfFrame = y is WaitForEndOfFrame;
					waitFor = y as Coroutine;
					readyFrame = endOfFrame ? Time.frameCount : Time.frameCount + 1;
					resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
					dueAt = y is WaitForSeconds ? resumeAt : Time.time;
					break;
				}
			}
			catch (Exception e)
			{
				done = true;
				PlayerLoop.report(e);
			}
			finally { PlayerLoop.running = null; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
		[NonSerialized] internal Action update;


		public Coroutine StartCoroutine(IEnumerator routine) { return start(routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			return start((IEnumerator)callByName(methodName, value, false), methodName);
		}

		/// <summary>
		/// This stub starts the coroutine and runs it to its first yield even when the object is
		/// inactive, whereas Unity logs an error and starts nothing; such a coroutine is dropped
		/// only by the next coroutine pass of PlayerLoop.
		/// </summary>
		Coroutine start(IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = this, root = routine, methodName = methodName };
			c.stack.Push(routine);
			PlayerLoop.coroutines.Add(c);
			c.step();
			return c;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in PlayerLoop.coroutines) if (c.owner == (object)this && c.root == routine) c.done = true; }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in PlayerLoop.coroutines) if (c.owner == (object)this && c.methodName == methodName) c.done = true; }
		public void StopAllCoroutines() { foreach (Coroutine c in PlayerLoop.coroutines) if (c.owner == (object)this) c.done = true; }

		public void Invoke(string methodName, float time) { PlayerLoop.invokes.Add(new PlayerLoop.Invocation { owner = this, method = methodName, at = Time.time + time, frame = Time.frameCount + 1 }); }
		public void CancelInvoke(string methodName) { PlayerLoop.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }
		public void CancelInvoke() { PlayerLoop.invokes.RemoveAll(i => i.owner == (object)this); }

		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] methods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name) list.Add(m);
			return methodCache[(type, name)] = list.ToArray();
		}

		internal bool has(string name) { return methods(GetType(), name).Length > 0; }

		/// <summary>Calls a method by name as Unity's messages do: arg, if given, is converted to the parameter type.</summary>
		internal object callByName(string name, object arg, bool optional)
		{
			foreach (MethodInfo m in methods(GetType(), name))
			{
				object[] args = PlayerLoop.bind(m.GetParameters(), arg);
				if (args == null) continue;
				try { return m.Invoke(this, args); }
				catch (TargetInvocationException e) { throw e.InnerException; }
			}
			if (optional) return null;
			throw new MissingMethodException(GetType().Name, name);
		}
	}
}
