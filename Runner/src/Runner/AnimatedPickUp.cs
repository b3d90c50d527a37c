/*
 * Pickup that plays its visual's collection animation before completing. When the named clip
 * exists, it plays the contact sound, marks itself taken and calls the base OnPickedUp after the
 * clip's length. Otherwise it is picked up at once.
 */
using UnityEngine;

namespace Runner
{
	public class AnimatedPickUp:PickUp
	{
		Animation animationForPickup;
		string animOnPickup = string.Empty;

		public override void OnPickedUp()
		{
			if(animationForPickup != null)
			{
				AnimationState state = animationForPickup[animOnPickup];
				
				if(state != null)
				{
					// The delay equals the clip length, so the base pickup, and the visual despawn
					// that follows, wait until the animation ends.
					Invoke("Remove",state.clip.length);
					animationForPickup.Play(animOnPickup);
					OnPickUpContact();
					beenPickedUp = true;
					return;
				}
			}
			base.OnPickedUp();
		}

		public override void Init(GameObject visualPrefab)
		{
			base.Init(visualPrefab);
			if(myVisualObject == null)
				return;
			animationForPickup = myVisualObject.collectedAnimation;
			animOnPickup = myVisualObject.playOnCollected;
		}

		void Remove()
		{
			base.OnPickedUp();
		}
	}
}
