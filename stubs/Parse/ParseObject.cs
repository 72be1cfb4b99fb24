// Stand-in for the Parse SDK: ParseObject and ParseRelation, kept in the in-memory ParseStore.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		internal Dictionary<string, object> fields = new Dictionary<string, object>();
		readonly HashSet<string> dirty = new HashSet<string>();
		internal readonly List<Tuple<string, ParseObject>> relationOps = new List<Tuple<string, ParseObject>>();
		bool dataAvailable = true;

		public ParseObject(string className)
		{
			ClassName = className;
		}

		public string ClassName { get; private set; }

		public string ObjectId { get; internal set; }

		public static ParseObject Create(string className)
		{
			switch (className)
			{
				case "_User": return new ParseUser();
				case "_Installation": return new ParseInstallation();
				default: return new ParseObject(className);
			}
		}

		internal static ParseObject CreatePointer(string className, string id)
		{
			ParseObject obj = Create(className);
			obj.ObjectId = id;
			obj.dataAvailable = false;
			return obj;
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}

		// A missing key throws KeyNotFoundException, as the SDK did.
		public object this[string key]
		{
			get { return fields[key]; }
			set
			{
				fields[key] = value;
				dirty.Add(key);
			}
		}

		public T Get<T>(string key)
		{
			return Conv.To<T>(this[key]);
		}

		public bool TryGetValue<T>(string key, out T result)
		{
			return Conv.TryGet(fields, key, out result);
		}

		public bool ContainsKey(string key)
		{
			return fields.ContainsKey(key);
		}

		public void Remove(string key)
		{
			fields.Remove(key);
			dirty.Add(key);
		}

		public void Increment(string key)
		{
			object v = fields.GetValueOrDefault(key) ?? 0L;
			// The new value is worked out from the local copy and later saved as a plain value,
			// unlike the Parse SDK, whose Increment sends an increment that the server adds to the
			// stored number, so increments saved from two copies of one object both count there
			// but only the later save counts here.
			this[key] = v is double || v is float ? Convert.ToDouble(v) + 1 : (object)(Convert.ToInt64(v) + 1);
		}

		public ParseRelation<T> GetRelation<T>(string key) where T : ParseObject
		{
			return new ParseRelation<T>(this, key);
		}

		public Task SaveAsync()
		{
			return ParseStore.Run(Save);
		}

		// Writes the changed keys (and relation changes) to the stored row; unsaved objects it points to are saved first.
		internal virtual void Save()
		{
			var children = dirty.Select(k => fields.GetValueOrDefault(k)).OfType<ParseObject>()
				.Concat(relationOps.Select(op => op.Item2)).Where(c => c.ObjectId == null && c != this).ToList();
			foreach (ParseObject child in children)
			{
				child.Save();
			}
			Row row;
			if (ObjectId == null)
			{
				row = ParseStore.Insert(ClassName);
				ObjectId = row.Id;
			}
			else
			{
				row = ParseStore.Find(ClassName, ObjectId);
				if (row == null)
				{
					throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found for update.");
				}
			}
			foreach (string key in dirty)
			{
				object v;
				if (fields.TryGetValue(key, out v))
				{
					row.Fields[key] = ParseStore.Encode(v);
				}
				else
				{
					row.Fields.Remove(key);
				}
			}
			foreach (var op in relationOps)
			{
				RelationIds rel = row.Fields.GetValueOrDefault(op.Item1) as RelationIds;
				if (rel == null)
				{
					row.Fields[op.Item1] = rel = new RelationIds { TargetClass = op.Item2.ClassName };
				}
				if (!rel.Ids.Contains(op.Item2.ObjectId))
				{
					rel.Ids.Add(op.Item2.ObjectId);
				}
			}
			dirty.Clear();
			relationOps.Clear();
			row.UpdatedAt = ParseStore.Now();
			dataAvailable = true;
		}

		// Takes the stored values; keys changed here and not yet saved keep their local value.
		internal void Load(Row row, IEnumerable<string> include = null)
		{
			var old = fields;
			fields = new Dictionary<string, object>();
			foreach (var e in row.Fields)
			{
				if (!(e.Value is RelationIds))
				{
					// Only a key named exactly in include comes with its data, and only one level
					// deep; a dotted path such as "a.b" matches no key here, unlike the Parse SDK,
					// which brings along each object on the path.
					fields[e.Key] = ParseStore.Decode(e.Value, include != null && include.Contains(e.Key));
				}
			}
			foreach (string key in dirty)
			{
				object v;
				if (old.TryGetValue(key, out v))
				{
					fields[key] = v;
				}
				else
				{
					fields.Remove(key);
				}
			}
			dataAvailable = true;
		}

		internal void Fetch()
		{
			if (ObjectId == null)
			{
				throw new ParseException(ParseException.ErrorCode.MissingObjectId, "Cannot fetch an object without an objectId.");
			}
			Row row = ParseStore.Find(ClassName, ObjectId);
			if (row == null)
			{
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
			}
			Load(row);
		}

		public Task<ParseObject> FetchAsync()
		{
			return ParseStore.Run(() => { Fetch(); return this; });
		}

		public Task<ParseObject> FetchIfNeededAsync()
		{
			return ParseStore.Run(() =>
			{
				if (!dataAvailable)
				{
					Fetch();
				}
				return this;
			});
		}

		public static Task FetchAllAsync<T>(IEnumerable<T> objects) where T : ParseObject
		{
			return ParseStore.Run(() =>
			{
				foreach (T obj in objects.ToList())
				{
					obj.Fetch();
				}
			});
		}

		public Task DeleteAsync()
		{
			return ParseStore.Run(() =>
			{
				if (ObjectId != null)
				{
					ParseStore.Delete(ClassName, ObjectId);
				}
			});
		}

		public override string ToString()
		{
			return ClassName + " " + ObjectId + " {" + string.Join(", ", fields.Select(e => e.Key + ": " + e.Value)) + "}";
		}
	}

	// A to-many relation of an object; Add takes effect when the owner is saved.
	public class ParseRelation<T> where T : ParseObject
	{
		readonly ParseObject owner;
		readonly string key;

		internal ParseRelation(ParseObject owner, string key)
		{
			this.owner = owner;
			this.key = key;
		}

		public void Add(T obj)
		{
			owner.relationOps.Add(Tuple.Create(key, (ParseObject)obj));
		}

		public ParseQuery<T> Query
		{
			get { return new ParseQuery<T>(null).RelatedTo(owner.ClassName, owner.ObjectId, key); }
		}
	}
}
