// Plain stand-in for the SmoothMoves bone animator's clip state: play time and speed of one clip.
namespace SmoothMoves
{
	public class AnimationStateSM
	{
		public AnimationClipSM clip;
		/// <summary>
		/// Seconds played; on a loop it keeps growing past the length.
		/// </summary>
		public float time;
		public float speed = 1f;

		internal AnimationStateSM(AnimationClipSM clip)
		{
			this.clip = clip;
		}

		public string name
		{
			get
			{
				return clip.name;
			}
		}

		public float length
		{
			get
			{
				return clip.length;
			}
		}
	}
}
