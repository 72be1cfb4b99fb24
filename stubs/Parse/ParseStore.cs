// Stand-in for the Parse server's data: an in-memory store of rows per class, shared by every client object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	// One stored row. Values are kept encoded: numbers as long/double, lists as List<object>,
	// maps as Dictionary<string, object>, objects as Ptr, relations as RelationIds.
	internal class Row
	{
		public string Id;
		public DateTime CreatedAt, UpdatedAt;
		public Dictionary<string, object> Fields = new Dictionary<string, object>();
	}

	internal class Ptr
	{
		public string ClassName, Id;
		public Ptr(string className, string id)
		{
			ClassName = className;
			Id = id;
		}
	}

	internal class RelationIds
	{
		public string TargetClass;
		public List<string> Ids = new List<string>();
	}

	internal static class ParseStore
	{
		static readonly Dictionary<string, List<Row>> classes = new Dictionary<string, List<Row>>();
		static long nextId;
		static DateTime clock = new DateTime(2016, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		internal static readonly Dictionary<string, string> Passwords = new Dictionary<string, string>();

		public static void Clear()
		{
			classes.Clear();
			Passwords.Clear();
			nextId = 0;
		}

		public static List<Row> Rows(string className)
		{
			if (className == null)
			{
				return new List<Row>();
			}
			List<Row> rows;
			if (!classes.TryGetValue(className, out rows))
			{
				classes[className] = rows = new List<Row>();
			}
			return rows;
		}

		public static Row Find(string className, string id)
		{
			return id == null ? null : Rows(className).FirstOrDefault(r => r.Id == id);
		}

		public static Row Insert(string className)
		{
			DateTime now = Now();
			// Ids are sequential ("o" and nine digits) and restart after Clear, unlike Parse
			// Server, which gives random ten-character alphanumeric ids.
			Row row = new Row { Id = "o" + (++nextId).ToString("D9"), CreatedAt = now, UpdatedAt = now };
			Rows(className).Add(row);
			return row;
		}

		public static void Delete(string className, string id)
		{
			Rows(className).RemoveAll(r => r.Id == id);
		}

		// Strictly increasing timestamps, so ordering by createdAt follows creation order.
		public static DateTime Now()
		{
			DateTime now = DateTime.UtcNow;
			// Times keep full tick precision, and a clash moves on by one tick, unlike Parse
			// Server, which stores createdAt and updatedAt to the millisecond.
			clock = now > clock ? now : clock.AddTicks(1);
			return clock;
		}

		public static object Encode(object v)
		{
			if (v == null || v is string || v is bool || v is DateTime || v is Ptr || v is RelationIds)
			{
				return v;
			}
			ParseObject po = v as ParseObject;
			if (po != null)
			{
				return new Ptr(po.ClassName, po.ObjectId);
			}
			if (v is float || v is double || v is decimal)
			{
				return Convert.ToDouble(v, CultureInfo.InvariantCulture);
			}
			if (v is IConvertible && v.GetType().IsPrimitive)
			{
				return Convert.ToInt64(v, CultureInfo.InvariantCulture);
			}
			IDictionary dict = v as IDictionary;
			if (dict != null)
			{
				var d = new Dictionary<string, object>();
				foreach (DictionaryEntry e in dict)
				{
					d[e.Key.ToString()] = Encode(e.Value);
				}
				return d;
			}
			IEnumerable list = v as IEnumerable;
			if (list != null)
			{
				return list.Cast<object>().Select(Encode).ToList();
			}
			return v;
		}

		// Turns a stored value into what a client sees; pointers named in include come with their data.
		public static object Decode(object v, bool withData = false)
		{
			Ptr p = v as Ptr;
			if (p != null)
			{
				Row row = withData ? Find(p.ClassName, p.Id) : null;
				return row != null ? Materialize(p.ClassName, row) : ParseObject.CreatePointer(p.ClassName, p.Id);
			}
			var d = v as Dictionary<string, object>;
			if (d != null)
			{
				return d.ToDictionary(e => e.Key, e => Decode(e.Value));
			}
			var l = v as List<object>;
			if (l != null)
			{
				return l.Select(x => Decode(x)).ToList();
			}
			return v;
		}

		public static ParseObject Materialize(string className, Row row, IEnumerable<string> include = null)
		{
			ParseObject obj = ParseObject.CreatePointer(className, row.Id);
			obj.Load(row, include);
			return obj;
		}

		// Field value as queries see it (createdAt, updatedAt and objectId come from the row).
		public static object Field(Row row, string key)
		{
			switch (key)
			{
				case "objectId": return row.Id;
				case "createdAt": return row.CreatedAt;
				case "updatedAt": return row.UpdatedAt;
			}
			object v;
			return row.Fields.TryGetValue(key, out v) ? v : null;
		}

		public static bool IsNumber(object v)
		{
			return v is long || v is double || v is int || v is float;
		}

		public static bool Same(object a, object b)
		{
			if (a == null || b == null)
			{
				return a == null && b == null;
			}
			Ptr pa = a as Ptr, pb = b as Ptr;
			if (pa != null || pb != null)
			{
				return pa != null && pb != null && pa.ClassName == pb.ClassName && pa.Id != null && pa.Id == pb.Id;
			}
			if (IsNumber(a) && IsNumber(b))
			{
				return Convert.ToDouble(a) == Convert.ToDouble(b);
			}
			return a.Equals(b);
		}

		// Missing values sort first.
		public static int Compare(object a, object b)
		{
			if (a == null || b == null)
			{
				return (a == null ? 0 : 1) - (b == null ? 0 : 1);
			}
			if (IsNumber(a) && IsNumber(b))
			{
				return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			}
			if (a is string && b is string)
			{
				return string.CompareOrdinal((string)a, (string)b);
			}
			if (a is DateTime && b is DateTime)
			{
				return ((DateTime)a).CompareTo((DateTime)b);
			}
			return 0;
		}

		// Runs an operation now; a ParseException becomes the fault of the returned task.
		public static Task<T> Run<T>(Func<T> op)
		{
			try
			{
				return Task.FromResult(op());
			}
			catch (ParseException e)
			{
				return Task.FromException<T>(e);
			}
		}

		public static Task Run(Action op)
		{
			return Run<bool>(() => { op(); return true; });
		}
	}

	// The typed conversions of Get<T>, TryGetValue<T> and cloud results.
	internal static class Conv
	{
		public static T To<T>(object v)
		{
			return (T)To(v, typeof(T));
		}

		public static object To(object v, Type t)
		{
			if (v == null)
			{
				if (!t.IsValueType)
				{
					return null;
				}
				throw new InvalidCastException("null is not " + t.Name);
			}
			if (t.IsInstanceOfType(v))
			{
				return v;
			}
			if (ParseStore.IsNumber(v) && (t.IsPrimitive || t == typeof(decimal)) && t != typeof(bool) && t != typeof(char))
			{
				return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
			}
			if (t.IsGenericType && !(v is string))
			{
				Type[] args = t.GetGenericArguments();
				Type def = t.GetGenericTypeDefinition();
				IDictionary dict = v as IDictionary;
				if (args.Length == 2 && args[0] == typeof(string) && dict != null
					&& (def == typeof(IDictionary<,>) || def == typeof(Dictionary<,>)))
				{
					IDictionary result = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
					foreach (DictionaryEntry e in dict)
					{
						result[e.Key.ToString()] = To(e.Value, args[1]);
					}
					return result;
				}
				IEnumerable list = v as IEnumerable;
				if (args.Length == 1 && list != null && t.IsAssignableFrom(typeof(List<>).MakeGenericType(args)))
				{
					IList result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(args));
					foreach (object x in list)
					{
						result.Add(To(x, args[0]));
					}
					return result;
				}
			}
			throw new InvalidCastException(v.GetType().Name + " is not " + t.Name);
		}

		// The key's value as T; false when the key is missing or its value does not convert.
		public static bool TryGet<T>(Dictionary<string, object> map, string key, out T value)
		{
			object v;
			if (map.TryGetValue(key, out v))
			{
				return TryTo(v, out value);
			}
			value = default(T);
			return false;
		}

		public static bool TryTo<T>(object v, out T value)
		{
			try
			{
				value = To<T>(v);
				return true;
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
			{
				value = default(T);
				return false;
			}
		}
	}
}
