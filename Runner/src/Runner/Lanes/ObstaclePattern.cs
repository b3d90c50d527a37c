/*
 * Defines an obstacle pattern as parallel lanes of obstacle rows that are handed out one row at a
 * time. Each ObstacleLane keeps its own row counter, which pull moves and which peek, peekPrevious
 * and isPullAvailable read. The pattern wraps these calls for all lanes and resets them with
 * Clean. An ObstacleData copy made for a starting tile can then move across tiles, driven by its
 * movements table through Advance.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;

namespace Runner.Lanes
{
	[System.Serializable]
	public class ObstaclePattern 
	{
		public enum EObstacleMode
		{
			named,
			type,
		}

		[System.Serializable]
		public class ObstacleData
		{
			public EObstacleMode obstacleType;
			public string nameOfObstacle = string.Empty;
			public ECollisionType typeOfObstacle = ECollisionType.jumpable;
			public float startingValue = 0.5f;
			public List<Vector2> movements = new List<Vector2>();
			public string overlayName = string.Empty;
			public string laneListSetTo;
			public string rowLaneListSetTo;
			public Vector3 offset = Vector3.zero;
			public ParseObject myObject;
			private float currentValue;
			private int startingTile;
			private AdaptiveFloatLookupTable<float> lookup = new AdaptiveFloatLookupTable<float>();

			public ObstacleData() {}

			/// <summary>
			/// Copies the settings and movements and loads each movement into the lookup, keyed by
			/// x with value y. The lane-list fields and myObject are not copied.
			/// </summary>
			public ObstacleData(ObstacleData other, int startOnTileNum) 
			{
				obstacleType = other.obstacleType;
				nameOfObstacle = other.nameOfObstacle;
				typeOfObstacle = other.typeOfObstacle;
				startingValue = other.startingValue;
				currentValue = startingValue;
				offset = other.offset;
				overlayName = other.overlayName;
				foreach (Vector2 v in other.movements)
				{
					movements.Add(new Vector2(v.x, v.y));
					lookup.AddLookup(v.y, v.x);
				}
				startingTile = startOnTileNum;
			}

			public bool validObstacle
			{
				get
				{
					if (obstacleType == EObstacleMode.named && string.IsNullOrEmpty(nameOfObstacle))
						return false;
					return true;
				}
			 }

			/// <summary>
			/// Converts the obstacle's value relative to tileOn into a path percentage: toward the
			/// next tile above 0.5, toward the previous tile otherwise. It then sets the value from
			/// the movement lookup at that percentage. Returns -1 or 1 when the new value lies
			/// before or past this tile's 0..1 range, and 0 otherwise; it also returns 0 when the
			/// needed neighbour is missing. Example: a value of 1.0 on the start tile lands halfway
			/// to the next tile's percentage.
			/// </summary>
			public int Advance(LaneTile tileOn)
			{
				float index = tileOn.tileNumber - startingTile;
				float current = currentValue - index;
				float percent;
				if (current > 0.5f)
				{
					percent = Mathf.InverseLerp(0.5f, 1.5f, current);
					if (tileOn.nextTile == null)
					{
						return 0;
					}
					percent = Mathf.Lerp(tileOn.currentPercentage, tileOn.nextTile.currentPercentage, percent);
					
				}
				else
				{
					percent = Mathf.InverseLerp(0.5f, -0.5f, current);
					if (tileOn.previousTile == null)
					{
						return 0;
					}
					percent = Mathf.Lerp(tileOn.currentPercentage, tileOn.previousTile.currentPercentage, percent);
				}
				
				float index1 = 0;
				float index2 = 0;
				float percent2 = 0f;
				if (lookup.TryLookup(ref index1, ref index2, ref percent2, percent) == true)
				{
					index1 = Mathf.Lerp(index1, index2, percent2);
					currentValue = index1;
				}
				percent2 = currentValue - index;
				return percent2 < 0f? -1 : percent2 > 1f ? 1:0;
			}

			public float TilePosition(LaneTile tileOn)
			{
				int index = tileOn.tileNumber - startingTile;
				if (index == 0)
					return currentValue;
				return currentValue - index;
			}
		}

		[System.Serializable]
		public class ObstacleLane
		{
			public List<ObstacleData> data = new List<ObstacleData>();
			private int activeRow;

			public int currentRow
			{
				get{return activeRow;}
			}

			public void Clean()
			{
				activeRow = 0;
			}

			public ObstacleData pull
			{
				get
				{
					// The counter rises even past the end, so later pulls keep returning null
					// until Clean.
					activeRow++;
					if (activeRow > data.Count)
					{
						Debug.LogWarning("row is > " + data.Count);
						return null;
					}
					return data[activeRow - 1];
				}
			}

			public ObstacleData peek
			{
				get
				{
					if (activeRow >= data.Count)
						return null;
					return data[activeRow];
				}
			}

			/// <summary>
			/// Returns the row just pulled, at activeRow - 1, and null before the first pull.
			/// </summary>
			public ObstacleData peekPrevious
			{
				get
				{
					if (activeRow > data.Count || activeRow <= 0)
						return null;
					return data[activeRow - 1];
				}
			}

			public bool isPullAvailable 
			{
				get
				{
					if (activeRow >= data.Count)
						return false;
					return true;
				}
			}
		}

		public string name = string.Empty;
		public float weight = 1f;
		[HideInInspector] public float chanceMultiplier = 1f;
		public List<ObstacleLane> lanes = new List<ObstacleLane>();
		public float minimumDistance = -1f;
		public float maximumDistance = -1f;
		public float minimumPropValues = 0f;
		public float maximumPropValues = 1f;
		public Parse.ParseObject myObject;

		public ObstaclePattern() {}

		/// <summary>
		/// Shares the same lanes list with other, so pulls through either instance move the same
		/// row counters.
		/// </summary>
		public ObstaclePattern(ObstaclePattern other)
		{
			name = other.name;
			weight = other.weight;
			chanceMultiplier = other.chanceMultiplier;
			lanes = other.lanes;
			minimumDistance = other.minimumDistance;
			maximumDistance = other.maximumDistance;
		}

		public int laneCount
		{
			get{return lanes.Count;}
		}

		public void Clean()
		{
			foreach (ObstacleLane l in lanes)
			{
				l.Clean();
			}
		}

		public ObstacleData Pull(int laneNumber)
		{
			if (laneNumber >= lanes.Count)
				return null;
			return lanes[laneNumber].pull;
		}

		/// <summary>
		/// Checks lanes in order for the row each one last pulled and returns the first non-empty
		/// rowLaneListSetTo. A lane with nothing pulled yet ends the search with null.
		/// </summary>
		public string PullRowLaneList()
		{
			for (int i = 0, max = lanes.Count; i < max; i++)
			{
				ObstacleData od = lanes[i].peekPrevious;
				if (od == null)
					return null;
				if (string.IsNullOrEmpty(od.rowLaneListSetTo) == false)
					return od.rowLaneListSetTo;
			}
			return null;
		}

		/// <summary>
		/// Returns false if any lane has no rows; a pattern with no lanes counts as valid.
		/// </summary>
		public bool HasValidObstacles()
		{
			foreach (ObstacleLane l in lanes)
			{
				if (l.data.Count == 0)
					return false;
			}
			return true;
		}

		public bool isPullAvailable
		{
			get
			{
				foreach (ObstacleLane l in lanes)
				{
					if (l.isPullAvailable == true)
						return true;
				}
				return false;
			}
		}
	}
}
