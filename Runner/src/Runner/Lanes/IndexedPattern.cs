using Runner.Lanes;

namespace Runner.Obstacles
{
	/// <summary>
	/// A ground pattern with the index of one of its tiles.
	/// </summary>
	public class IndexedPattern
	{
		public GroundTilePattern pattern;
		public int index;

		public IndexedPattern(GroundTilePattern p, int i)
		{
			pattern = p;
			index = i;
		}
	}
}
