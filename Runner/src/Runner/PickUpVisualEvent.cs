/*
 * Base hook for a named pickup visual event, plus two variants. The colour variant sets a sprite
 * to toColor on Trigger and restores the colour it recorded then on DeTrigger.
 */
namespace Runner
{
	using UnityEngine;

	public class PickUpVisualEvent:MonoBehaviour 
	{
		public string onEventName = string.Empty;

		public virtual void Trigger()
		{

		}

		public virtual void DeTrigger()
		{
			
		}
	}

	public class PickUpVisualEvent_SpriteChange:PickUpVisualEvent
	{
	}

	public class PickUpVisualEvent_SpriteColor:PickUpVisualEvent
	{
		public tk2dSprite sprite;
		public Color toColor = Color.red;

		Color startColor = Color.white;

		public override void Trigger()
		{
			if(sprite == null)
				return;
			// The start colour is recorded on every Trigger, so a second Trigger before DeTrigger
			// records toColor itself.
			startColor = sprite.color;
			sprite.color = toColor;
		}

		public override void DeTrigger()
		{
			if(sprite == null)
				return;
			sprite.color = startColor;
		}
	}
}
