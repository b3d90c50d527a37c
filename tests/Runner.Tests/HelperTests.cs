using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Runner.Tests
{
	/// <summary>The dev overlays and helpers: the GUI box, the one-time prefs wipe, list shifting, the weighted pick.</summary>
	public class HelperTests
	{
		[Theory]
		[InlineData(true, 980f)]
		[InlineData(false, 100f)]
		public void GUIBox_DrawsItsRect_YFromTheBottomWhenAsked(bool yFromBottom, float drawnY)
		{
			EngineHost.Reset();
			Screen.height = 1080;
			GUIBox box = new GameObject("GUIBox").AddComponent<GUIBox>();
			box.str = "build 12";
			box.position = new Rect(10, 100, 200, 30);
			box.yFromBottom = yFromBottom;
			EngineHost.Step(0.02f);

			GUIRecord drawn = Assert.Single(EngineHost.guiDrawn);
			Assert.Equal("Box", drawn.kind);
			Assert.Equal("build 12", drawn.text);
			Assert.Equal(new Rect(10, drawnY, 200, 30), drawn.rect);
		}

		[Fact]
		public void ClearPrefsIfKeyed_WipesOnTheFirstStartOnly()
		{
			string file = Path.Combine(Path.GetTempPath(), "runner-prefs-" + Guid.NewGuid().ToString("N") + ".json");
			try
			{
				EngineHost.Reset();
				PlayerPrefs.filePath = file;
				PlayerPrefs.SetInt("stars", 40);
				new GameObject("ClearPrefs").AddComponent<ClearPrefsIfKeyed>();
				EngineHost.Step(0.02f);
				Assert.False(PlayerPrefs.HasKey("stars"));
				PlayerPrefs.SetInt("stars", 40);

				// The next start of the game.
				EngineHost.Reset();
				PlayerPrefs.filePath = file;
				new GameObject("ClearPrefs").AddComponent<ClearPrefsIfKeyed>();
				EngineHost.Step(0.02f);
				Assert.Equal(40, PlayerPrefs.GetInt("stars"));

				// A new key wipes once more, unless clearing is off.
				ClearPrefsIfKeyed off = new GameObject("ClearPrefs").AddComponent<ClearPrefsIfKeyed>();
				off.key = "freshClear2";
				off.clear = false;
				EngineHost.Step(0.02f);
				Assert.Equal(40, PlayerPrefs.GetInt("stars"));
				new GameObject("ClearPrefs").AddComponent<ClearPrefsIfKeyed>().key = "freshClear2";
				EngineHost.Step(0.02f);
				Assert.False(PlayerPrefs.HasKey("stars"));
			}
			finally
			{
				PlayerPrefs.filePath = null;
				File.Delete(file);
			}
		}

		[Fact]
		public void ListShifting_SwapsWithTheNeighbour_AndRefusesPastTheEnds()
		{
			List<string> list = new List<string> { "a", "b", "c" };
			Assert.True(list.ShiftRight(0));
			Assert.Equal(new[] { "b", "a", "c" }, list);
			Assert.True(list.ShiftLeft(2));
			Assert.Equal(new[] { "b", "c", "a" }, list);
			Assert.False(list.ShiftRight(2));
			Assert.False(list.ShiftLeft(0));
			Assert.Equal(new[] { "b", "c", "a" }, list);
		}

		/// <summary>
		/// Pushing a prefab again replaces its weight; entries the predicate refuses take no share;
		/// nothing passing gives null. Weights 1 and 3 are picked about 1 : 3.
		/// </summary>
		[Fact]
		public void WeightedPick_FollowsTheWeights_OfTheEntriesThePredicatePasses()
		{
			EngineHost.Reset();
			GameObject light = new GameObject("light"), heavy = new GameObject("heavy"), barred = new GameObject("barred");
			WeightedGameObjectCollection collection = new WeightedGameObjectCollection();
			collection.Push(light, 5f);
			collection.Push(barred, 100f);
			collection.Push(heavy, 3f);
			collection.Push(light, 1f);

			UnityEngine.Random.seed = 3;
			Dictionary<string, int> picks = new Dictionary<string, int> { { "light", 0 }, { "heavy", 0 } };
			for (int i = 0; i < 4000; i++)
				picks[collection.Get(o => o != barred).name]++;
			Assert.InRange(picks["heavy"] / (float)picks["light"], 2.7f, 3.3f);

			Assert.Null(collection.Get(o => false));
		}
	}
}
