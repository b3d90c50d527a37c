// Plain stand-in for the Parse backend client: the backend's rows kept in one JSON file, read and written whole.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Parse
{
	/// <summary>
	/// The file holds an object of class names, each an array of rows: {"objectId": "...", key: value, ...},
	/// values being strings, numbers or booleans.
	/// </summary>
	public static class ParseClient
	{
		/// <summary>
		/// Path of the backend's JSON file; null means no rows and saves kept nowhere.
		/// </summary>
		public static string BackendPath;

		private static readonly object fileLock = new object();

		/// <summary>
		/// The rows of one class, each with its "objectId".
		/// </summary>
		internal static List<Dictionary<string, object>> ReadRows(string className)
		{
			lock (fileLock)
			{
				List<Dictionary<string, object>> rows;
				if (!Load().TryGetValue(className, out rows))
					rows = new List<Dictionary<string, object>>();
				return rows;
			}
		}

		/// <summary>
		/// Replaces the row of the same objectId in its class, or adds it.
		/// </summary>
		internal static void WriteRow(string className, Dictionary<string, object> row)
		{
			lock (fileLock)
			{
				Dictionary<string, List<Dictionary<string, object>>> tables = Load();
				List<Dictionary<string, object>> rows;
				if (!tables.TryGetValue(className, out rows))
				{
					rows = new List<Dictionary<string, object>>();
					tables.Add(className, rows);
				}
				int at = rows.FindIndex(r => IdOf(r) == IdOf(row));
				if (at >= 0)
					rows[at] = row;
				else
					rows.Add(row);
				Store(tables);
			}
		}

		/// <summary>
		/// Removes the row with that objectId from its class.
		/// </summary>
		internal static void DeleteRow(string className, string objectId)
		{
			lock (fileLock)
			{
				Dictionary<string, List<Dictionary<string, object>>> tables = Load();
				List<Dictionary<string, object>> rows;
				if (tables.TryGetValue(className, out rows))
				{
					rows.RemoveAll(r => IdOf(r) == objectId);
					Store(tables);
				}
			}
		}

		internal static string IdOf(Dictionary<string, object> row)
		{
			object id;
			return row.TryGetValue("objectId", out id) ? id as string : null;
		}

		private static Dictionary<string, List<Dictionary<string, object>>> Load()
		{
			Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();
			if (BackendPath == null || !File.Exists(BackendPath))
				return tables;

			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(BackendPath)))
			{
				foreach (JsonProperty table in doc.RootElement.EnumerateObject())
				{
					List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
					foreach (JsonElement element in table.Value.EnumerateArray())
					{
						Dictionary<string, object> row = new Dictionary<string, object>();
						foreach (JsonProperty field in element.EnumerateObject())
							row[field.Name] = ToValue(field.Value);
						// A row written by hand gets an id of its class and place, kept at the next write.
						if (IdOf(row) == null)
							row["objectId"] = table.Name + "_" + rows.Count;
						rows.Add(row);
					}
					tables[table.Name] = rows;
				}
			}
			return tables;
		}

		private static object ToValue(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		private static void Store(Dictionary<string, List<Dictionary<string, object>>> tables)
		{
			if (BackendPath == null)
				return;

			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
				{
					writer.WriteStartObject();
					foreach (KeyValuePair<string, List<Dictionary<string, object>>> table in tables)
					{
						writer.WriteStartArray(table.Key);
						foreach (Dictionary<string, object> row in table.Value)
						{
							writer.WriteStartObject();
							foreach (KeyValuePair<string, object> field in row)
							{
								writer.WritePropertyName(field.Key);
								WriteValue(writer, field.Value);
							}
							writer.WriteEndObject();
						}
						writer.WriteEndArray();
					}
					writer.WriteEndObject();
				}
				File.WriteAllBytes(BackendPath, stream.ToArray());
			}
		}

		private static void WriteValue(Utf8JsonWriter writer, object value)
		{
			if (value == null)
				writer.WriteNullValue();
			else if (value is string)
				writer.WriteStringValue((string)value);
			else if (value is bool)
				writer.WriteBooleanValue((bool)value);
			else if (value is float)
				// Through its shortest text, so 0.1f is written 0.1.
				writer.WriteNumberValue(double.Parse(((float)value).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
			else
				writer.WriteNumberValue(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
		}
	}
}
