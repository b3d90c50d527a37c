using UnityEngine;

namespace Runner.Lanes
{
	/// <summary>
	/// A wall raised along a ground pattern's tiles. No wall is built unless raiseHeight is above 0 and
	/// material is set. Without data the wall uses the full 0..1 uvs, otherwise those of the sprite named
	/// uvFromData. wallHorizontal places it across the lane: 0 on the left edge, 1 on the right.
	/// </summary>
	[System.Serializable]
	public class RaiseData
	{
		public Material material;
		public float raiseHeight;
		public tk2dSpriteCollectionData data;
		public string uvFromData = string.Empty;
		public float wallHorizontal;
	}
}
