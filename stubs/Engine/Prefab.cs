// Stand-in for Unity's prefab assets and Instantiate: a prefab is a hierarchy kept out of the scene;
// a copy gets new component instances, serialised fields copied and references inside the copied
// hierarchy pointed at the copies. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Prefab
	{
		internal static bool building;

		/// <summary>Builds an asset: every GameObject made inside build stays out of the scene (no Awake, Start, Update or Find).</summary>
		public static GameObject Build(Func<GameObject> build)
		{
			bool was = building;
			building = true;
			try { return build(); }
			finally { building = was; }
		}

		internal static GameObject copy(GameObject source)
		{
			Dictionary<object, object> map = new Dictionary<object, object>();
			List<(Component from, Component to)> pairs = new List<(Component, Component)>();
			GameObject root = clone(source, null, map, pairs);
			foreach ((Component from, Component to) in pairs) copyFields(from, to, map);
			root.name = source.name + "(Clone)";
			if (!root.isAsset)
				foreach ((Component from, Component to) in pairs)
					if (to is MonoBehaviour b) PlayerLoop.awake(b);
			return root;
		}

		static GameObject clone(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			GameObject g = new GameObject(s.name);
			g.tag = s.tag;
			g.layer = s.layer;
			if (s.transform is RectTransform) g.AddComponent<RectTransform>();
			map[s] = g;
			map[s.transform] = g.transform;
			pairs.Add((s.transform, g.transform));
			if (parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
			foreach (Component c in s.components.Skip(1).Where(c => !c.destroyed))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.owner = g;
				g.components.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in s.transform.children) clone(child.gameObject, g.transform, map, pairs);
			if (!s.activeSelf) g.SetActive(false);
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> serialised = new Dictionary<Type, FieldInfo[]>();

		static void copyFields(Component from, Component to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in fieldsOf(from.GetType())) f.SetValue(to, remap(f.GetValue(from), map));
		}

		/// <summary>The fields a copy takes over, looked up once per type.</summary>
		static FieldInfo[] fieldsOf(Type type)
		{
			if (serialised.TryGetValue(type, out FieldInfo[] found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Prefab).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.FieldType.IsArray && f.FieldType.GetElementType().IsArray) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					list.Add(f);
				}
			}
			return serialised[type] = list.ToArray();
		}

		internal static object remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object) return map.TryGetValue(v, out object n) ? n : v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(remap(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in list) copy.Add(remap(o, map));
				return copy;
			}
			if (v is UnityEngine.Events.UnityEvent e) return e.copy(map);
			// Any other value, such as an instance of a plain serialisable class, is shared by
			// reference between original and copy here, whereas Unity's Instantiate gives the copy
			// its own instance.
			return v;
		}
	}
}
