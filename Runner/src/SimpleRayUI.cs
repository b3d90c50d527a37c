/*
 * Turns touches into per-object UI hit events once per early update while enabled. Tracked touches
 * move from down to held to release, and are dropped one frame after release, once every SUICamera
 * has cleared their contacts. Each tracked input is then raycast through every SUICamera in layer
 * order, creating or refreshing one PhysicalContact per touched UIObject. Finally each object gets
 * one contact through Hit, and contacts that missed it this frame are reported as away.
 */
using UnityEngine;

using System.Collections.Generic;


using UI;



public class SimpleRayUI : Singleton<SimpleRayUI>
{
	Ray ray = new Ray();

	public bool multitouch = true;

	List<int> frameInputs = new List<int>();

	/// <summary>
	/// Static map from finger id to its ScreenInput, kept across frames so each input's state can
	/// advance.
	/// </summary>
	public static ListedDictionary<int, ScreenInput> inputsTracked = new ListedDictionary<int, ScreenInput>();

	public float mouseThreshold = 0.5f;

	public float touchThreshold = 1.0f;

	ScreenInput screenInput;
	PhysicalContact tempContact;

    void OnEnable()
    {
        EarlyUpdater.onEarlyUpdate += EarlyUpdate;
    }

    void OnDisable()
    {
        EarlyUpdater.onEarlyUpdate -= EarlyUpdate;
    }

	void EarlyUpdate()
	{
		frameInputs.Clear();

		//Add touches, remove invalid touches
		foreach(var touch in Input.touches)
		{
			if(!frameInputs.Contains(touch.fingerId))
			{
				frameInputs.Add(touch.fingerId);
			}

			if(inputsTracked.TryGetValue(touch.fingerId, out screenInput))
			{
				screenInput.state = EInputState.held;
				// The delta is previous minus current, so a finger moving 10 pixels right gives x
				// = -10.
				screenInput.activeScreenDelta = screenInput.screenPoint - touch.position;
				screenInput.screenPoint = touch.position;
				screenInput.source = EInputSource.touch;
			}
			else
			{
				screenInput = new ScreenInput();
				screenInput.index = touch.fingerId;
				screenInput.state = EInputState.down;
				screenInput.source = EInputSource.touch;
				screenInput.screenPoint = touch.position;
				inputsTracked.Add(touch.fingerId, screenInput);
			}

			// With multitouch off only the first reported touch counts, and other previously
			// tracked fingers go to release.
			if(multitouch == false)
				break;
		}

		// With nothing tracked and nothing touching, all later work is skipped and the contacts
		// are left as they are.
		if(inputsTracked.Count == 0 && frameInputs.Count == 0)
			return;

		List<int> removeInput = new List<int>();

		for(int i = 0; i < inputsTracked.Count; i++)
		{
			screenInput = inputsTracked.GetForIndex(i);
			// A missing finger spends one frame in release so objects can see it released, and is
			// purged the next frame: first unseen at frame 5 it is release at 5 and removed at 6.
			if(!frameInputs.Contains(screenInput.index))
			{
				if(screenInput.state == EInputState.release)
				{
					//send a message to clear the input incase the input is being used as a reference in control
					for(int j = 0, m = SUICamera.cameras.Count; j < m; j++)
					{
						SUICamera.cameras[j].RemoveInputs(screenInput.index);
					}

					removeInput.Add(screenInput.index);
				}
				else
				{
					screenInput.state = EInputState.release;
				}
			}
		}

		for(int i = 0; i < removeInput.Count; i++)
		{
			inputsTracked.Remove(removeInput[i]);
		}

		// Clears every hit flag so only the raycasts below can set them again this frame.
		SUICamera.MarkAllAsNoInput();

		if(inputsTracked.Count == 0) return;

		// A blockAllInput object affects all later cameras, while the blockCamera flag is reset
		// for each camera.
		bool allInputBlocked = false;
		for(int j = 0, m = SUICamera.cameras.Count; j < m; j++)
		{
			bool blockSomeInput = false;

			if(j >= SUICamera.cameras.Count)
				break;
			
			var cameraToUse = SUICamera.cameras[j];

			if(cameraToUse == null || cameraToUse.caster == null) continue;
			
			for(int i = 0; i < inputsTracked.Count; i++)
			{
				screenInput = inputsTracked.GetForIndex(i);
				ray = cameraToUse.caster.ScreenPointToRay(screenInput.screenPoint);

				var allHit = Physics.RaycastAll(ray, cameraToUse.castDistance, cameraToUse.layers);
				// RaycastAll returns hits unordered, so they are sorted nearest first and a
				// blocker flags only the hits processed after it.
				if(allHit.Length > 1)
				{
					System.Array.Sort(allHit, (RaycastHit r1, RaycastHit r2) => 
					                  {
						return r1.distance.CompareTo(r2.distance);
					});
				}
				foreach(var hit in allHit)
				{
					var toClick = hit.collider.GetComponent<UIObject>();

					if(toClick == null)
						continue;//Dont want to detect against colliders without Ui

					tempContact = cameraToUse.GetContact(screenInput.index, toClick);
					// A released input never creates a new contact; it only updates one it already
					// has.
					if(tempContact == null && screenInput.state != EInputState.release)
					{
						tempContact = new PhysicalContact();
						tempContact.hitCollider = hit.collider;
						tempContact.objectHit = toClick;
						tempContact.lastHitPoint = hit.point;

						tempContact.lastScreenPoint = screenInput.screenPoint;

						tempContact.inputIndex = screenInput.index;
						// Blocking only flags the contact; the hit is still recorded.
						tempContact.inputBeenBlocked = blockSomeInput || allInputBlocked;
						tempContact.objectBeingHit = true;

						cameraToUse.AddContact(tempContact);

						// Set after AddContact, but on the same object reference, so the stored
						// contact sees the mode.
						if(screenInput.state == EInputState.down)
						{
							tempContact.contactMode = UIObject.EHitType.pressed;
						}
						else
						{
							tempContact.contactMode = UIObject.EHitType.movedOnto;
						}
					}
					else
					{
						if(tempContact == null)
							continue;
						
						tempContact.physicalDelta = tempContact.lastHitPoint - hit.point;
						tempContact.lastHitPoint = hit.point;

						tempContact.screenDelta = tempContact.lastScreenPoint - screenInput.screenPoint;
						tempContact.lastScreenPoint = screenInput.screenPoint;

						tempContact.inputBeenBlocked = blockSomeInput || allInputBlocked;

						tempContact.objectBeingHit = true;

						if(screenInput.state == EInputState.held)
						{
							tempContact.contactMode = UIObject.EHitType.held;
						}
						else if(screenInput.state == EInputState.release)
						{
							tempContact.contactMode = UIObject.EHitType.released;
						}
						else if(screenInput.state == EInputState.down)
						{
							Debug.LogWarning("This should not occur, as if the input is removed this should be removed");
							tempContact.contactMode = UIObject.EHitType.released;
						}
					}

					//this needs to be at the end because of ordering
					switch(toClick.breakMode)
					{
					case UIObject.EBreakMode.blockCamera:
						blockSomeInput = true;
						break;
					case UIObject.EBreakMode.blockAllInput:
						allInputBlocked = true;
						break;
					}
				}
			}
		}

		//Handle away scenarios, find the prioirity, as some cameras could be overlapping each other.
		
		PhysicalContact toSend = null;
		// In layer order, each UIObject entry of each camera receives at most one Hit call per
		// frame.
		for(int i = 0; i < SUICamera.cameras.Count; i++)
		{
			for(int j = 0; j < SUICamera.cameras[i].contacts.Count; j++)
			{
				toSend = null;

				List<PhysicalContact> contactList = SUICamera.cameras[i].contacts.GetForIndex(j);

				for(int k = 0; k < contactList.Count; k ++)
				{
					tempContact = contactList[k];
					// Not hit this frame means the input is off the object, so the contact becomes
					// heldAway or releasedAway.
					if(!tempContact.objectBeingHit)
					{
						tempContact.physicalDelta = Vector3.zero;

						if(!inputsTracked.TryGetValue(tempContact.inputIndex, out screenInput))
						{
							Debug.LogWarning("Input not found, soemthing wrong here");
							continue;
						}
						
						if(screenInput.state == EInputState.held)
						{
							tempContact.contactMode = UIObject.EHitType.heldAway;
						}
						else if(screenInput.state == EInputState.release)
						{
							tempContact.contactMode = UIObject.EHitType.releasedAway;
						}
						else
						{
							Debug.LogWarning("Trying to do an away input, when input isnt on the collider. this should be impossible");
						}
					}


					if(toSend == null)
					{
						toSend = tempContact;
					}
					else
					{
						// A contact replaces the current choice only when its contactMode is not
						// greater and its input index is lower: with equal modes from inputs 2
						// then 1, input 1 wins.
						if(tempContact.contactMode <= toSend.contactMode)
						{
							//This fixes the issue that if you are holding down 3 fingers, and remove finger 1 it jumps to the thrid finger.
							if(tempContact.inputIndex < toSend.inputIndex)
							{
								toSend = tempContact;
							}
						}
					}
				}

				if(toSend != null)
				{
					toSend.objectHit.Hit(toSend);
				}
			}
		}
	}
}
