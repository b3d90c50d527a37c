using UnityEngine;
using System.Collections.Generic;

namespace Runner
{
	/// <summary>
	/// Parent changes queued where the engine forbids them (CreatePickupAt queues one from
	/// OnDisable). LateUpdate applies the queue in order after the frame's updates and clears it;
	/// entries whose object or new parent has been destroyed are skipped.
	/// </summary>
	public class StoredReparent : MonoBehaviour
	{
		public class ReparentObject
		{
			public Transform obj;
			public Transform newParent;

			public ReparentObject(Transform obj, Transform newParent)
			{
				this.obj = obj;
				this.newParent = newParent;
			}
		}

		public static List<ReparentObject> toReparent = new List<ReparentObject>();

		void LateUpdate()
		{
			// Entries queued while these are applied wait for the next frame.
			int count = toReparent.Count;
			for(int i = 0; i < count; i++)
			{
				if(toReparent[i].obj != null && toReparent[i].newParent != null)
					toReparent[i].obj.parent = toReparent[i].newParent;
			}
			toReparent.RemoveRange(0, count);
		}
	}
}
