/*
 * Holds one obstacle row together with a lane list name.
 */
namespace Runner.Lanes
{
	[System.Serializable]
	public class ObstacleTileData
	{
		public ObstaclePattern.ObstacleData obstacleData;
		public string laneListSet;
	}
}
