/*
 * Unit tests of lane numbering, lane x positions, tile tags and weighted pattern picks build
 * SplineLanes, LanePatterns and ObstaclePattern objects directly after EngineHost.Reset, reading
 * and writing fields by name through Fields. The last test instead runs a whole Game and checks
 * that ObstaclePatterns' lists, after a difficulty change and refresh, hold only layouts of the
 * current difficulty.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Runner.Lanes;
using Xunit;

namespace Runner.Tests
{
	/// <summary>
	/// SplineLanes' lane rules: numbering around zero, lane positions, the tag of the tile under a
	/// point; the obstacle patterns' rows and the lists they are picked from.
	/// </summary>
	public class LaneRuleTests
	{
		static SplineLanes NewLanes()
		{
			EngineHost.Reset();
			return new GameObject("SplineLanes").AddComponent<SplineLanes>();
		}

		[Fact]
		public void Lanes_AreNumberedAroundZero_ExtraLaneNegative_AndSpacedByTheGap()
		{
			SplineLanes lanes = NewLanes();
			for (int i = 0; i < 4; i++)
				lanes.lanesSetups.Add(new LanePatterns());
			// The inspector's numbering (editor-only message).
			typeof(SplineLanes).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lanes, null);
			// Four lanes get -2 to 1: with an even count the extra lane falls below zero, so count
			// / 2 = 2 lanes are on the negative side.
			Assert.Equal(new[] { -2, -1, 0, 1 }, lanes.lanesSetups.ConvertAll(l => l.laneNumber));

			Fields.Set(lanes, "laneGap", 2.5f);
			// The x position is lane number times gap: -2 × 2.5 = -5.
			Assert.Equal(-5f, lanes.NodesXForLane(-2));
		}

		[Fact]
		public void TagForLaneTile_IsTheNearestTilesTag_AndNotRunableWithoutTiles()
		{
			SplineLanes lanes = NewLanes();
			GroundTilePattern untagged = new GroundTilePattern();
			GroundTilePattern wall = new GroundTilePattern { tileTag = ETileTags.nonRunable };
			GroundTilePattern push = new GroundTilePattern { tileTag = ETileTags.pushLeft };
			Dictionary<int, List<LaneTile>> byLane = Fields.Get<Dictionary<int, List<LaneTile>>>(lanes, "lanes");
			// Tiles sit at 0.1, 0.3 and 0.5 along lane 0, and a query resolves to the tile nearest
			// its point.
			byLane[0] = new List<LaneTile>
			{
				new LaneTile(untagged, 0, 0, 1, 0.1f),
				new LaneTile(wall, 0, 0, 2, 0.3f),
				new LaneTile(push, 0, 0, 3, 0.5f),
			};
			byLane[1] = new List<LaneTile>();

			// A pattern whose tag was never set is one the character may enter.
			Assert.Equal(ETileTags.runable, lanes.TagForLaneTile(0, 0.05f));
			// 0.32 is 0.02 from the wall at 0.3 and 0.18 from the tile at 0.5.
			Assert.Equal(ETileTags.nonRunable, lanes.TagForLaneTile(0, 0.32f));
			// 0.9 lies past every tile, yet it still gets the last tile's tag.
			Assert.Equal(ETileTags.pushLeft, lanes.TagForLaneTile(0, 0.9f));
			// An empty lane list and a lane number with no entry at all both count as nonRunable.
			Assert.Equal(ETileTags.nonRunable, lanes.TagForLaneTile(1, 0.3f));
			Assert.Equal(ETileTags.nonRunable, lanes.TagForLaneTile(7, 0.3f));
		}
	
		/// <summary>
		/// Arguments alternate name and weight, and each weight must be a boxed float, so calls
		/// write 1f rather than 1.
		/// </summary>
		static LanePatterns.PatternList List(string name, params object[] nameWeightPairs)
		{
			LanePatterns.PatternList list = new LanePatterns.PatternList { listName = name };
			for (int i = 0; i < nameWeightPairs.Length; i += 2)
				list.patterns.Add(new LanePatterns.WeightedPattern { patternName = (string)nameWeightPairs[i], weight = (float)nameWeightPairs[i + 1] });
			return list;
		}

		[Fact]
		public void PatternPick_FollowsTheWeights_OfTheNamedListOrTheFirst()
		{
			EngineHost.Reset();
			LanePatterns lane = new LanePatterns();
			lane.patternLists.Add(List("plain", "flat", 1f));
			lane.patternLists.Add(List("hard", "gap", 1f, "wall", 3f));
			lane.patternLists.Add(List("broken", "none", 0f));
			// A fixed seed makes the 4000 draws repeatable.
			UnityEngine.Random.seed = 5;
			Dictionary<string, int> byName = new Dictionary<string, int> { { "gap", 0 }, { "wall", 0 } };
			Dictionary<string, int> byList = new Dictionary<string, int> { { "gap", 0 }, { "wall", 0 } };
			for (int i = 0; i < 4000; i++)
			{
				byName[lane.GetPatternName("hard")]++;
				byList[lane.patternLists[1].randomPattern]++;
			}
			// Weights 1 and 3 expect about 3000 walls to 1000 gaps, and the range allows 10%
			// either way.
			Assert.InRange(byName["wall"] / (float)byName["gap"], 2.7f, 3.3f);
			Assert.InRange(byList["wall"] / (float)byList["gap"], 2.7f, 3.3f);

			// An unknown list name falls back to the first list, whose only pattern is flat.
			Assert.Equal("flat", lane.GetPatternName("nosuch"));
			int errors = 0;
			System.Action<LogType, string> count = (type, message) => { if (type == LogType.Error) errors++; };
			EngineHost.logged += count;
			try
			{
				// A list whose weights sum to zero yields null and logs exactly one error.
				Assert.Null(lane.GetPatternName("broken"));
				Assert.Equal(1, errors);
			}
			finally
			{
				EngineHost.logged -= count;
			}
			Assert.Null(new LanePatterns().GetPatternName());
		}

		[Fact]
		public void RowLaneList_IsThePulledRowsList_UpToTheLastRow()
		{
			ObstaclePattern pattern = new ObstaclePattern();
			pattern.lanes.Add(new ObstaclePattern.ObstacleLane());
			pattern.lanes[0].data.Add(new ObstaclePattern.ObstacleData { rowLaneListSetTo = "first" });
			pattern.lanes[0].data.Add(new ObstaclePattern.ObstacleData { rowLaneListSetTo = "last" });
			// Before any Pull there is no row to read; each Pull(0) moves one row on, and the
			// value returned is the pulled row's.
			Assert.Null(pattern.PullRowLaneList());
			pattern.Pull(0);
			Assert.Equal("first", pattern.PullRowLaneList());
			pattern.Pull(0);
			Assert.Equal("last", pattern.PullRowLaneList());
		}

		[Fact]
		public void RefreshedPatternList_HoldsOnlyTheCurrentDifficultysLayouts()
		{
			using (Game g = new Game())
			{
				g.StartRun();
				g.Run("wait 3");
				ObstaclePatterns patterns = ObstaclePatterns.Instance;
				Dictionary<int, List<ObstaclePattern>> byLaneCount = Fields.Get<Dictionary<int, List<ObstaclePattern>>>(patterns, "laneSizePatterns");
				Assert.NotEmpty(byLaneCount);
				int stars = Fields.Get<List<ObstaclePattern>>(patterns, "starPatterns").Count;
				Assert.True(stars > 0);

				// Switching to difficulty 1 and refreshing leaves the star count unchanged; after
				// a wait, every lane-count group must hold only layouts from the current pattern
				// or star lists.
				LevelManager.difficultyIndex = 1;
				patterns.RefreshPatternList();
				Assert.Equal(stars, Fields.Get<List<ObstaclePattern>>(patterns, "starPatterns").Count);
				g.Run("wait 3");
				List<ObstaclePattern> current = new List<ObstaclePattern>(Fields.Get<List<ObstaclePattern>>(patterns, "patterns"));
				current.AddRange(Fields.Get<List<ObstaclePattern>>(patterns, "starPatterns"));
				Assert.All(byLaneCount.Values, list => Assert.All(list, p => Assert.Contains(p, current)));
			}
		}
	}
}
