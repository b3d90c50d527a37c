// Plain stand-in for the SmoothMoves bone animator's clip: a name, a length, loop or once, and user-trigger tags at times.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	[System.Serializable]
	public class AnimationClipSM
	{
		public string name;
		public float length;
		public bool loop;

		// The user triggers: tag i is raised at time i.
		[SerializeField]
		internal List<float> triggerTimes = new List<float>();
		[SerializeField]
		internal List<string> triggerTags = new List<string>();
	}
}
