using Parse;
using Runner.Lanes;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Runner
{
	public partial class PatternsData
	{
		/// <summary>
		/// Writes the patterns, their obstacles and the level entries to the backend, in the classes and
		/// keys FetchFromParseRoutine reads. The rows a fetch would read are looked up first and deleted
		/// once the new rows are saved, so afterwards the backend holds this data once.
		/// </summary>
		public IEnumerator SaveToParseRoutine()
		{
			Debug.Log("Submitting");

			// The fetched levels, and any other level held here.
			List<string> levelNames = new List<string>();
			for( int lev = 0; lev < (int)LevelManager.ELevel.end; lev++)
			{
				levelNames.Add((( LevelManager.ELevel)lev).ToString());
			}
			foreach( LevelData level in levels)
			{
				if (!levelNames.Contains( level.forLevel.ToString()))
				{
					levelNames.Add( level.forLevel.ToString());
				}
			}

			List<Task<IEnumerable<ParseObject>>> finds = new List<Task<IEnumerable<ParseObject>>>();
			finds.Add( ParseObject.GetQuery("Patterns").Limit( 1000).FindAsync());
			foreach( string levelName in levelNames)
			{
				finds.Add( ParseObject.GetQuery("ObstacleLevel").WhereEqualTo( "level", levelName).Limit( 1000).FindAsync());
			}
			Task wait = Task.WhenAll( finds);
			while( wait.IsCompleted == false)
			{
				yield return null;
			}
			if (wait.IsFaulted)
			{
				Debug.LogError("Faulted");
				yield break;
			}

			List<ParseObject> oldRows = new List<ParseObject>();
			foreach( Task<IEnumerable<ParseObject>> find in finds)
			{
				oldRows.AddRange( find.Result);
			}

			// Obstacles are read per pattern name, so the old ones are found through the names of the old
			// patterns and of the ones held here.
			List<string> patternNames = new List<string>();
			foreach( ParseObject p in finds[0].Result)
			{
				string patternName = string.Empty;
				try
				{
					patternName = p.Get<string>("name");
				}
				catch
				{
				}
				if (!patternNames.Contains( patternName))
				{
					patternNames.Add( patternName);
				}
			}
			foreach( ObstaclePattern pattern in patterns)
			{
				if (!patternNames.Contains( pattern.name))
				{
					patternNames.Add( pattern.name);
				}
			}

			finds.Clear();
			foreach( string patternName in patternNames)
			{
				finds.Add( ParseObject.GetQuery("Obstacle").WhereEqualTo( "pattern", patternName).Limit( 1000).FindAsync());
			}
			wait = Task.WhenAll( finds);
			while( wait.IsCompleted == false)
			{
				yield return null;
			}
			if (wait.IsFaulted)
			{
				Debug.LogError("Faulted");
				yield break;
			}
			foreach( Task<IEnumerable<ParseObject>> find in finds)
			{
				oldRows.AddRange( find.Result);
			}

			List<ParseObject> newRows = new List<ParseObject>();
			foreach( ObstaclePattern pattern in patterns)
			{
				int rows = 0;
				foreach( ObstaclePattern.ObstacleLane lane in pattern.lanes)
				{
					rows = Mathf.Max( rows, lane.data.Count);
				}

				ParseObject patternObject = new ParseObject("Patterns");
				patternObject["name"] = pattern.name;
				patternObject["lanes"] = pattern.lanes.Count;
				patternObject["rows"] = rows;
				newRows.Add( patternObject);

				for( int i = 0; i < pattern.lanes.Count; i++)
				{
					for( int s = 0; s < pattern.lanes[i].data.Count; s++)
					{
						ObstaclePattern.ObstacleData data = pattern.lanes[i].data[s];
						ParseObject obstacle = new ParseObject("Obstacle");
						obstacle["pattern"] = pattern.name;
						obstacle["lane"] = i;
						obstacle["row"] = s;
						obstacle["obstacleMode"] = data.obstacleType.ToString();
						obstacle["obstacleType"] = data.typeOfObstacle.ToString();
						obstacle["obstacleName"] = data.nameOfObstacle;
						obstacle["startingValue"] = data.startingValue;
						// The fetch turns the value back into its three movement steps, the last carrying it.
						obstacle["movement"] = data.movements.Count > 0 ? data.movements[data.movements.Count - 1].y : 0f;
						obstacle["laneList"] = data.laneListSetTo;
						obstacle["rowList"] = data.rowLaneListSetTo;
						obstacle["overlay"] = data.overlayName;
						obstacle["offsetX"] = data.offset.x;
						obstacle["offsetY"] = data.offset.y;
						obstacle["offsetZ"] = data.offset.z;
						newRows.Add( obstacle);
					}
				}
			}

			foreach( LevelData level in levels)
			{
				foreach( LevelPatternData pattern in level.patterns)
				{
					newRows.Add( LevelRow( level.forLevel, pattern.patternName, pattern.weight, pattern.minDistance, pattern.maxDistance, pattern.minPropValues, pattern.maxPropValues));

					// Difficulty N is named DIF_0N or DIF_NN before the pattern name, as the fetch parses it.
					for( int d = 0; d < pattern.difficultySettings.Count; d++)
					{
						LevelDifficulty dif = pattern.difficultySettings[d];
						string prefix = (d < 10 ? "DIF_0" : "DIF_") + d;
						newRows.Add( LevelRow( level.forLevel, prefix + pattern.patternName, dif.weight, dif.minDistance, dif.maxDistance, dif.minPropValues, dif.maxPropValues));
					}
				}
			}

			List<Task> tasks = new List<Task>();
			foreach( ParseObject row in newRows)
			{
				tasks.Add( row.SaveAsync());
			}
			wait = Task.WhenAll( tasks);
			while( wait.IsCompleted == false)
			{
				yield return null;
			}
			// The old rows are kept when a save fails, so nothing is lost.
			if (wait.IsFaulted)
			{
				Debug.LogError("Faulted");
				yield break;
			}

			tasks.Clear();
			foreach( ParseObject row in oldRows)
			{
				tasks.Add( row.DeleteAsync());
			}
			wait = Task.WhenAll( tasks);
			while( wait.IsCompleted == false)
			{
				yield return null;
			}
			if (wait.IsFaulted)
			{
				Debug.LogError("Faulted");
				yield break;
			}

			Debug.Log("----------------- Submit complete ----------------");
		}

		private ParseObject LevelRow( LevelManager.ELevel level, string pattern, float weight, float minDistance, float maxDistance, float minPropValues, float maxPropValues)
		{
			ParseObject row = new ParseObject("ObstacleLevel");
			row["level"] = level.ToString();
			row["pattern"] = pattern;
			row["weight"] = weight;
			row["minDistance"] = minDistance;
			row["maxDistance"] = maxDistance;
			row["minPropValues"] = minPropValues;
			row["maxPropValues"] = maxPropValues;
			return row;
		}
	}
}
