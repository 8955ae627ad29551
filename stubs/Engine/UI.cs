// Stand-in for Unity's UI (UnityEngine.UI Text, Image, Slider, Button) and UnityEvent: plain state and
// listeners the host's commands press. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Listeners added at run time, plus persistent ones (target and method) that a prefab copy keeps.</summary>
	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();
		List<(Object target, string method, object arg)> persistent = new List<(Object, string, object)>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		/// <summary>Host: a listener wired in the scene, as the inspector does.</summary>
		public void AddPersistentListener(Object target, string method, object arg = null) { persistent.Add((target, method, arg)); }

		public void Invoke()
		{
			foreach ((Object target, string method, object arg) p in persistent.ToList())
			{
				if (!p.target) continue;
				if (p.target is MonoBehaviour b) b.callByName(p.method, p.arg, false);
				else if (p.target is GameObject g) GameObjectCommands.call(g, p.method, p.arg);
			}
			foreach (UnityAction a in listeners.ToList()) a();
		}

		internal UnityEvent copy(Dictionary<object, object> map)
		{
			UnityEvent e = (UnityEvent)Activator.CreateInstance(GetType());
			foreach ((Object target, string method, object arg) p in persistent)
				e.persistent.Add(((Object)Prefab.remap(p.target, map), p.method, p.arg));
			return e;
		}
	}

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg); }
	}
}

namespace UnityEngine
{
	/// <summary>The GameObject methods that a scene's button may be wired to.</summary>
	public static class GameObjectCommands
	{
		public static bool call(GameObject g, string method, object arg)
		{
			switch (method)
			{
				case "SetActive": g.SetActive(arg is bool b ? b : bool.Parse(arg.ToString())); return true;
				case "Destroy": Object.Destroy(g); return true;
				default: return false;
			}
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform
		{
			get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
		}
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public bool preserveAspect;
	}

	public class Selectable : Behaviour
	{
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		public class SliderEvent : Events.UnityEvent<float> { }
		/// <summary>
		/// Setting minValue or maxValue in this stub neither re-clamps the current value nor raises
		/// onValueChanged, as Unity's Slider does; only the value setter clamps.
		/// </summary>
		public float minValue = 0f;
		public float maxValue = 1f;
		[NonSerialized] public SliderEvent onValueChanged = new SliderEvent();
		float current;
		public float value
		{
			get { return current; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
