using UnityEngine;

namespace Runner.Lanes
{
	/// <summary>
	/// A named object that can be placed on a tile, with one prefab for each lane alignment.
	/// </summary>
	[System.Serializable]
	public class SpawnObject
	{
		public string name = string.Empty;
		public GameObject leftPrefab;
		public GameObject rightPrefab;
		public GameObject centerPrefab;

		/// <summary>
		/// The prefab for lanes with that alignment, or null when none is set.
		/// </summary>
		public GameObject GetPrefab(ELaneAlignment alignment)
		{
			switch (alignment)
			{
			case ELaneAlignment.left:
				return leftPrefab;
			case ELaneAlignment.right:
				return rightPrefab;
			default:
				return centerPrefab;
			}
		}
	}
}
