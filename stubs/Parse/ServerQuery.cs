// Stand-in for the Parse server's query engine: constraint matching, ordering, paging and includes over stored rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Parse {
	internal static class ParseServerQuery {
		internal static List<Dictionary<string, object>> Run(List<Dictionary<string, object>> rows, Dictionary<string, object> where, List<string> order, int skip, int limit) {
			var matches = rows.Where(row => Matches(row, where)).ToList();
			if (order != null && order.Count > 0) {
				IOrderedEnumerable<Dictionary<string, object>> sorted = null;
				foreach (string entry in order) {
					bool descending = entry.StartsWith("-");
					string key = descending ? entry.Substring(1) : entry;
					Func<Dictionary<string, object>, object> field = row => Field(row, key);
					var comparer = Comparer<object>.Create(CompareForOrder);
					if (sorted == null) {
						sorted = descending ? matches.OrderByDescending(field, comparer) : matches.OrderBy(field, comparer);
					}
					else {
						sorted = descending ? sorted.ThenByDescending(field, comparer) : sorted.ThenBy(field, comparer);
					}
				}
				matches = sorted.ToList();
			}
			return matches.Skip(Math.Max(0, skip)).Take(Math.Max(0, limit)).ToList();
		}

		static object Field(Dictionary<string, object> row, string key) {
			object value;
			return row.TryGetValue(key, out value) ? value : null;
		}

		internal static bool Matches(Dictionary<string, object> row, Dictionary<string, object> where) {
			if (where == null) {
				return true;
			}
			foreach (var constraint in where) {
				// Only $or is combined here. A $and or $nor key is read as a field name, so its
				// list is compared with a missing field and the row fails, whereas Parse Server
				// evaluates both operators.
				if (constraint.Key == "$or") {
					if (!((List<object>)constraint.Value).Any(alternative => Matches(row, (Dictionary<string, object>)alternative))) {
						return false;
					}
					continue;
				}
				object field = Field(row, constraint.Key);
				var conditions = constraint.Value as Dictionary<string, object>;
				if (conditions != null && ParseWire.TypeOf(conditions) == null && conditions.Count > 0 && conditions.Keys.All(k => k.StartsWith("$"))) {
					foreach (var condition in conditions) {
						if (!Holds(field, condition.Key, condition.Value)) {
							return false;
						}
					}
				}
				else if (!EqualOrContains(field, constraint.Value)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only these eight operators are recognized. Others that Parse Server accepts, such as
		/// $regex, $all or $inQuery, throw InvalidQuery in this stub.
		/// </summary>
		static bool Holds(object field, string op, object value) {
			int order;
			switch (op) {
				case "$ne":
					return !EqualOrContains(field, value);
				case "$exists":
					return (field != null) == (value is bool && (bool)value);
				case "$in":
					return value is List<object> && ((List<object>)value).Any(item => EqualOrContains(field, item));
				case "$nin":
					return !(value is List<object> && ((List<object>)value).Any(item => EqualOrContains(field, item)));
				case "$gt":
					return TryCompare(field, value, out order) && order > 0;
				case "$gte":
					return TryCompare(field, value, out order) && order >= 0;
				case "$lt":
					return TryCompare(field, value, out order) && order < 0;
				case "$lte":
					return TryCompare(field, value, out order) && order <= 0;
			}
			throw new ParseException(ParseException.ErrorCode.InvalidQuery, "Unknown query operator " + op + ".");
		}

		// As Parse does, a value matches an array field that contains it.
		static bool EqualOrContains(object field, object value) {
			var list = field as List<object>;
			if (list != null && !(value is List<object>)) {
				return list.Any(item => ValueEquals(item, value));
			}
			return ValueEquals(field, value);
		}

		static bool ValueEquals(object a, object b) {
			if (a == null || b == null) {
				return a == null && b == null;
			}
			if (ParseWire.IsNumber(a) && ParseWire.IsNumber(b)) {
				return Convert.ToDouble(a, CultureInfo.InvariantCulture) == Convert.ToDouble(b, CultureInfo.InvariantCulture);
			}
			string typeA = ParseWire.TypeOf(a);
			string typeB = ParseWire.TypeOf(b);
			if ((typeA == "Pointer" || typeA == "Object") && (typeB == "Pointer" || typeB == "Object")) {
				var pa = (Dictionary<string, object>)a;
				var pb = (Dictionary<string, object>)b;
				return (string)pa["className"] == (string)pb["className"] && (string)pa["objectId"] == (string)pb["objectId"];
			}
			if (typeA == "Date" && typeB == "Date") {
				return Date(a) == Date(b);
			}
			if (a is string || a is bool) {
				return a.Equals(b);
			}
			return ParseWire.ToJson(a) == ParseWire.ToJson(b);
		}

		static DateTime Date(object wire) {
			return ParseWire.ParseIso((string)((Dictionary<string, object>)wire)["iso"]);
		}

		static bool TryCompare(object a, object b, out int order) {
			order = 0;
			if (a == null || b == null) {
				return false;
			}
			if (ParseWire.IsNumber(a) && ParseWire.IsNumber(b)) {
				order = Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
				return true;
			}
			if (a is string && b is string) {
				order = string.CompareOrdinal((string)a, (string)b);
				return true;
			}
			if (ParseWire.TypeOf(a) == "Date" && ParseWire.TypeOf(b) == "Date") {
				order = Date(a).CompareTo(Date(b));
				return true;
			}
			if (a is bool && b is bool) {
				order = ((bool)a).CompareTo((bool)b);
				return true;
			}
			return false;
		}

		// Missing values sort first; values of different kinds sort by kind.
		static int CompareForOrder(object a, object b) {
			int order;
			if (TryCompare(a, b, out order)) {
				return order;
			}
			return Rank(a).CompareTo(Rank(b));
		}

		static int Rank(object value) {
			if (value == null) {
				return 0;
			}
			if (ParseWire.IsNumber(value)) {
				return 1;
			}
			if (value is string) {
				return 2;
			}
			if (ParseWire.TypeOf(value) == "Date") {
				return 3;
			}
			return 4;
		}

		// A stored row as the client gets it: a full object, included pointers (dotted paths) as full objects too.
		internal static Dictionary<string, object> Expand(string className, Dictionary<string, object> row, IEnumerable<string> includes) {
			var tree = new Dictionary<string, object>();
			if (includes != null) {
				foreach (string path in includes) {
					var node = tree;
					foreach (string part in path.Split('.')) {
						object child;
						if (!node.TryGetValue(part, out child)) {
							child = new Dictionary<string, object>();
							node[part] = child;
						}
						node = (Dictionary<string, object>)child;
					}
				}
			}
			return ExpandRow(className, row, tree, 0);
		}

		static Dictionary<string, object> ExpandRow(string className, Dictionary<string, object> row, Dictionary<string, object> tree, int depth) {
			var result = new Dictionary<string, object> { { "__type", "Object" }, { "className", className } };
			foreach (var entry in row) {
				if (entry.Key.StartsWith("_")) {
					continue;
				}
				object value = ParseWire.Copy(entry.Value);
				object subtree;
				if (tree.TryGetValue(entry.Key, out subtree)) {
					value = ExpandValue(value, (Dictionary<string, object>)subtree, depth);
				}
				result[entry.Key] = value;
			}
			return result;
		}

		static object ExpandValue(object value, Dictionary<string, object> tree, int depth) {
			if (depth > 8) {
				return value;
			}
			var list = value as List<object>;
			if (list != null) {
				return list.Select(item => ExpandValue(item, tree, depth)).ToList();
			}
			if (ParseWire.TypeOf(value) == "Pointer") {
				var pointer = (Dictionary<string, object>)value;
				var row = ParseServer.Get(pointer);
				if (row != null) {
					return ExpandRow((string)pointer["className"], row, tree, depth + 1);
				}
			}
			return value;
		}
	}
}
