/*
 * Default transitions end at once, so InterfaceLayer drops them on their first step.
 */
using UnityEngine;
using System.Collections;

public class uiElementTransition : MonoBehaviour
{
	public virtual IEnumerator TransitionIn()
    {
		yield break;
	}
	
	public virtual IEnumerator TransitionOut()
    {
		yield break;
	}
}
