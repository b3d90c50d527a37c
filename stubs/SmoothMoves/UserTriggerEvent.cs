// Plain stand-in for the SmoothMoves bone animator's user-trigger event: a tag raised at a time of a clip.
using UnityEngine;

namespace SmoothMoves
{
	public class UserTriggerEvent
	{
		public string tag { get; set; }
		public Transform boneTransform;
	}
}
