/*
 * Loads obstacle layouts and per-level pattern settings from three Parse tables into serialized
 * lists, and serves per-level copies of the patterns. FetchFromParseRoutine runs in stages. It
 * rebuilds levels from ObstacleLevel records, then builds an empty lane-by-row grid for each
 * Patterns record, then fills grid cells from Obstacle records matched by pattern name. Each query
 * starts with FindAsync, and the coroutine polls a shared taskFinished flag once per frame until
 * the callback sets it, so the queries run one after another. GetPatternsForLevel reads the levels
 * and patterns lists that the fetch fills.
 */
using Parse;
using Runner;
using Runner.Lanes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Runner
{
	public partial class PatternsData : Singleton<PatternsData>
	{
		/// <summary>
		/// Pairs an editor texture with a reference name; Start warns when any are present.
		/// </summary>
		[System.Serializable]
		public class EditorObjects
		{
			public Texture	editorImage;
			public string	referenceName		= string.Empty;
		}

		/// <summary>
		/// Override values for one difficulty index of a level pattern; GetPatternsForLevel uses
		/// them instead of the LevelPatternData values when that index exists.
		/// </summary>
		[System.Serializable]
		public class LevelDifficulty
		{
			public float				weight				= 1.0f;
			public float				minDistance			= -1;
			public float				maxDistance			= -1;
			public float				minPropValues;
			public float				maxPropValues		= 1;

			public ParseObject			myObject;
		}

		/// <summary>
		/// One ObstacleLevel record: a pattern name plus weight, distance and prop-value ranges.
		/// The defaults stay whenever the record lacks a column, since each read ignores failures.
		/// </summary>
		[System.Serializable]
		public class LevelPatternData
		{
			public string			patternName			= string.Empty;
			public float			weight				= 1.0f;
			public float			minDistance			= -1;
			public float			maxDistance			= -1;
			public float			minPropValues;
			public float			maxPropValues		= 1;
			/// <summary>
			/// Indexed by the difficulty generation taken from DIF_ records; filled during the
			/// fetch, possibly with padding copies.
			/// </summary>
			public List<LevelDifficulty> difficultySettings = new List<LevelDifficulty>();

			public ParseObject		myObject;

			public bool isDirty
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Drops the Parse record references held by this entry and by all its difficulty
			/// entries; the fetch calls it after loading ends.
			/// </summary>
			public void ClearParse()
			{
				myObject = null;
				for( int i=0; i < difficultySettings.Count; i++)
				{
					difficultySettings[i].myObject = null;
				}
			}
		}

		[System.Serializable]
		public class LevelData
		{
			public LevelManager.ELevel				forLevel;
			public List<LevelPatternData> 		patterns		= new List<LevelPatternData>();
		}

		/// <summary>
		/// Holds either a Patterns record, where laneNum and rowNum give the grid size, or an
		/// Obstacle record, where they give a cell index, depending on which query fills it.
		/// </summary>
		[System.Serializable]
		public class PatternInfo
		{
			public string name = string.Empty;
			public int laneNum;
			public int rowNum;
		}

		[HideInInspector]
		public bool					isFetched;
		/// <summary>
		/// Optional progress bar updated during the obstacle stage of a fetch; a null value is
		/// skipped.
		/// </summary>
		public UISlider loadingBar;

		private int version = -1;

		[SerializeField]
		protected List<EditorObjects> objects = new List<EditorObjects>();

		[SerializeField]
		protected List<ObstaclePattern>	patterns		= new List<ObstaclePattern>();
		[SerializeField]
		protected List<LevelData> levels = new List<LevelData>();

		public bool assignToPrefab					= true;

		/// <summary>
		/// Keeps one instance across scene loads: a copy enabled while another is registered
		/// destroys its own GameObject, and the first stays registered.
		/// </summary>
		private void OnEnable()
		{
			if( singletonInstance != null)
			{
				Debug.Log( "singleton already exists, removing self " + name, singletonInstance);
				GameObject.Destroy( gameObject);
			}
			else
			{
				Debug.Log( "Setting to this " + name);
				singletonInstance = this;
				DontDestroyOnLoad( gameObject);
			}


		}

		/// <summary>
		/// Returns the stored list itself, so changes made by callers alter this singleton's data.
		/// </summary>
		public List<EditorObjects> GetObjects()
		{
			return objects;
		}

		public List<ObstaclePattern> GetPatterns()
		{
			return patterns;
		}

		/// <summary>
		/// The returned list holds new objects made with the ObstaclePattern copy constructor
		/// rather than the stored entries; level entries whose pattern name has no match are
		/// skipped.
		/// </summary>
		public List<ObstaclePattern> GetPatternsForLevel(LevelManager.ELevel level, int difficultyLevel)
		{
			List<ObstaclePattern> retVal = new List<ObstaclePattern>();

			// A level that was never fetched has no patterns.
			LevelData levelData = levels.Find( l => l.forLevel == level);
			if (levelData == null)
			{
				return retVal;
			}

			foreach( LevelPatternData pattern in levelData.patterns)
			{
				// Matches by exact name against patterns, which the fetch fills from the Patterns
				// table.
				ObstaclePattern referencedPattern = patterns.Find( p => p.name == pattern.patternName);
				if (referencedPattern == null)
				{
					continue;
				}

				ObstaclePattern newPat = new ObstaclePattern(referencedPattern);
				// A difficultyLevel past the end of difficultySettings falls back to the base
				// values; with two settings, level 1 uses index 1 and level 5 uses the base.
				// difficultyLevel is expected to be zero or more, since a negative index passes
				// this check and then throws.
				if (pattern.difficultySettings.Count > difficultyLevel)
				{
					newPat.minimumDistance = pattern.difficultySettings[difficultyLevel].minDistance;
					newPat.maximumDistance = pattern.difficultySettings[difficultyLevel].maxDistance;
					newPat.minimumPropValues = pattern.difficultySettings[difficultyLevel].minPropValues;
					newPat.maximumPropValues = pattern.difficultySettings[difficultyLevel].maxPropValues;
					newPat.weight = pattern.difficultySettings[difficultyLevel].weight;
				}
				else
				{
					newPat.minimumDistance = pattern.minDistance;
					newPat.maximumDistance = pattern.maxDistance;
					newPat.minimumPropValues = pattern.minPropValues;
					newPat.maximumPropValues = pattern.maxPropValues;
					newPat.weight = pattern.weight;
				}

				retVal.Add(newPat);
			}

			return retVal;
		}

		// Use this for initialization
		void Start () 
		{
			if( objects.Count > 0)
			{
				Debug.LogWarning("patterns have objects for editor, remember to remove before release");
			}
		}

		/// <summary>
		/// Starts a fetch with setPrefab false and returns the coroutine so callers can yield on it
		/// until loading ends.
		/// </summary>
		public Coroutine Fetch()
		{
			return FetchFromParse(false);
		}

		[ContextMenu("Submit to parse")]
		public Coroutine SaveToParse()
		{
			return StartCoroutine( SaveToParseRoutine());
		}

		/// <summary>
		/// EDITOR ONLY!
		/// It just calls the fetch with true parameter
		/// </summary>
		/// <returns>The from parse editor.</returns>
		[ContextMenu("Fetch from parse")]
		public Coroutine FetchFromParseEditor()
		{
			return StartCoroutine( FetchFromParseRoutine(true));
		}

		public Coroutine FetchFromParse( bool setPrefab)
		{
			return StartCoroutine( FetchFromParseRoutine( setPrefab));
		}

		/// <summary>
		/// Clears levels at once and patterns only after the level stage, so both are partly filled
		/// while this runs; callers should wait on the coroutine or on isFetched.
		/// </summary>
		public IEnumerator FetchFromParseRoutine( bool setPrefab)
		{
			Debug.Log("Fetching");
			bool taskFinished = false;
			levels.Clear();

			// One query per ELevel value below end, each awaited before the next; the callback
			// reads lev only while the coroutine is paused at that value.
			for( var lev = 0; lev < (int)LevelManager.ELevel.end; lev++)
			{
				taskFinished = false;
				string levelString = (( LevelManager.ELevel)lev).ToString();
				
				Debug.Log("fetching : " + levelString);
				
				// At most 1000 ObstacleLevel records per level are read.
				var query = ParseObject.GetQuery("ObstacleLevel")
					.WhereEqualTo( "level", levelString)
						.Limit( 1000);

				query.FindAsync().ContinueWith( t =>
				                               {
					// A failed query adds no LevelData, so GetPatternsForLevel returns an empty
					// list for that level.
					if (t.IsFaulted)
					{
						Debug.LogError("Faulted");
					}
					else
					{
						var results = t.Result;
						LevelData newLevel = new LevelData();
						newLevel.forLevel = ( LevelManager.ELevel)lev;

						// Generation records are held aside until every base record is read,
						// because their base pattern may come later in the results.
						List<KeyValuePair<int,LevelPatternData>> patternsWithDiff = new List<KeyValuePair<int, LevelPatternData>>();

						foreach( ParseObject p in results)
						{
							Debug.Log("loop enter");

							LevelPatternData patternData = new LevelPatternData();
		
							// Each column is read in its own try, so a missing or mistyped column
							// leaves only that field at its default.
							try
							{
								patternData.patternName = p.Get<string>("pattern");
							}
							catch
							{
							}
							try
							{
								patternData.weight = p.Get<float>("weight");
							}
							catch
							{
							}
							try
							{
								patternData.minDistance = p.Get<float>("minDistance");
							}
							catch
							{
							}
							try
							{
								patternData.maxDistance = p.Get<float>("maxDistance");
							}
							catch
							{				
							}
							try
							{
								patternData.minPropValues = p.Get<float>("minPropValues");
							}
							catch
							{
							}
							try
							{
								patternData.maxPropValues = p.Get<float>("maxPropValues");
							}
							catch
							{	
							}

							Debug.Log("level pattern added : " + patternData.patternName);

							patternData.myObject = p;

							// Stays -1 for names without the DIF_ prefix, which marks them as base
							// patterns.
							int generation = -1;

							// The two-digit prefix is checked first because "DIF_" also matches
							// it; for example "DIF_03Spikes" becomes name "Spikes" with generation
							// 3.
							// A record whose prefix is not followed by a number, or is too short
							// for one, throws here and is left out.
							try
							{
								if( patternData.patternName.StartsWith("DIF_0"))
								{
									patternData.patternName = patternData.patternName.Remove(0 , 5);
									string gen = patternData.patternName.Substring( 0, 1);
									patternData.patternName = patternData.patternName.Remove(0 , 1);
									generation = int.Parse( gen);
									Debug.Log("less than 10 difficulty - " + generation);
								}
								else if( patternData.patternName.StartsWith("DIF_"))
								{
									// Two-digit generation: "DIF_12Spikes" gives name "Spikes" and
									// generation 12.
									patternData.patternName = patternData.patternName.Remove(0 , 4);

									string gen = patternData.patternName.Substring( 0, 2);
									patternData.patternName = patternData.patternName.Remove(0 , 2);
									generation = int.Parse( gen);
								}
							}
							catch
							{
								Debug.LogWarning("difficulty record without a number, skipped : " + p.Get<string>("pattern"));
								continue;
							}

							if (generation >= 0)
							{
								patternsWithDiff.Add( new KeyValuePair<int, LevelPatternData>( generation, patternData));
							}
							else
							{
								newLevel.patterns.Add( patternData);
							}


							Debug.Log("loop exit");
						}

						Debug.LogWarning("gone through all lePats, now trying to use the generations");

						// Each generation record is merged into the base record with the same
						// stripped name; one with no base record is dropped.
						foreach( KeyValuePair<int,LevelPatternData> kvp in patternsWithDiff)
						{
							LevelPatternData found = newLevel.patterns.Find( p => p.patternName == kvp.Value.patternName);

							if (found == null)
							{
								continue;
							}

							// Pads the list up to the generation index with copies of this record,
							// so indices never seen keep its values. For example, generation 2 on
							// an empty list adds indices 0, 1 and 2, and a later generation 0
							// record replaces index 0, so the values a gap gets depend on record
							// order.
							while( found.difficultySettings.Count <= kvp.Key)
							{
								LevelDifficulty newDif = new LevelDifficulty();
								newDif.myObject = kvp.Value.myObject;
								newDif.weight = kvp.Value.weight;
								newDif.minDistance = kvp.Value.minDistance;
								newDif.maxDistance = kvp.Value.maxDistance;
								newDif.minPropValues = kvp.Value.minPropValues;
								newDif.maxPropValues = kvp.Value.maxPropValues;
								found.difficultySettings.Add( newDif);
							}

							// Overwrites the target index, so when one pattern has duplicate
							// generations, the last record read wins.
							LevelDifficulty nd = new LevelDifficulty();
							nd.myObject = kvp.Value.myObject;
							nd.weight = kvp.Value.weight;
							nd.minDistance = kvp.Value.minDistance;
							nd.maxDistance = kvp.Value.maxDistance;
							nd.minPropValues = kvp.Value.minPropValues;
							nd.maxPropValues = kvp.Value.maxPropValues;
							found.difficultySettings[kvp.Key] = nd;
						}

						Debug.Log("Generations complete, sorting");
						// Sorts base patterns by name; each difficulty list keeps its index order.
						newLevel.patterns.Sort( delegate(LevelPatternData x, LevelPatternData y) 
						{
							return x.patternName.CompareTo( y.patternName);
						});

						levels.Add( newLevel);
					}
					// Set on both success and failure so the polling loop below ends either way.
					taskFinished = true;
				});

				while( taskFinished == false)
				{
					yield return null;
				}

				Debug.Log("level fetch complete : " + levelString);
				yield return new WaitForSeconds( 0.1f);
			}

			Debug.Log("levels fetch complete");
			
			patterns.Clear();
			
			Debug.Log("Fetching Patterns");
			
			// Filled by the Patterns callback and read after it finishes, to drive the per-pattern
			// obstacle queries and the loading bar count.
			List<PatternInfo> patternInfos = new List<PatternInfo>();
			yield return new WaitForSeconds(0.2f);
			
			taskFinished = false;
			var patternsQuery = ParseObject.GetQuery("Patterns")
				.Limit(1000);
			
			
			patternsQuery.FindAsync().ContinueWith( t =>
			                                       {
				if (t.IsFaulted)
				{
					Debug.LogError("Faulted");
				}
				else
				{
					var results = t.Result;
					
					foreach( ParseObject p in results)
					{
						PatternInfo patternInfo = new PatternInfo();
						
						try
						{
							patternInfo.name = p.Get<string>("name");
						}
						catch
						{
						}
						try
						{
							patternInfo.laneNum = p.Get<int>("lanes");
						}
						catch
						{
							
						}
						try
						{
							patternInfo.rowNum = p.Get<int>("rows");
						}
						catch
						{	
						}
						
						patternInfos.Add(patternInfo);
						
						// Builds laneNum lanes each holding rowNum ObstacleData cells; 3 lanes and
						// 5 rows give 15 cells. A missing lanes or rows column leaves 0, giving an
						// empty grid.
						ObstaclePattern newPat = new ObstaclePattern();
						newPat.name = patternInfo.name;

						for( int i=0; i < patternInfo.laneNum; i++)
						{
							newPat.lanes.Add( new ObstaclePattern.ObstacleLane());
							for( int s= 0; s < patternInfo.rowNum; s++)
							{
								newPat.lanes[ newPat.lanes.Count-1].data.Add( new ObstaclePattern.ObstacleData());
							}
						}

						patterns.Add( newPat);
					}
				}
				taskFinished = true;
				
				// sorting them by name
				patterns.Sort( delegate(ObstaclePattern x, ObstaclePattern y) {
					return x.name.CompareTo(y.name);
				});
			});
			
			while( taskFinished == false)
			{
				yield return null;
			}

			yield return new WaitForSeconds(0.1f);

			int count = patternInfos.Count;
			int current = 0;
			// One Obstacle query per pattern, run in sequence; each record writes into an existing
			// cell of the grids built above.
			foreach( PatternInfo info in patternInfos)
			{
				taskFinished = false;
				
				
				var q = ParseObject.GetQuery("Obstacle")
					.WhereEqualTo("pattern", info.name)
						.Limit( 1000);
				
				Debug.Log("\tFetching pattern " + info.name);
				
				q.FindAsync().ContinueWith(t =>
				                           {
					if (t.IsFaulted)
					{
						Debug.LogError("Faulted");
					}
					else
					{
						var results = t.Result;
						
						foreach( ParseObject p in results)
						{
							PatternInfo patternData = new PatternInfo();
							
							try
							{
								patternData.name = p.Get<string>("pattern");
							}
							catch
							{
							}
							
							try
							{
								patternData.laneNum = p.Get<int>("lane");
							}
							catch
							{
							}
							try
							{
								patternData.rowNum = p.Get<int>("row");
							}
							catch
							{
							}
							
							// try to find patternData pattern
							ObstaclePattern myPattern = patterns.Find( element => element.name == patternData.name);
							
							// Records whose lane or row index lies outside the grid are skipped
							// with a warning; for example, lane 3 in a 3-lane pattern is out of
							// range.
							if (myPattern.lanes.Count <= patternData.laneNum)
							{
								Debug.LogWarning("Incorrect data, lane number to high from pattern number");
								continue;
							}
							
							if (myPattern.lanes[ patternData.laneNum].data.Count <= patternData.rowNum)
							{
								Debug.LogWarning("Incorrect data, row number to high from pattern number");
								continue;
							}

							// Fields are written into the shared grid cell, so a second record for
							// the same cell overwrites the single-value fields and appends more
							// movements.
							ObstaclePattern.ObstacleData myObstacleData = myPattern.lanes[ patternData.laneNum].data[ patternData.rowNum];

							try
							{
								myObstacleData.obstacleType = StringToMode( p.Get<string>("obstacleMode"));
							}
							catch
							{
							}
							try
							{	
								myObstacleData.typeOfObstacle = StringToType( p.Get<string>("obstacleType"));
							}
							catch
							{
							}
							try
							{
								myObstacleData.nameOfObstacle = p.Get<string>("obstacleName");
							}
							catch
							{
							}
							try
							{
								myObstacleData.startingValue = p.Get<float>("startingValue");
							}
							catch
							{
							}
							try
							{
								float move = p.Get<float>("movement");
								// Movements are added only when the magnitude exceeds 0.05; -0.3
								// adds three entries ending with (0, -0.3), while 0.02 adds none.
								if (Mathf.Abs( move) > 0.05f)
								{
									myObstacleData.movements.Add( new Vector2(1,0));
									myObstacleData.movements.Add( new Vector2(0.4f,0));
									myObstacleData.movements.Add( new Vector2(0,move));
								}
							}
							catch
							{
							}
							try
							{
								myObstacleData.laneListSetTo = p.Get<string>("laneList");
							}
							catch
							{
							}
							try
							{
								myObstacleData.rowLaneListSetTo = p.Get<string>("rowList");
							}
							catch
							{
							}
							try
							{
								myObstacleData.overlayName = p.Get<string>("overlay");
							}
							catch
							{
							}
							// Reset to zero first so any offset axis missing from the record ends
							// as 0 rather than keeping an earlier value.
							myObstacleData.offset = new Vector3( 0,0,0);
							try
							{
								myObstacleData.offset.x = p.Get<float>("offsetX");
							}
							catch
							{
							}
							try
							{
								myObstacleData.offset.y = p.Get<float>("offsetY");
							}
							catch
							{
							}
							try
							{
								myObstacleData.offset.z = p.Get<float>("offsetZ");
							}
							catch
							{
							}
						}
					}
					taskFinished = true;
				});
				
				while( taskFinished == false)
				{
					yield return null;
				}
				
				yield return new WaitForSeconds( 0.1f);
				
				current++;

				if (loadingBar != null)
				{
					// Progress is completed patterns over the total, so 3 of 12 gives 0.25; with
					// no patterns the loop body never runs, so no division by zero occurs.
					loadingBar.value = ((float) current)/ ((float)count);
				}
			}

			yield return null;
			yield return new WaitForSeconds(0.1f);
			
			isFetched = true;
			
			Debug.Log("----------------- Fetch complete ----------------");

			// Drops every Parse record reference once loading ends: on each pattern directly and
			// on each level entry through ClearParse.
			for( int i = 0; i < patterns.Count; i++)
			{
				patterns[i].myObject = null;
			}

			for( int i=0; i < levels.Count; i++)
			{
				for( int p = 0; p < levels[i].patterns.Count; p++)
				{
					levels[i].patterns[p].ClearParse();
				}
			}
		}

		/// <summary>
		/// Any value other than "named", including null, maps to type.
		/// </summary>
		private ObstaclePattern.EObstacleMode StringToMode( string m)
		{
			switch( m)
			{
			case "named":
				return ObstaclePattern.EObstacleMode.named;
			case "type":
				return ObstaclePattern.EObstacleMode.type;
			default:
				return ObstaclePattern.EObstacleMode.type;
			}
		}
		
		/// <summary>
		/// Unrecognised or null strings map to ignore, as does "ignore" itself.
		/// </summary>
		private ECollisionType StringToType( string t)
		{
			switch( t)
			{
			case "ignore":
				return ECollisionType.ignore;
			case "jumpable":
				return ECollisionType.jumpable;
			case "slidable":
				return ECollisionType.slidable;
			case "unblockable":
				return ECollisionType.unblockable;
			default:
				return ECollisionType.ignore;
			}
		}
	}
}
