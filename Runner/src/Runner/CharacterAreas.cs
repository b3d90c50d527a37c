/*
 * Trigger handlers on the character's colliders: one area kills the character on kill zones and
 * collects pickups, one only collects pickups, one holds the jump's fall animation while over
 * slide or land tops, and one pulls stars toward a spot while the magnet is on. A collected pickup
 * gives a star to GameplayController or prop value to the Propometer, then gets OnPickedUp. The
 * magnet area keeps stars in range and, from the frame magnetActive turns on, moves each pulled
 * star every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;
using Runner.Lanes;

namespace Runner
{
	public class CharacterCollisionArea : MonoBehaviour
	{
		void OnTriggerEnter(Collider c)
		{
			if(!CharacterManager.Instance.isActive)return;

			if(c.tag == "KillZone")
			{
				// The kill zone is told only when Kill returns true.
				if(CharacterManager.Instance.Kill())
				{
					KillZone kz = c.gameObject.GetComponentInParent<KillZone>();
					if(kz != null)
					{
						kz.KilledCharacter();
					}
				}
			}

			if(c.tag == "PickUp")
			{
				
				PickUp p = c.GetComponent<PickUp>();
				if(p == null)
				{
					Debug.LogError("Not a pick up : "+c.name);
					return;
				}
				// An unavailable pickup gives nothing.
				if(!p.isAvailableForPickup)return;
				if(p.pickupType == EPickup.star && GameplayController.Instance != null)
				{
					GameplayController.Instance.GiveStar();
				}
				if(p.pickupType == EPickup.prop && Propometer.Instance != null)
				{
					Propometer.Instance.AddPropValue(p.propValue);
				}

				p.OnPickedUp();
			}
		}
	}

	/// <summary>
	/// Handles pickups exactly as CharacterCollisionArea does, without reacting to kill zones.
	/// </summary>
	public class CharacterCollisionAreaPickUps : MonoBehaviour
	{
		void OnTriggerEnter(Collider c)
		{
			if(!CharacterManager.Instance.isActive)return;

			if(c.tag == "PickUp")
			{
				
				PickUp p = c.GetComponent<PickUp>();
				if(p == null)
				{
					Debug.LogError("Not a pick up : "+c.name);
					return;
				}
				if(!p.isAvailableForPickup)return;
				if(p.pickupType == EPickup.star && GameplayController.Instance != null)
				{
					GameplayController.Instance.GiveStar();
				}
				if(p.pickupType == EPickup.prop && Propometer.Instance != null)
				{
					Propometer.Instance.AddPropValue(p.propValue);
				}
				
				p.OnPickedUp();
			}
		}
	}

	public class CharacterLandZone : MonoBehaviour
	{
		
		CharacterManager manager;
		/// <summary>
		/// Set only when an entry was accepted, so an exit undoes only an accepted landing.
		/// </summary>
		bool inZone;

		public Animation anchorAnimation;
		public BoneAnimation characterAnimation;

		void Start()
		{
			manager = FindObjectOfType<CharacterManager>();
		}

		void OnTriggerEnter(Collider c)
		{
			if(manager == null)return;

			if(c.tag == "SlideZone")
			{
				// Landing is accepted only during the fall phase; speed 0 holds the fall animation
				// on its current frame until the character leaves the zone.
				if(!anchorAnimation.IsPlaying("anim_JumpFall"))
				{
					Debug.LogWarning("Hit slide top without being in fall phase");
					return;
				}
				characterAnimation.Play("CHAR_Lee_Slide");
				anchorAnimation["anim_JumpFall"].speed = 0f;
				manager.isInvincible = true;
				inZone = true;
			}
			if(c.tag == "LandZone")
			{
				if(!anchorAnimation.IsPlaying("anim_JumpFall"))
				{
					Debug.LogWarning("Hit land top without being in fall phase");
					return;
				}
				characterAnimation.Play("CHAR_Lee_Land");
				anchorAnimation["anim_JumpFall"].speed = 0f;
				manager.isInvincible = true;
				inZone = true;
			}
		}

		void OnTriggerExit(Collider c)
		{
			if(manager == null)return;
			
			// Leaving either zone resumes the fall animation and ends invincibility, whichever
			// zone was entered; an entry that was ignored has nothing to undo.
			if((c.tag == "SlideZone" || c.tag == "LandZone") && inZone)
			{
				inZone = false;
				anchorAnimation["anim_JumpFall"].speed = 1f;
				characterAnimation.Play("CHAR_Lee_JumpHang");
				manager.isInvincible = false;
			}
		}

	}

	public class CharacterMagnetArea : MonoBehaviour
	{
		public static bool magnetActive = false;
		public Transform magnetToSpot;
		public GameObject activeDuringMagnet;

		/// <summary>
		/// Stars touching the area; magnetStars are the ones being pulled, which stay pulled after
		/// leaving the area while the magnet is on.
		/// </summary>
		List<PickUp> starsWithinRange = new List<PickUp>();
		List<PickUp> magnetStars = new List<PickUp>();

		/// <summary>
		/// The previous frame's magnetActive, used to catch the frame the magnet turns on; it is
		/// static, so all instances share it.
		/// </summary>
		static bool lastM;

		void Start()
		{
			magnetActive = false;
		}

		void OnTriggerEnter(Collider c)
		{
			if(!CharacterManager.Instance.isActive)return;

			if(c.tag == "PickUp")
			{
				PickUp p = c.GetComponent<PickUp>();
				if(p == null)
				{
					return;
				}
				if(!p.isAvailableForPickup)return;
				if(p.pickupType == EPickup.star)
				{
					starsWithinRange.Add(p);

					// A star that is picked or removed drops out of both lists through Remove,
					// which also unsubscribes it.
					p.onPicked += Remove;
					p.onRemoved += Remove;
					if(magnetActive)
					{
						magnetStars.Add(p);
					}
				}
			}
		}

		void OnTriggerExit(Collider c)
		{
			if(!CharacterManager.Instance.isActive)return;

			if(c.tag == "PickUp")
			{
				PickUp p = c.GetComponent<PickUp>();
				if(p == null)
				{
					return;
				}
				if(!p.isAvailableForPickup)return;
				if(p.pickupType == EPickup.star)
				{
					starsWithinRange.Remove(p);
					// While the magnet is on, a star leaving the area keeps flying toward the
					// spot.
					if(!magnetActive)
					{
						magnetStars.Remove(p);
						p.onPicked -= Remove;
						p.onRemoved -= Remove;
					}
				}
			}
		}

		void Remove(PickUp pu)
		{
			magnetStars.Remove(pu);
			starsWithinRange.Remove(pu);
			pu.onPicked -= Remove;
			pu.onRemoved -= Remove;
		}
		
		void Update()
		{
			if(magnetActive && !lastM)
			{
				foreach(PickUp p in starsWithinRange)
				{
					if(!magnetStars.Contains(p))
					{
						magnetStars.Add(p);
					}
				}
			}

			lastM = magnetActive;

			// Switched only on frames with no star being pulled, so while stars are pulled it
			// keeps its last state.
			if(activeDuringMagnet != null && magnetStars.Count == 0)
			{
				activeDuringMagnet.SetActive(magnetActive);
			}

			foreach(PickUp p in magnetStars)
			{
				// Unavailable stars stay listed but are not moved.
				if(!p.isAvailableForPickup)
				{

					continue;
				}

				// Each star steps 10 units per second toward the spot; at 0.02 s a frame that is
				// 0.2 units.
				Vector3 diff = magnetToSpot.position - p.visualParent.position;
				diff.Normalize();
				diff *= Time.deltaTime*10f;

				p.visualParent.position += diff;

			}
		}
	}
}
