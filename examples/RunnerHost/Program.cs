using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Runner;

namespace RunnerHost
{
	/// <summary>
	/// The start: settings from RUNNER_HOME, the loading scene until the patterns are fetched, the
	/// game scene, then one command per line from standard input.
	/// </summary>
	public static class Program
	{
		public static int Main()
		{
			string home = Environment.GetEnvironmentVariable("RUNNER_HOME");
			if (string.IsNullOrEmpty(home))
				home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".runner");
			Host host = new Host(Console.Out);
			Boot(home, host);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (!host.Execute(line))
					break;
			}
			return 0;
		}

		/// <summary>
		/// Points the preferences, the backend and the screenshots at home (the backend seeded when
		/// missing), fetches the patterns in the loading scene, then builds the game scene.
		/// </summary>
		public static void Boot(string home, Host host)
		{
			Directory.CreateDirectory(home);
			string backend = Path.Combine(home, "backend.json");
			if (!File.Exists(backend))
				File.Copy(Path.Combine(AppContext.BaseDirectory, "backend.json"), backend);
			Parse.ParseClient.BackendPath = backend;
			PlayerPrefs.filePath = Path.Combine(home, "prefs.json");
			Application.persistentDataPath = home;

			SceneBuilder.BuildLoading();
			// The backend answers on other threads, so the loading frames give them real time too.
			Stopwatch waited = Stopwatch.StartNew();
			while (!PatternsData.Instance.isFetched && waited.Elapsed.TotalSeconds < 60)
			{
				host.Step();
				Thread.Sleep(1);
			}
			if (!PatternsData.Instance.isFetched)
				Console.WriteLine("error: the patterns were not fetched from " + backend);
			SceneBuilder.BuildGame();
		}
	}
}
