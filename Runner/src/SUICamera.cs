/*
 * Holds, for one raycasting camera, the contacts between input indexes and UIObjects, plus a
 * static registry of enabled cameras sorted by layer. SimpleRayUI drives it each early update:
 * MarkAllAsNoInput clears hit flags, GetContact and AddContact record this frame's hits, and
 * RemoveInputs drops the contacts of inputs that have finished releasing.
 */
using UnityEngine;

using System.Collections.Generic;

using UI;


public class SUICamera : MonoBehaviour
{
	[HideInInspector]
	public ListedDictionary<UIObject, List<PhysicalContact>> contacts = new ListedDictionary<UIObject, List<PhysicalContact>>();

    /// <summary>
    /// Kept sorted ascending by layer in OnEnable, so lower layers are raycast and handled first.
    /// </summary>
    public static List<SUICamera> cameras = new List<SUICamera>();

	public static void MarkAllAsNoInput()
	{
		foreach(var cam in cameras)
		{
			cam.MarkAsNoInput();
		}
	}

	public LayerMask layers = new LayerMask();
	public float castDistance = 1000.0f;
	public int layer;

	public Camera caster;

	List<PhysicalContact> contactList;

    void Reset()
    {
        if (caster == null)
        {
            caster = GetComponent<Camera>();
        }
    }

	public void MarkAsNoInput()
	{
		// Contacts that no raycast marks again this frame are later reported as away contacts.
		for(int i = 0; i < contacts.Count; i++)
		{
			contactList = contacts.GetForIndex(i);
			for(int j = 0; j < contactList.Count; j++)
			{
				contactList[j].objectBeingHit = false;
			}
		}
	}

	/// <summary>
	/// Returns null for a null object, for an object with no contacts, or when no contact comes
	/// from that input.
	/// </summary>
	public PhysicalContact GetContact(int inputIndex, UIObject obj)
	{
		if(obj == null)
			return null;

		List<PhysicalContact> objInput = null;
		if(!contacts.TryGetValue(obj, out objInput))
		{
			return null;
		}

		for(int i = 0; i < objInput.Count; i++)
		{
			if(objInput[i].inputIndex == inputIndex)
				return objInput[i];
		}

		return null;
	}

	public void AddContact(PhysicalContact contact)
	{
		List<PhysicalContact> contactList = null;
		if(!contacts.TryGetValue(contact.objectHit, out contactList))
		{
			contactList = new List<PhysicalContact>();
			contactList.Add(contact);
			contacts.Add(contact.objectHit, contactList);
		}
		else
		{
			// Each object holds at most one contact per input, so an existing one is updated in
			// place and keeps its own objectBeingHit and hitCollider.
			PhysicalContact current = contactList.Find((obj) => 
			{
				return obj.inputIndex == contact.inputIndex;
			});

			if(current != null)
			{
				current.contactMode = contact.contactMode;
				current.lastHitPoint = contact.lastHitPoint;
				current.physicalDelta = contact.physicalDelta;
				current.lastScreenPoint = contact.lastScreenPoint;
				current.screenDelta = contact.screenDelta;
				current.inputBeenBlocked = contact.inputBeenBlocked;
			}
			else
			{
				contactList.Add(contact);
			}
		}
	}

	public void RemoveInputs(int inputIndex)
	{
		for(int i = 0; i < contacts.Count; i++)
		{
			List<PhysicalContact> contactList = contacts.GetForIndex(i);

			// Walks backwards so RemoveAt does not skip the element after each removal; emptied
			// lists stay in the dictionary.
			for(int j = contactList.Count - 1; j >= 0; j--)
			{
				if(contactList[j].inputIndex == inputIndex)
				{
					contactList.RemoveAt(j);
				}
			}
		}
    }

    void OnEnable()
    {
        cameras.Add(this);
        cameras.Sort((SUICamera x, SUICamera y) =>
        {
            return x.layer.CompareTo(y.layer);
        });
    }

    void OnDisable()
    {
        cameras.Remove(this);
    }

}
