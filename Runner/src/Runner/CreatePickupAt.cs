/*
 * On each enable, replaces any pickup made earlier with a fresh one. It chooses a visual prefab
 * from the weighted collection and spawns the pickup base from the "PickUpObjects" pool,
 * instantiating it if that pool is absent. The base is parented here at zero offset and its PickUp
 * is initialised with the visual and propValue. The parenting is queued with StoredReparent and
 * reasserted for ten frames. On disable the base is queued for reparenting to the pool and
 * despawned.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

namespace Runner
{
	public class CreatePickupAt:MonoBehaviour
	{
		public GameObject pickUpBasePrefab;

		public WeightedGameObjectCollection weightedPrefab = new WeightedGameObjectCollection();
		public float propValue = 10.0f;
		GameObject visualPrefab;

		PickUp createdPickup;
		GameObject createdBase;

		bool pooling;
		SpawnPool pool;
		
		void OnEnable()
		{
			// A base left from the previous enable is returned to the pool or destroyed before a
			// new one is made.
			if(createdBase != null)
			{
				if(pooling)
				{
					createdBase.transform.parent = pool.transform;
					pool.Despawn(createdBase.transform);
				}
				else
				{
					Debug.Log("destroying not poolinG :(");
					Destroy(createdBase);
				}
				createdBase = null;
			}
			
			// The predicate excludes null entries, so only a real prefab can be chosen.
			visualPrefab = weightedPrefab.Get( p => { return p != null; });

			// Nothing is spawned when either prefab is missing, which leaves createdBase null.
			if(pickUpBasePrefab == null || visualPrefab == null)
				return;

			if(PoolManager.Pools.TryGetValue("PickUpObjects",out pool))
			{
				pooling = true;
				Transform t = pool.Spawn(pickUpBasePrefab.transform);
				if(t != null)
					createdBase = t.gameObject;
				else
				{
					Debug.LogWarning("problem getting pickup from pool");
					return;
				}
			}
			else
			{
				Debug.Log("pickup being created with instantiate :(");
				pooling = false;
				createdBase = (Instantiate(pickUpBasePrefab) as GameObject);
			}

			createdBase.transform.parent = transform;

			createdBase.transform.localPosition = Vector3.zero;
			createdBase.transform.localRotation = Quaternion.identity;

			createdBase.SetActive(true);

			// The pair queued here is the new base and this object's transform as its intended
			// parent.
			StoredReparent.toReparent.Add(new StoredReparent.ReparentObject(createdBase.transform,transform));

			createdPickup = createdBase.GetComponentInChildren<PickUp>();
			if(createdPickup == null)
			{
				Debug.LogWarning("Not a valid pickup");
			}
			else
			{
				createdPickup.Init(visualPrefab);
				createdPickup.propValue = propValue;
			}

			StartCoroutine(ReparentSchedule());
		}

		IEnumerator ReparentSchedule()
		{
			// Reasserts the parent and local pose for each of the next ten frames.
			for(int i = 0; i < 10; i++)
			{
				createdBase.transform.parent = transform;
				createdBase.transform.localPosition = Vector3.zero;
				createdBase.transform.localRotation = Quaternion.identity;
				yield return null;
			}
		}
		
		void OnDisable()
		{
			if(createdBase != null)
			{
				// Returning the base happens only when the pool exists; otherwise createdBase
				// keeps its reference.
				if(PoolManager.Pools.TryGetValue("PickUpObjects",out pool))
				{
					StoredReparent.toReparent.Add(new StoredReparent.ReparentObject(createdBase.transform,pool.transform));
					pool.Despawn(createdBase.transform);
					createdBase = null;
				}
			}
		}


	}
}
