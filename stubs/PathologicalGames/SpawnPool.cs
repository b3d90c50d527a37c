// Plain stand-in for the PathologicalGames spawn pool: hands out copies of prefabs and takes them back for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = string.Empty;

		// Each live instance's prefab, and each prefab's despawned instances.
		private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		private readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();

		void Awake()
		{
			PoolManager.Pools.Add(this);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		/// <summary>
		/// An active copy of the prefab under this pool: a despawned one when there is one, else a new one.
		/// </summary>
		public Transform Spawn(Transform prefab)
		{
			Transform instance = null;
			List<Transform> free;
			if (despawned.TryGetValue(prefab, out free))
			{
				// Copies destroyed since their despawn are dropped.
				while (instance == null && free.Count > 0)
				{
					instance = free[free.Count - 1];
					free.RemoveAt(free.Count - 1);
				}
			}

			if (instance == null)
				instance = ((GameObject)Instantiate(prefab.gameObject)).transform;

			prefabOf[instance] = prefab;
			instance.parent = transform;
			instance.gameObject.SetActive(true);
			return instance;
		}

		/// <summary>
		/// Deactivates the instance and keeps it for the next Spawn of its prefab.
		/// </summary>
		public void Despawn(Transform instance)
		{
			instance.gameObject.SetActive(false);

			Transform prefab;
			if (!prefabOf.TryGetValue(instance, out prefab))
				return;
			prefabOf.Remove(instance);

			List<Transform> free;
			if (!despawned.TryGetValue(prefab, out free))
			{
				free = new List<Transform>();
				despawned.Add(prefab, free);
			}
			free.Add(instance);
		}
	}
}
