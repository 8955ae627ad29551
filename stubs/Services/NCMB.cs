// Stand-in for the NCMB cloud store SDK: an in-memory table per class on a pretend server; not the vendor's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NCMB
{
	public class NCMBException : Exception
	{
		public NCMBException(string message) : base(message) {}
	}

	public class NCMBObject
	{
		internal readonly string className;
		internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public NCMBObject(string className) { this.className = className; }

		public object this[string key]
		{
			get
			{
				object value;
				if (fields.TryGetValue(key, out value)) return value;
				throw new KeyNotFoundException("NCMB stand-in: no field '" + key + "' in " + className);
			}
			set { fields[key] = value; }
		}

		public void Add(string key, object value) { fields.Add(key, value); }

		public void SaveAsync(Action<NCMBException> callback)
		{
			NCMBException error = NCMBServer.Fault();
			// Each successful save appends a fresh copy as a new row and gives the object no
			// objectId, so saving one object twice leaves two rows, where the NCMB service updates
			// an object that already has an objectId.
			if (error == null) NCMBServer.Table(className).Add(Copy(this));
			UnityEngine.PlayerLoop.Post(() => { if (callback != null) callback(error); });
		}

		internal static NCMBObject Copy(NCMBObject source)
		{
			var copy = new NCMBObject(source.className);
			foreach (var field in source.fields) copy.fields[field.Key] = field.Value;
			return copy;
		}
	}

	public class NCMBQuery<T> where T : NCMBObject
	{
		readonly string className;
		readonly Dictionary<string, object> equalTo = new Dictionary<string, object>();
		string orderKey;

		public int Limit { get; set; }

		public NCMBQuery(string className) { this.className = className; }

		public void OrderByDescending(string key) { orderKey = key; }

		public void WhereEqualTo(string key, object value) { equalTo[key] = value; }

		public void FindAsync(Action<List<T>, NCMBException> callback)
		{
			NCMBException error = NCMBServer.Fault();
			List<T> found = null;
			if (error == null)
			{
				IEnumerable<NCMBObject> rows = NCMBServer.Table(className).Where(Matches);
				if (orderKey != null)
					rows = rows.OrderByDescending(r => r.fields.TryGetValue(orderKey, out object v) ? v : null, Descending.comparer);
				if (Limit > 0) rows = rows.Take(Limit);
				found = new List<T>();
				foreach (NCMBObject row in rows)
				{
					var copy = (T)Activator.CreateInstance(typeof(T), className);
					foreach (var field in row.fields) copy.fields[field.Key] = field.Value;
					found.Add(copy);
				}
			}
			UnityEngine.PlayerLoop.Post(() => callback(found, error));
		}

		bool Matches(NCMBObject row)
		{
			foreach (var condition in equalTo)
			{
				object value;
				if (!row.fields.TryGetValue(condition.Key, out value) || !Same(value, condition.Value)) return false;
			}
			return true;
		}

		static bool Same(object a, object b)
		{
			if (NCMBServer.IsNumber(a) && NCMBServer.IsNumber(b)) return Convert.ToDouble(a) == Convert.ToDouble(b);
			return Equals(a, b);
		}

		/// <summary>Numbers numerically, everything else by ordinal string; a missing field sorts lowest.</summary>
		class Descending : IComparer<object>
		{
			public static readonly Descending comparer = new Descending();

			public int Compare(object a, object b)
			{
				if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
				if (NCMBServer.IsNumber(a) && NCMBServer.IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
				return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
			}
		}
	}

	/// <summary>
	/// The pretend server, for the host and tests: seed and read the tables, or make every request
	/// fail. Requests also fail while the engine reports no network.
	/// </summary>
	public static class NCMBServer
	{
		static readonly Dictionary<string, List<NCMBObject>> tables = new Dictionary<string, List<NCMBObject>>();
		public static bool failing;

		public static void Clear() { tables.Clear(); }

		public static void Seed(string className, params (string key, object value)[] fields)
		{
			var row = new NCMBObject(className);
			foreach (var field in fields) row.fields[field.key] = field.value;
			Table(className).Add(row);
		}

		public static List<NCMBObject> Rows(string className) { return Table(className).Select(NCMBObject.Copy).ToList(); }

		internal static List<NCMBObject> Table(string className)
		{
			List<NCMBObject> table;
			if (!tables.TryGetValue(className, out table)) tables[className] = table = new List<NCMBObject>();
			return table;
		}

		internal static NCMBException Fault()
		{
			if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable) return new NCMBException("no network");
			if (failing) return new NCMBException("server error");
			return null;
		}

		internal static bool IsNumber(object o)
		{
			return o is byte || o is sbyte || o is short || o is ushort || o is int || o is uint || o is long || o is ulong || o is float || o is double || o is decimal;
		}
	}
}
