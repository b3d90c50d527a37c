using System.Collections.Generic;

namespace Runner.Obstacles
{
	/// <summary>
	/// Keeps the name of the pattern list each lane currently picks its ground patterns from, keyed by
	/// centred lane number. A lane starts on its defaultList.
	/// </summary>
	public class LaneListManager
	{
		private Dictionary<int, string> lists = new Dictionary<int, string>();

		public void ManageLane(LanePatterns lane)
		{
			lists[lane.laneNumber] = lane.defaultList;
		}

		public void SetList(int centredLane, string listName)
		{
			lists[centredLane] = listName;
		}

		/// <summary>
		/// Sets the list of every managed lane.
		/// </summary>
		public void SetList(string listName)
		{
			List<int> lanes = new List<int>(lists.Keys);
			foreach (int lane in lanes)
			{
				lists[lane] = listName;
			}
		}

		/// <summary>
		/// The name of the lane's current pattern list.
		/// </summary>
		public string GetPattern(LanePatterns lane)
		{
			string listName;
			if (lists.TryGetValue(lane.laneNumber, out listName))
				return listName;
			return lane.defaultList;
		}
	}
}
