// Plain stand-in for the Unity engine: PlayerPrefs in a JSON file, and Application (URL log, blank screenshots, data path).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Keys kept in the JSON file at filePath ({"ints":{},"floats":{},"strings":{}}), written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string path;

		/// <summary>The JSON file holding the keys (null: memory only). Setting it reloads the keys from it.</summary>
		public static string filePath
		{
			get { return path; }
			set { path = value; values = null; }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (path == null || !File.Exists(path)) return values;
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
				{
					JsonElement section;
					if (doc.RootElement.TryGetProperty("ints", out section))
						foreach (JsonProperty p in section.EnumerateObject()) values[p.Name] = p.Value.GetInt32();
					if (doc.RootElement.TryGetProperty("floats", out section))
						foreach (JsonProperty p in section.EnumerateObject()) values[p.Name] = p.Value.GetSingle();
					if (doc.RootElement.TryGetProperty("strings", out section))
						foreach (JsonProperty p in section.EnumerateObject()) values[p.Name] = p.Value.GetString();
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static float GetFloat(string key, float defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			if (path == null) return;
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			using (FileStream fs = File.Create(path))
			using (Utf8JsonWriter w = new Utf8JsonWriter(fs, new JsonWriterOptions { Indented = true }))
			{
				w.WriteStartObject();
				w.WriteStartObject("ints");
				foreach (KeyValuePair<string, object> kv in Values)
					if (kv.Value is int) w.WriteNumber(kv.Key, (int)kv.Value);
				w.WriteEndObject();
				w.WriteStartObject("floats");
				foreach (KeyValuePair<string, object> kv in Values)
					if (kv.Value is float) w.WriteNumber(kv.Key, (float)kv.Value);
				w.WriteEndObject();
				w.WriteStartObject("strings");
				foreach (KeyValuePair<string, object> kv in Values)
					if (kv.Value is string) w.WriteString(kv.Key, (string)kv.Value);
				w.WriteEndObject();
				w.WriteEndObject();
			}
		}

		internal static void Reset()
		{
			path = null;
			values = null;
		}
	}

	public static class Application
	{
		static string dataPath;

		/// <summary>Where relative screenshot names are written (default: the current directory).</summary>
		public static string persistentDataPath
		{
			get { return dataPath ?? Directory.GetCurrentDirectory(); }
			set { dataPath = value; }
		}

		/// <summary>Logs the address it would open.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		/// <summary>Writes a blank (black) PNG of the screen size times superSize.</summary>
		public static void CaptureScreenshot(string filename, int superSize = 0)
		{
			int scale = Math.Max(1, superSize);
			string file = Path.Combine(persistentDataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			File.WriteAllBytes(file, BlankPng(Screen.width * scale, Screen.height * scale));
		}

		static byte[] BlankPng(int width, int height)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			MemoryStream data = new MemoryStream();
			using (ZLibStream z = new ZLibStream(data, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(0xFFFFFFFF, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFF;
			byte[] tail = new byte[4];
			BigEndian(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static uint[] crcTable;

		static uint Crc(uint crc, byte[] data, int start, int count)
		{
			if (crcTable == null)
			{
				crcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					crcTable[n] = c;
				}
			}
			for (int i = start; i < start + count; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}
	}
}
