// Stand-in for the Parse SDK: ParseQuery<T>, an immutable query builder run against the in-memory ParseStore.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		readonly string className;
		List<Func<Row, bool>> conditions = new List<Func<Row, bool>>();
		List<Tuple<string, bool>> order = new List<Tuple<string, bool>>();
		List<string> include = new List<string>();
		string[] relatedTo;
		int skip, limit = -1;

		public ParseQuery(string className)
		{
			this.className = className;
		}

		ParseQuery<T> With(Action<ParseQuery<T>> change)
		{
			var q = (ParseQuery<T>)MemberwiseClone();
			q.conditions = new List<Func<Row, bool>>(conditions);
			q.order = new List<Tuple<string, bool>>(order);
			q.include = new List<string>(include);
			change(q);
			return q;
		}

		ParseQuery<T> Where(string key, object value, Func<object, object, bool> test)
		{
			object encoded = ParseStore.Encode(value);
			return With(q => q.conditions.Add(r => test(ParseStore.Field(r, key), encoded)));
		}

		static bool InRange(object v, object bound, Func<int, bool> ok)
		{
			return v != null && (ParseStore.IsNumber(v) && ParseStore.IsNumber(bound) || v.GetType() == bound.GetType())
				&& ok(ParseStore.Compare(v, bound));
		}

		// On a list field, equality means the list holds the value.
		static bool Equal(object v, object e)
		{
			var list = v as List<object>;
			return list != null && !(e is List<object>) ? list.Any(x => ParseStore.Same(x, e)) : ParseStore.Same(v, e);
		}

		internal ParseQuery<T> RelatedTo(string ownerClass, string ownerId, string key)
		{
			return With(q => q.relatedTo = new[] { ownerClass, ownerId, key });
		}

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			return Where(key, value, Equal);
		}

		public ParseQuery<T> WhereNotEqualTo(string key, object value)
		{
			return Where(key, value, (v, e) => !Equal(v, e));
		}

		public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value)
		{
			return Where(key, value, (v, e) => InRange(v, e, c => c >= 0));
		}

		public ParseQuery<T> WhereLessThanOrEqualTo(string key, object value)
		{
			return Where(key, value, (v, e) => InRange(v, e, c => c <= 0));
		}

		public ParseQuery<T> WhereExists(string key)
		{
			return Where(key, null, (v, e) => v != null);
		}

		public ParseQuery<T> OrderBy(string key)
		{
			return With(q => q.order = new List<Tuple<string, bool>> { Tuple.Create(key, false) });
		}

		public ParseQuery<T> OrderByDescending(string key)
		{
			return With(q => q.order = new List<Tuple<string, bool>> { Tuple.Create(key, true) });
		}

		public ParseQuery<T> Skip(int count)
		{
			return With(q => q.skip = count);
		}

		public ParseQuery<T> Limit(int count)
		{
			return With(q => q.limit = count);
		}

		public ParseQuery<T> Include(string key)
		{
			return With(q => q.include.Add(key));
		}

		// Every matching row in order; a relation query reads the owner's stored relation.
		List<Row> Match(out string cls)
		{
			cls = className;
			IEnumerable<Row> rows;
			if (relatedTo != null)
			{
				Row owner = ParseStore.Find(relatedTo[0], relatedTo[1]);
				RelationIds rel = owner == null ? null : owner.Fields.GetValueOrDefault(relatedTo[2]) as RelationIds;
				if (rel == null)
				{
					return new List<Row>();
				}
				cls = rel.TargetClass;
				rows = ParseStore.Rows(cls).Where(r => rel.Ids.Contains(r.Id));
			}
			else
			{
				rows = ParseStore.Rows(cls);
			}
			rows = rows.Where(r => conditions.All(c => c(r))).ToList();
			var comparer = Comparer<object>.Create(ParseStore.Compare);
			IOrderedEnumerable<Row> sorted = null;
			foreach (var o in order)
			{
				string key = o.Item1;
				Func<Row, object> field = r => ParseStore.Field(r, key);
				sorted = sorted == null
					? (o.Item2 ? rows.OrderByDescending(field, comparer) : rows.OrderBy(field, comparer))
					: (o.Item2 ? sorted.ThenByDescending(field, comparer) : sorted.ThenBy(field, comparer));
			}
			return (sorted ?? rows).ToList();
		}

		T Make(string cls, Row row)
		{
			return (T)ParseStore.Materialize(cls, row, include);
		}

		static ParseException NotFound()
		{
			return new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query.");
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			return ParseStore.Run(() =>
			{
				string cls;
				var rows = Match(out cls).Skip(skip).Take(limit < 0 ? 100 : limit);
				return (IEnumerable<T>)rows.Select(r => Make(cls, r)).ToList();
			});
		}

		public Task<T> FirstAsync()
		{
			return ParseStore.Run(() =>
			{
				string cls;
				Row row = Match(out cls).Skip(skip).FirstOrDefault();
				if (row == null)
				{
					throw NotFound();
				}
				return Make(cls, row);
			});
		}

		public Task<T> GetAsync(string objectId)
		{
			return ParseStore.Run(() =>
			{
				string cls;
				Row row = Match(out cls).FirstOrDefault(r => r.Id == objectId);
				if (row == null)
				{
					throw NotFound();
				}
				return Make(cls, row);
			});
		}

		public Task<int> CountAsync()
		{
			return ParseStore.Run(() =>
			{
				string cls;
				return Match(out cls).Count;
			});
		}
	}
}
