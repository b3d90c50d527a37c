using UnityEngine;
using System.Collections.Generic;

namespace Runner.Lanes
{
	/// <summary>
	/// Marks an object that covers more than its own tile. Each entry names a covered tile by its lane
	/// and tile offset from the object's tile; (0, 0) is the object's own tile.
	/// </summary>
	public class MultiTileDecoration : MonoBehaviour
	{
		[System.Serializable]
		public class OffsetInts
		{
			public int laneOffset;
			public int tileOffset;
		}

		public List<OffsetInts> takeOvers = new List<OffsetInts>();
	}
}
