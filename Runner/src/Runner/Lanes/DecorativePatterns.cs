using UnityEngine;
using System.Collections.Generic;
using Runner.Obstacles;

namespace Runner.Lanes
{
	/// <summary>
	/// The decorations of a level, held by the level's decorations prefab, and the ground pattern running
	/// in each world lane. The newest enabled instance is the one used, so each level starts with no
	/// running patterns.
	/// </summary>
	public class DecorativePatterns : MonoBehaviour
	{
		public List<SpawnObject> objects = new List<SpawnObject>();

		/// <summary>
		/// Per world lane, its pattern and the index of the pattern's next tile.
		/// </summary>
		private Dictionary<int, IndexedPattern> groundPatterns = new Dictionary<int, IndexedPattern>();
		private bool allowNewPatterns = true;

		private static DecorativePatterns current;

		void OnEnable()
		{
			current = this;
		}

		void OnDisable()
		{
			if (current == this)
				current = null;
		}

		private static DecorativePatterns Instance
		{
			get
			{
				if (current == null)
					current = FindObjectOfType<DecorativePatterns>();
				return current;
			}
		}

		static public SpawnObject GetDecorativeObject(string name)
		{
			if (Instance == null)
				return null;

			return Instance.objects.Find(n => n.name == name);
		}

		/// <summary>
		/// True while some lane's pattern still has tiles to lay.
		/// </summary>
		static public bool hasRunningPatterns
		{
			get
			{
				if (Instance == null)
					return false;
				foreach (IndexedPattern ip in Instance.groundPatterns.Values)
				{
					if (ip.index < ip.pattern.tiles.Count)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// The lane's running pattern with the index of the tile to lay now, after which the pattern moves
		/// on to its next tile. Null when the lane has no pattern or its pattern has laid all its tiles; the
		/// caller then picks a new pattern and submits it. While allowNewPatterns is false, running patterns
		/// still play to their end, but a pattern submitted for the lane lays only its first tile and does
		/// not run.
		/// </summary>
		static public IndexedPattern PullActiveGroundPattern(int worldLane, bool allowNewPatterns)
		{
			if (Instance == null)
				return null;

			Instance.allowNewPatterns = allowNewPatterns;

			IndexedPattern running;
			if (!Instance.groundPatterns.TryGetValue(worldLane, out running))
				return null;
			if (running.index >= running.pattern.tiles.Count)
				return null;

			IndexedPattern pulled = new IndexedPattern(running.pattern, running.index);
			running.index++;
			return pulled;
		}

		/// <summary>
		/// Starts a pattern in the lane, whose tile 0 the caller lays itself.
		/// </summary>
		static public void SubmitNewGroundPattern(GroundTilePattern pattern, int worldLane)
		{
			if (Instance == null)
				return;

			Instance.groundPatterns[worldLane] = new IndexedPattern(pattern, Instance.allowNewPatterns ? 1 : pattern.tiles.Count);
		}
	}
}
