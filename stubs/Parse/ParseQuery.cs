// Plain stand-in for the Parse backend query: the rows of one class that match some keys, read from the backend file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		private readonly string className;
		private readonly List<KeyValuePair<string, object>> equalTo = new List<KeyValuePair<string, object>>();
		private int limit = -1;

		public ParseQuery(string className)
		{
			this.className = className;
		}

		private ParseQuery(ParseQuery<T> source) : this(source.className)
		{
			equalTo.AddRange(source.equalTo);
			limit = source.limit;
		}

		/// <summary>
		/// A query that also needs the key to hold that value (numbers compare as numbers).
		/// </summary>
		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			ParseQuery<T> query = new ParseQuery<T>(this);
			query.equalTo.Add(new KeyValuePair<string, object>(key, value));
			return query;
		}

		/// <summary>
		/// A query that returns at most that many rows.
		/// </summary>
		public ParseQuery<T> Limit(int count)
		{
			ParseQuery<T> query = new ParseQuery<T>(this);
			query.limit = count;
			return query;
		}

		/// <summary>
		/// The matching rows, read off the calling thread.
		/// </summary>
		public Task<IEnumerable<T>> FindAsync()
		{
			return Task.Run(() =>
			{
				List<T> found = new List<T>();
				foreach (Dictionary<string, object> row in ParseClient.ReadRows(className))
				{
					if (limit >= 0 && found.Count >= limit)
						break;
					if (Matches(row))
						found.Add((T)new ParseObject(className, row));
				}
				return (IEnumerable<T>)found;
			});
		}

		private bool Matches(Dictionary<string, object> row)
		{
			foreach (KeyValuePair<string, object> condition in equalTo)
			{
				object value;
				if (!row.TryGetValue(condition.Key, out value) || !SameValue(value, condition.Value))
					return false;
			}
			return true;
		}

		private static bool SameValue(object stored, object wanted)
		{
			if (stored == null || wanted == null)
				return stored == wanted;
			if (IsNumber(stored) && IsNumber(wanted))
				return Convert.ToDouble(stored, CultureInfo.InvariantCulture) == Convert.ToDouble(wanted, CultureInfo.InvariantCulture);
			return Convert.ToString(stored, CultureInfo.InvariantCulture) == Convert.ToString(wanted, CultureInfo.InvariantCulture);
		}

		private static bool IsNumber(object value)
		{
			return value is double || value is float || value is int || value is long;
		}
	}
}
