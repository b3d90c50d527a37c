// Plain stand-in for the Parse backend object: one row of a class, its key/values, saved to and deleted from the backend file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		private readonly string className;
		private string objectId;
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public ParseObject(string className)
		{
			this.className = className;
		}

		/// <summary>
		/// A row read from the backend.
		/// </summary>
		internal ParseObject(string className, Dictionary<string, object> row) : this(className)
		{
			foreach (KeyValuePair<string, object> field in row)
			{
				if (field.Key == "objectId")
					objectId = field.Value as string;
				else
					values[field.Key] = field.Value;
			}
		}

		public string ClassName
		{
			get
			{
				return className;
			}
		}

		/// <summary>
		/// The row's id in its class; null until first saved.
		/// </summary>
		public string ObjectId
		{
			get
			{
				return objectId;
			}
		}

		public object this[string key]
		{
			get
			{
				return values[key];
			}
			set
			{
				values[key] = value;
			}
		}

		public bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		/// <summary>
		/// The value of the key as T (numbers convert); throws KeyNotFoundException on a missing key.
		/// </summary>
		public T Get<T>(string key)
		{
			object value = values[key];
			if (value is T)
				return (T)value;
			if (value == null)
				return default(T);
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		public static ParseQuery<ParseObject> GetQuery(string className)
		{
			return new ParseQuery<ParseObject>(className);
		}

		/// <summary>
		/// Writes this row into the backend file, as a new row (given an id) or over its old one.
		/// </summary>
		public Task SaveAsync()
		{
			if (objectId == null)
				objectId = Guid.NewGuid().ToString("N").Substring(0, 10);

			Dictionary<string, object> row = new Dictionary<string, object>();
			row["objectId"] = objectId;
			foreach (KeyValuePair<string, object> field in values)
				row[field.Key] = field.Value;
			return Task.Run(() => ParseClient.WriteRow(className, row));
		}

		/// <summary>
		/// Removes this row from the backend file.
		/// </summary>
		public Task DeleteAsync()
		{
			string id = objectId;
			return Task.Run(() => ParseClient.DeleteRow(className, id));
		}
	}
}
