using UnityEngine;
using System.Collections.Generic;

namespace Runner.Lanes
{
	/// <summary>
	/// A run of ground tiles laid one per row in a lane. Every tile of the pattern has its tileTag.
	/// Tile indices past the end of tiles use postLoopTile.
	/// </summary>
	[System.Serializable]
	public class GroundTilePattern
	{
		/// <summary>
		/// A decoration added every recurseEveryTiles rows with recursiveChance (0..1), once the track
		/// has reached beginAfterTileNumber.
		/// </summary>
		[System.Serializable]
		public class RecursiveData
		{
			public string recursiveDeco = string.Empty;
			public int recurseEveryTiles;
			public int beginAfterTileNumber;
			public float recursiveChance;
		}

		public string name = string.Empty;
		public ETileTags tileTag;
		public List<GroundTile> tiles = new List<GroundTile>();
		public GroundTile postLoopTile;
		public List<GroundTileTransition> transitions = new List<GroundTileTransition>();
		public List<RecursiveData> recursiveObjects = new List<RecursiveData>();
		public Vector3 objectOffset = Vector3.zero;
		/// <summary>
		/// Decoration names with their weights, for the random decorations of the pattern's tiles.
		/// </summary>
		public List<StringFloatPair> weightedDecorations = new List<StringFloatPair>();
		public RaiseData raisedData;
	}
}
