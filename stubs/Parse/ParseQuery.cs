// Stand-in for Parse's ParseQuery<T>: the constraints, includes, order and paging the game uses, run on the server stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse {
	public class ParseQuery<T> where T : ParseObject {
		readonly string m_className;
		Dictionary<string, object> m_where = new Dictionary<string, object>();
		List<string> m_order = new List<string>();
		List<string> m_includes = new List<string>();
		int m_skip;
		int m_limit = -1;

		public ParseQuery() : this(ParseObject.ClassNameOf(typeof(T))) {
		}

		public ParseQuery(string className) {
			if (string.IsNullOrEmpty(className)) {
				throw new ArgumentException("A query needs a class name");
			}
			m_className = className;
			ParseObject.RegisterType(typeof(T), className);
		}

		ParseQuery<T> Copy() {
			var query = new ParseQuery<T>(m_className);
			query.m_where = (Dictionary<string, object>)ParseWire.Copy(m_where);
			query.m_order = new List<string>(m_order);
			query.m_includes = new List<string>(m_includes);
			query.m_skip = m_skip;
			query.m_limit = m_limit;
			return query;
		}

		ParseQuery<T> WithCondition(string key, string op, object value) {
			var query = Copy();
			object existing;
			var conditions = query.m_where.TryGetValue(key, out existing) ? existing as Dictionary<string, object> : null;
			if (conditions == null || ParseWire.TypeOf(conditions) != null || !conditions.Keys.All(k => k.StartsWith("$"))) {
				conditions = new Dictionary<string, object>();
				query.m_where[key] = conditions;
			}
			conditions[op] = ParseWire.Encode(value);
			return query;
		}

		public ParseQuery<T> WhereEqualTo(string key, object value) {
			var query = Copy();
			query.m_where[key] = ParseWire.Encode(value);
			return query;
		}

		public ParseQuery<T> WhereNotEqualTo(string key, object value) {
			return WithCondition(key, "$ne", value);
		}

		public ParseQuery<T> WhereGreaterThan(string key, object value) {
			return WithCondition(key, "$gt", value);
		}

		public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value) {
			return WithCondition(key, "$gte", value);
		}

		public ParseQuery<T> WhereLessThanOrEqualTo(string key, object value) {
			return WithCondition(key, "$lte", value);
		}

		public ParseQuery<T> WhereExists(string key) {
			return WithCondition(key, "$exists", true);
		}

		public ParseQuery<T> WhereDoesNotExist(string key) {
			return WithCondition(key, "$exists", false);
		}

		public ParseQuery<T> Include(string path) {
			var query = Copy();
			query.m_includes.Add(path);
			return query;
		}

		public ParseQuery<T> OrderByDescending(string key) {
			var query = Copy();
			query.m_order = new List<string> { "-" + key };
			return query;
		}

		public ParseQuery<T> Skip(int count) {
			var query = Copy();
			query.m_skip += count;
			return query;
		}

		public ParseQuery<T> Limit(int count) {
			var query = Copy();
			query.m_limit = count;
			return query;
		}

		// Objects matching this query or any of the others.
		public ParseQuery<T> Or(params ParseQuery<T>[] others) {
			var query = Copy();
			var alternatives = new List<object> { ParseWire.Copy(m_where) };
			foreach (ParseQuery<T> other in others) {
				if (other.m_className != m_className) {
					throw new ArgumentException("All queries of an Or must be on one class");
				}
				alternatives.Add(ParseWire.Copy(other.m_where));
			}
			query.m_where = new Dictionary<string, object> { { "$or", alternatives } };
			return query;
		}

		public Task<IEnumerable<T>> FindAsync() {
			return ParseClient.Run(() => Find(m_skip, m_limit));
		}

		public Task<T> FirstAsync() {
			return ParseClient.Run(() => {
				T first = Find(m_skip, 1).FirstOrDefault();
				if (first == null) {
					throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query.");
				}
				return first;
			});
		}

		public Task<int> CountAsync() {
			return ParseClient.Run(() => ParseServer.Count(m_className, m_where));
		}

		/// <summary>
		/// Unlike Parse, whose GetAsync looks the id up on a fresh query that keeps only this
		/// query's includes, this stub adds the objectId condition to this query. Its other
		/// constraints and skip therefore still apply: after Skip(1), an existing id gives
		/// ObjectNotFound.
		/// </summary>
		public Task<T> GetAsync(string objectId) {
			return WhereEqualTo("objectId", objectId).FirstAsync();
		}

		IEnumerable<T> Find(int skip, int limit) {
			List<object> rows = ParseServer.Find(m_className, m_where, m_order, skip, limit, m_includes);
			var seen = new Dictionary<string, ParseObject>();
			var results = new List<T>();
			foreach (Dictionary<string, object> row in rows) {
				ParseObject obj = ParseWire.Instance(m_className, (string)row["objectId"], seen, typeof(T));
				obj.MergeFromServer(row, seen);
				results.Add((T)obj);
			}
			return results;
		}
	}
}
