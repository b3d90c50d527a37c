// Plain stand-in for the Unity engine: Debug.Log* print one line each to the console and raise EngineHost.logged.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { EngineHost.Log(LogType.Log, Text(message)); }
		/// <summary>
		/// The context argument is ignored here; in Unity it links the console entry to that
		/// object.
		/// </summary>
		public static void Log(object message, Object context) { EngineHost.Log(LogType.Log, Text(message)); }
		public static void LogWarning(object message) { EngineHost.Log(LogType.Warning, Text(message)); }
		public static void LogWarning(object message, Object context) { EngineHost.Log(LogType.Warning, Text(message)); }
		public static void LogError(object message) { EngineHost.Log(LogType.Error, Text(message)); }
		public static void LogError(object message, Object context) { EngineHost.Log(LogType.Error, Text(message)); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
