/*
 * Each LateUpdate, while the character is active, casts a ray along the path each tracked
 * transform moved since the last frame. If any hit collider is tagged "Player" and
 * CharacterManager.Kill returns true, the parent KillZone, if present, is told and checking stops
 * for that frame.
 */
using UnityEngine;

namespace Runner
{
	public class ObjectRays:MonoBehaviour
	{
		Collider tempC;

		[System.Serializable]
		public class RayTransform
		{
			public Transform tran;

			bool initilised;
			float magnitude;
			Vector3 lastPoint = Vector3.zero;
			Vector3 dir = Vector3.zero;
			Ray ray = new Ray();

			public float distance
			{
				get { return magnitude; }
			}

			/// <summary>
			/// The first call only records the start point and returns a default ray with distance
			/// still 0. Later calls span the movement since the previous call, with length equal to
			/// that movement.
			/// </summary>
			public Ray GetRay()
			{
				if(!initilised)
				{
					lastPoint = tran.position;
					initilised = true;
					return new Ray();
				}

				dir = tran.position - lastPoint;
				magnitude = dir.magnitude;

				ray = new Ray(lastPoint,dir);
				lastPoint = tran.position;
				return ray;
			}
		}

		public RayTransform[] rayPoints = new RayTransform[0];
		public LayerMask mask;
		Ray checkRay = new Ray();

		void LateUpdate()
		{
			if(!CharacterManager.Instance.isActive)
				return;

			for(int r = 0; r < rayPoints.Length; r++)
			{
				checkRay = rayPoints[r].GetRay();
				
				RaycastHit[] returnInfo = Physics.RaycastAll(checkRay,rayPoints[r].distance,mask);
				for(int i = 0; i < returnInfo.Length; i++)
				{
					tempC = returnInfo[i].collider;
					if(tempC != null && tempC.tag == "Player" && CharacterManager.Instance.Kill())
					{
						KillZone kz = GetComponentInParent<KillZone>();
						if(kz != null)
						{
							kz.KilledCharacter();
						}
						// Returning here ends the frame after the first successful kill, so
						// KilledCharacter is called once.
						return;
					}
				}
			}
		}

	}
}
