using UnityEngine;
using System.Collections.Generic;
using Runner.Lanes;

namespace Runner.Obstacles
{
	/// <summary>
	/// The ground patterns of a level, held by the level's tiles prefab. The newest enabled instance is
	/// the one used.
	/// </summary>
	public class GroundPatterns : MonoBehaviour
	{
		public List<GroundTilePattern> patterns = new List<GroundTilePattern>();

		private static GroundPatterns current;

		void OnEnable()
		{
			current = this;
		}

		void OnDisable()
		{
			if (current == this)
				current = null;
		}

		/// <summary>
		/// The pattern with that name, or null when there is none or no instance.
		/// </summary>
		public static GroundTilePattern Get(string name)
		{
			if (current == null)
				current = FindObjectOfType<GroundPatterns>();
			if (current == null)
				return null;
			return current.patterns.Find(p => p.name == name);
		}
	}
}
