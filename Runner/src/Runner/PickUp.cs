/*
 * Base collectable. Init spawns a visual prefab carrying PickUpVisual, from the pool or by
 * instantiating, parents it under visualParent or this object's parent, and applies "default" plus
 * every stored event. Static lists hold the enabled pickups and the persistent event names, so the
 * Push methods restyle every live pickup. OnPickUpContact plays the sound. OnPickedUp marks the
 * pickup taken, hides destroyOnComplete, despawns the visual after 0.05 s and raises onPicked.
 * Disabling raises onRemoved.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

namespace Runner
{
	public class PickUp:MonoBehaviour
	{
		public EPickup pickupType;
		protected PickUpVisual myVisualObject;
		GameObject created;
		bool pooling;
		SpawnPool pool;

		/// <summary>
		/// Maintained by OnEnable and OnDisable, so only enabled pickups receive pushed events.
		/// </summary>
		static List<PickUp> activePickups = new List<PickUp>();
		/// <summary>
		/// Events in this list are replayed on each later Init, so new pickups match the current
		/// state.
		/// </summary>
		public static List<string> activeEvents = new List<string>();

		public delegate void PickupDelegate(PickUp pu);
		public event PickupDelegate onPicked;
		public event PickupDelegate onRemoved;

		public static void PushSaveEvent(string pushEvent)
		{
			foreach(PickUp pu in activePickups)
			{
				// A pickup with no visual yet is skipped; its Init replays the stored events.
				if(pu.myVisualObject != null)
					pu.myVisualObject.SetupVisuals(pushEvent);
			}
			// Unlike PushEvent, this also stores the name for future pickups. PushEndEvent applies
			// one name and drops another from the stored list.
			activeEvents.Add(pushEvent);
		}


		public static void PushEvent(string pushEvent)
		{
			foreach(PickUp pu in activePickups)
			{
				if(pu.myVisualObject != null)
					pu.myVisualObject.SetupVisuals(pushEvent);
			}
		}

		public static void PushEndEvent(string pushEvent, string endEvent)
		{
			foreach(PickUp pu in activePickups)
			{
				if(pu.myVisualObject != null)
					pu.myVisualObject.SetupVisuals(pushEvent);
			}
			// List.Remove drops only the first match, and PushSaveEvent may add the same name
			// twice.
			activeEvents.Remove(endEvent);
		}
		
		public static void EndEvent(string endEvent)
		{
			activeEvents.Remove(endEvent);
		}

		public bool isAvailableForPickup
		{
			get{return !beenPickedUp;}
		}

		protected bool beenPickedUp = false;

		public float audioVolume = 1;
		protected float _propValue =10;

		public float propValue
		{
			get{return _propValue;}
			set{_propValue = value;}
		}

		AudioClip sfxOnPickup;

		void OnEnable()
		{
			activePickups.Add(this);
		}

		void OnDisable()
		{
			// When the "double" event is active, a disabled pickup's visual is reset to "default".
			if(activeEvents.Contains("double") && myVisualObject != null)
			{
				myVisualObject.SetupVisuals("default");
			}
			activePickups.Remove(this);

			if(onRemoved != null)
				onRemoved(this);
		}

		public void OnPickUpContact()
		{
			// Once taken, contact plays no further sound.
			if(beenPickedUp)
				return;


			if(sfxOnPickup != null)
			{
				SoundManager.PlaySFX(sfxOnPickup,false,0f,SoundManager.GetVolume() * audioVolume);
			}
		}

		public GameObject destroyOnComplete;

		public virtual void OnPickedUp()
		{
			beenPickedUp = true;

			if(destroyOnComplete != null)
				destroyOnComplete.SetActive(false);
			// The visual is returned to the pool or destroyed shortly after pickup, through the
			// name-based Invoke.
			Invoke("Despawn",0.05f);

			if(onPicked != null)
				onPicked(this);
		}

		protected void Despawn()
		{
			if(created != null)
			{
				if(pooling)
				{
					created.transform.parent = pool.transform;
					pool.Despawn(created.transform);
				}
				else
				{
					Destroy(created);
				}
				created = null;
			}
		}

		public Transform visualParent;

		public virtual void Init(GameObject visualPrefab)
		{
			// Re-initialising discards the previous visual first, so one pickup owns at most one
			// visual.
			if(created != null)
			{
				if(pooling)
				{
					created.transform.parent = pool.transform;
					pool.Despawn(created.transform);
				}
				else
				{
					Destroy(created);
				}
				created = null;
			}

			beenPickedUp = false;

			if(PoolManager.Pools.TryGetValue("PickUpObjects",out pool))
			{
				pooling = true;
				Transform t = pool.Spawn(visualPrefab.transform);
				if(t != null)
					created = t.gameObject;
				else
				{
					Debug.LogError("problem getting visual object from transform");
					return;
				}

					
			}
			else
			{
				Debug.Log("intantiating here :(");
				pooling = false;
				created = (Instantiate(visualPrefab) as GameObject);
			}

			myVisualObject = created.GetComponent<PickUpVisual>();
			// A visual without a PickUpVisual component is discarded, and myVisualObject stays
			// null, so pushed events skip this pickup.
			if(myVisualObject == null)
			{
				Debug.Log("pickup visual does not hacve a PickUpVisual component, removing visual");
				if(pooling)
				{
					created.transform.parent = pool.transform;
					pool.Despawn(created.transform);
				}
				else
				{
					Destroy(created);
				}
				created = null;
				return;
			}

			// "default" is applied first, then every stored event in insertion order.
			myVisualObject.SetupVisuals("default");

			pickupType = myVisualObject.pickupType;

			created.transform.parent = (visualParent == null ? transform.parent : visualParent);
			created.transform.localPosition = Vector3.zero;
			created.transform.localRotation = Quaternion.identity;

			foreach(string s in activeEvents)
			{
				myVisualObject.SetupVisuals(s);
			}

			// The clip getter may choose randomly, but it is read once here, so the same sound
			// plays until the next Init.
			sfxOnPickup = myVisualObject.clip;
			audioVolume = myVisualObject.sfxVolume;
		}
	}
}
