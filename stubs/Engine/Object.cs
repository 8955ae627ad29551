// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour): a plain
// engine replacement written from the game's calls, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !alive(a), bNull = !alive(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return alive(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !alive(this); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj, float t = 0f)
		{
			if (!alive(obj)) return;
			PlayerLoop.queueDestroy(obj, t);
		}

		/// <summary>Live components of that type in the scene.</summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return GameObject.live().SelectMany(o => o.GetComponents<T>()).ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return Prefab.copy(go);
			if (original is Component c) return Prefab.copy(c.gameObject).GetComponent(c.GetType());
			// Instantiate of anything but a GameObject or Component throws here, unlike Unity,
			// which also copies other Object types such as ScriptableObject.
			throw new ArgumentException("Instantiate of " + original);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public bool CompareTag(string t) { return owner.tag == t; }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field here, so changing it sends no OnEnable or OnDisable, unlike
		/// Unity's enabled property.
		/// </summary>
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return enabled && owner.activeInHierarchy; } }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool isAsset;
		[NonSerialized] bool active = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = Prefab.building;
			Transform t = new Transform();
			t.owner = this;
			components.Add(t);
			if (!isAsset) PlayerLoop.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			// Activation here stops coroutines and sends only Awake to components not yet awoken,
			// whereas Unity also sends OnDisable and OnEnable.
			if (!value) foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true)) b.StopAllCoroutines();
			else if (!isAsset) foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>()) PlayerLoop.awake(b);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (transform is RectTransform existing) return existing;
				RectTransform rt = new RectTransform();
				rt.replace(transform);
				components[0] = rt;
				return rt;
			}
			if (typeof(UI.Graphic).IsAssignableFrom(type) || typeof(UI.Selectable).IsAssignableFrom(type)) AddComponent(typeof(RectTransform));
			Component c = (Component)Activator.CreateInstance(type);
			c.owner = this;
			components.Add(c);
			if (c is MonoBehaviour b && !isAsset && activeInHierarchy) PlayerLoop.awake(b);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (c is T t && !c.destroyed) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			collect(this, found, includeInactive);
			return found.ToArray();
		}
		static void collect<T>(GameObject go, List<T> found, bool includeInactive)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToArray()) collect(child.gameObject, found, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null)
		{
			// Passing true makes a message that no component receives a silent no-op here, while
			// Unity's default SendMessageOptions.RequireReceiver logs an error.
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) b.callByName(methodName, value, true);
		}

		internal static IEnumerable<GameObject> live() { return PlayerLoop.objects.Where(o => !o.destroyed && o.activeInHierarchy); }
		public static GameObject Find(string name)
		{
			if (name.Contains("/")) return live().FirstOrDefault(o => path(o) == name.TrimStart('/') || path(o).EndsWith("/" + name));
			return live().FirstOrDefault(o => o.name == name);
		}
		static string path(GameObject o) { return o.transform.parent == null ? o.name : path(o.transform.parent.gameObject) + "/" + o.name; }
		// the tag is compared first: it is cheaper than walking the parents for activeInHierarchy
		public static GameObject FindWithTag(string tag) { return PlayerLoop.objects.FirstOrDefault(o => o.tag == tag && !o.destroyed && o.activeInHierarchy); }
		/// <summary>
		/// A tag that is not defined gives an empty array here, while Unity throws for it;
		/// FindWithTag and CompareTag likewise only compare strings.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return PlayerLoop.objects.Where(o => o.tag == tag && !o.destroyed && o.activeInHierarchy).ToArray(); }
	}
}
