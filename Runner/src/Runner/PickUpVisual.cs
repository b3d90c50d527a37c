/*
 * Describes a pickup's appearance: its type, collection animation and clip name, and sound.
 * SetupVisuals triggers every PickUpVisualEvent whose name matches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Runner
{
	public class PickUpVisual:MonoBehaviour
	{
		[System.Serializable]
		public class WeightedClip
		{
			public AudioClip clip;
			public float weight = 1;

			public WeightedClip(AudioClip forClip, float atWeight)
			{
				clip = forClip;
				weight = atWeight;
			}
		}


		/// <summary>
		/// A fixed sfxOnCollected wins. Otherwise one entry is drawn by weight, ignoring entries
		/// without a clip. With weights 1 and 3 and r = 2.5, the running sum reaches 1 and then 4,
		/// so the second clip is chosen. The result is null when the total weight is 0.01 or less.
		/// </summary>
		public AudioClip clip
		{
			get 
			{ 
				if(sfxOnCollected != null)
					return sfxOnCollected; 

				float totalWeight = 0;
				foreach(WeightedClip w in randomClip)
				{
					totalWeight += (w.clip == null ? 0 : w.weight);
				}

				if(totalWeight > 0.01f)
				{
					float r = Random.Range(0,totalWeight);
					float cw = 0;
					foreach(WeightedClip w in randomClip)
					{
						cw += (w.clip == null ? 0 : w.weight);
						if(cw > r)
							return w.clip;
					}
				}

				return null;
			}
		}

		public PickUpVisualEvent[] visualEvents;
		public EPickup pickupType;
		public Animation collectedAnimation;
		public AudioClip sfxOnCollected;
		public string playOnCollected = string.Empty;
		public List<WeightedClip> randomClip = new List<WeightedClip>();
		public float sfxVolume = 1;

		public void SetupVisuals(string eventName)
		{
			// Every matching event fires, not only the first.
			foreach(PickUpVisualEvent p in visualEvents)
			{
				if(p.onEventName == eventName)
					p.Trigger();
			}
		}

	}
}
