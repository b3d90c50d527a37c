using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Runner.Lanes;
using Xunit;

namespace Runner.Tests
{
	/// <summary>
	/// PatternsData's fetch: "DIF_NN" rows become difficulty settings of the base pattern of the same
	/// name, and GetPatternsForLevel picks the difficulty's values or the base's.
	/// </summary>
	public class PatternParsingTests
	{
		const string backend = @"{
""ObstacleLevel"": [
  {""level"":""suburbs"",""pattern"":""Spikes"",""weight"":1,""minDistance"":10,""maxDistance"":100,""minPropValues"":0.1,""maxPropValues"":0.9},
  {""level"":""suburbs"",""pattern"":""DIF_12Spikes"",""weight"":12},
  {""level"":""suburbs"",""pattern"":""DIF_03Spikes"",""weight"":3,""minDistance"":30,""maxDistance"":300,""minPropValues"":0.3,""maxPropValues"":0.7},
  {""level"":""suburbs"",""pattern"":""DIF_01Ghost"",""weight"":9},
  {""level"":""suburbs"",""pattern"":""DIF_x4Spikes"",""weight"":4},
  {""level"":""suburbs"",""pattern"":""DIF_0"",""weight"":5}
],
""Patterns"": [
  {""name"":""Spikes"",""lanes"":1,""rows"":1},
  {""name"":""Ghost"",""lanes"":1,""rows"":1}
]
}";

		static PatternsData Fetched()
		{
			EngineHost.Reset();
			string file = Path.Combine(Path.GetTempPath(), "runner-rules-" + Guid.NewGuid().ToString("N") + ".json");
			File.WriteAllText(file, backend);
			Parse.ParseClient.BackendPath = file;
			try
			{
				PatternsData data = new GameObject("PatternsData").AddComponent<PatternsData>();
				data.Fetch();
				for (int frame = 0; frame < 3000 && !data.isFetched; frame++)
				{
					EngineHost.Step(0.02f);
					Thread.Sleep(1);
				}
				Assert.True(data.isFetched);
				return data;
			}
			finally
			{
				Parse.ParseClient.BackendPath = null;
				File.Delete(file);
			}
		}

		static ObstaclePattern Spikes(PatternsData data, int difficulty)
		{
			List<ObstaclePattern> list = data.GetPatternsForLevel(LevelManager.ELevel.suburbs, difficulty);
			return Assert.Single(list, p => p.name == "Spikes");
		}

		[Fact]
		public void DifficultyRows_AttachToTheirBase_ByTheNumberInTheirName()
		{
			PatternsData data = Fetched();

			// "DIF_03Spikes": generation 3 of Spikes, all its values.
			ObstaclePattern d3 = Spikes(data, 3);
			Assert.Equal(new[] { 3f, 30f, 300f, 0.3f, 0.7f },
				new[] { d3.weight, d3.minimumDistance, d3.maximumDistance, d3.minimumPropValues, d3.maximumPropValues });
			// "DIF_12Spikes": two digits give 12.
			Assert.Equal(12f, Spikes(data, 12).weight);
			// DIF_12 came first and padded slots 0..11 with its values; DIF_03 replaced only slot 3.
			Assert.Equal(12f, Spikes(data, 0).weight);
			Assert.Equal(12f, Spikes(data, 5).weight);
			// Past the last slot the base row applies.
			ObstaclePattern d13 = Spikes(data, 13);
			Assert.Equal(new[] { 1f, 10f, 100f, 0.1f, 0.9f },
				new[] { d13.weight, d13.minimumDistance, d13.maximumDistance, d13.minimumPropValues, d13.maximumPropValues });
			// A difficulty row whose base is missing is dropped, not made a pattern of its own;
			// so is one without a number after its prefix, and the fetch still ends.
			Assert.Single(data.GetPatternsForLevel(LevelManager.ELevel.suburbs, 1));
			Assert.NotEqual(4f, Spikes(data, 4).weight);
		}

		[Fact]
		public void Patterns_OfALevelNotFetched_AreNone()
		{
			EngineHost.Reset();
			PatternsData data = new GameObject("PatternsData").AddComponent<PatternsData>();
			Assert.Empty(data.GetPatternsForLevel(LevelManager.ELevel.park, 0));
		}
	}
}
