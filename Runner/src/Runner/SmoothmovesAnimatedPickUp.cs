/*
 * Pickup that plays a SmoothMoves bone animation named by its own field. When the clip exists, it
 * marks itself taken and completes the base pickup after the clip's length; otherwise it is picked
 * up at once.
 */
using UnityEngine;

namespace Runner
{
	public class SmoothmovesAnimatedPickUp:PickUp
	{
		public SmoothMoves.BoneAnimation boneAnim;
		public string animOnPickup = string.Empty;

		public override void OnPickedUp()
		{
			if(boneAnim != null)
			{
				SmoothMoves.AnimationStateSM state = boneAnim[animOnPickup];
				if(state != null)
				{
					// The delay equals the clip length, so despawning waits for the animation to
					// end.
					Invoke("Remove",state.clip.length);
					boneAnim.Play(animOnPickup);
					beenPickedUp = true;
					return;
				}
			}
			base.OnPickedUp();
		}

		void Remove()
		{
			base.OnPickedUp();
		}
	}
}
